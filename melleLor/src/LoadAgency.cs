/*
 * Classifies a card by its CHUID FASC-N: a match on PIVObject.corpCardFull gives Agency14Nines,
 * otherwise a match on corpCardPart gives AgencyNonFederal, and anything else gives AgencyFederal.
 * The result is returned as the enum's int value, and eMessage and eMessageType receive an info
 * message.
 */
using log4net;
using System;
using System.Linq;

namespace melleLor
{
    class LoadAgency
    {
        /// <summary>
        /// Load Agency determines what type of card was loaded, either 0,1, or 2.
        /// </summary>
        /// <returns> 0, 1, or 2</returns>
        public int loadAgencyObject(IPivCard pivCard, int FascnAgencyData, ref string eMessage, ref string eMessageType)
        {
            try
            {
                if (pivCard.ChuidFascn != null)
                {
                    PIVObject PIVTemp = new PIVObject();
                    // The full test must run first: the 3-byte pattern is the start of the 11-byte
                    // one, so a full match would also pass corpCardPart.
                    if (PIVTemp.corpCardFull(pivCard.ChuidFascn))
                    {
                        FascnAgencyData = (int)FascnAgencyCodes.Agency14Nines;
                        eMessage = "EZPIV346: This FASCN has 14 bcd - 9's: Agency/System/Credential codes. ";
                        eMessageType = "info";
                        Console.WriteLine("This FASCN has 14 bcd - 9's: Agency/System/Credential codes. ");
                    }
                    else
                    {
                        if (PIVTemp.corpCardPart(pivCard.ChuidFascn))
                        {
                            FascnAgencyData = (int)FascnAgencyCodes.AgencyNonFederal;
                            eMessage = "EZPIV347: This FASCN has 4 bcd - 9's: Agency code . ";
                            eMessageType = "info";
                            Console.WriteLine("This has 4 bcd - 9's: Agency code. ");

                        }
                        else
                        {
                            FascnAgencyData = (int)FascnAgencyCodes.AgencyFederal;
                            eMessage = "EZPIV348: This FASCN is from a non-corp card. ";
                            eMessageType = "info";
                            Console.WriteLine("This FASCN is from a non-corp card.");
                        }
                    }
                }
                else
                    throw new PIVException("EZPIV234: Error in loadAgencyObject method. ChuidFascn is null. ");
                // The incoming FascnAgencyData is overwritten on every path, so its value never
                // affects the result.
                return FascnAgencyData;
            }
            catch (System.Exception ex)
            {
                // This also catches the EZPIV234 null-FASC-N exception and the exception for a
                // FASC-N shorter than 11 bytes, rewrapping both as EZPIV235 with the inner message
                // and details appended.
                throw new PIVException("EZPIV235: Error in loadAgencyObject method. Exception: " + ex.Message + ex);
               
            }
        }
    }
}
