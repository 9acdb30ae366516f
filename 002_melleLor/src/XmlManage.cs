namespace melleLor
{
    using System;
    using System.Xml;

    /// <summary>
    /// Xml Manage class.
    /// </summary>
    internal class XmlManage
    {
        /// <summary>
        /// debugLogic.
        /// </summary>
        /// <returns>bool.</returns>
        public static bool debugLogic()
        {
            // Reads the DebugObj portion of the Config.xml file
            try
            {
                // Same Config.xml path that TokenGeneration reads and writes.
                string xmlLoc = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ezPIVCard\Config.xml";
                if (System.IO.File.Exists(xmlLoc))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(xmlLoc);
                    XmlNode messengerNode = doc.SelectSingleNode("/Configuration/UserValues/DebugObj");
                    if (messengerNode != null)
                    {
                        // "yes" and "Yes" also enable debugging; ToUpper follows the current
                        // culture.
                        if (messengerNode.InnerText.ToUpper() == "YES")
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception)
            {
                // A missing file, a missing node and any load error all mean debugging is off.
                return false;
            }
        }

        /// <summary>
        /// SetXML.
        /// </summary>
        /// <returns>bool.</returns>
        public static bool SetXML()
        {
            // Sets the ECCType portion of the Config.xml file to GUID
            try
            {
                XmlDocument doc = new XmlDocument();
                string personalPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string fileLoc = personalPath + @"\ezPIVCard";

                string xmlLoc = fileLoc + @"\Config.xml";
                if (System.IO.File.Exists(xmlLoc))
                {
                    doc.Load(xmlLoc);
                    XmlNodeList tntValues = doc.GetElementsByTagName("UserValues");
                    if (tntValues != null)
                    {
                        foreach (XmlNode value in tntValues)
                        {
                            foreach (XmlNode tnode2 in value.ChildNodes)
                            {
                                if (tnode2.Name == "ECCType")
                                {
                                    // Sets every ECCType child of every UserValues element; the
                                    // text matches ECCtype.GUID.
                                    tnode2.InnerText = "GUID";
                                }
                            }
                        }
                    }

                    // The file is saved and true is returned even when no ECCType node was found.
                    doc.Save(xmlLoc);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // Load and save failures return false instead of throwing.
                return false;
            }
        }
    }
}
