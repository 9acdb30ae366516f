/*
 * Starts the Windows Forms app. It opens a system-scope PC/SC context and wraps it in an IsoReader
 * that releases the context when disposed. It passes the factory, reader and context to a
 * PIVOperationsPCSC instance and sets that instance's ECCSet from an optional XML config file. It
 * then runs PIVAuthApp with that card object. Any exception from setup or from the running form
 * ends in a message box, and a resource-manager-not-running error gets its own coded text.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Configuration;
using PCSC;
using PCSC.Monitoring;
using PCSC.Iso7816;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Math;
using System.Net.Security;

namespace melleLor
{
    static class Program
    {
        /// <summary>
        /// The config path sits under the user's Documents folder and is read once, at startup.
        /// </summary>
        public static string configFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ezPIVCard\Config.xml";

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]       
        static void Main()
        {
            try
            {                                
                IPivCard myPivCard;
                var ctxFactory = ContextFactory.Instance;
                var ctx = ctxFactory.Establish(SCardScope.System);
                var myReader = new IsoReader(ctx, releaseContextOnDispose: true);

                myPivCard = new PIVOperationsPCSC();
                myPivCard.Context = ctxFactory;
                myPivCard.myReader = myReader;
                myPivCard.ctxBase = ctx;
                
                // The card type starts as unknown until a card has been read.
                myPivCard.UserCardType = (int)CardType.PIVUnknown;

                // ECCSet is chosen here. With no config file it is "GUID". With a file, an ECCType
                // of "GUID" in any case gives "GUID", because of ToUpper. Any other ECCType value,
                // or no ECCType node, gives "FP". For example, "guid" gives GUID and "abc" gives
                // FP.
                if (File.Exists(configFile))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(configFile);

                    XmlNode n = doc.SelectSingleNode(@"/Configuration/UserValues/ECCType");

                    if (n != null)
                    {
                        if (n.InnerText.ToUpper() == "GUID")
                        {
                            myPivCard.ECCSet = "GUID";
                        }
                        else
                        {
                            myPivCard.ECCSet = "FP";
                        }
                    }
                    else
                    {
                        myPivCard.ECCSet = "FP";
                    }

                }
                else
                {
                    myPivCard.ECCSet = "GUID";
                }

                // Visual styles and text rendering must be set before the first form is created.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                Application.Run(new PIVAuthApp(myPivCard, myPivCard.ECCSet));
            }

            catch (Exception ex)
            {
                // The error is detected by matching the exception's message text, so it depends on
                // that exact wording.
                if (ex.Message.Contains("The Smart card resource manager is not running."))
                {
                    MessageBox.Show("EZPIV001: The Smart card resource manager is not running. ezPivcard will not work without it.");
                }
                else
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
    }
}
