/*
 * Reads and writes single settings in the same Config.xml under the user's Personal folder.
 * debugLogic reports whether UserValues/DebugObj says YES, and SetXML sets each ECCType setting to
 * GUID; both return false rather than throwing.
 */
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
                string xmlLoc = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ezPIVCard\Config.xml";
                if (System.IO.File.Exists(xmlLoc))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(xmlLoc);
                    XmlNode debugNode = doc.SelectSingleNode("/Configuration/UserValues/DebugObj");
                    if (debugNode != null)
                    {
                        // ToUpper makes the match ignore case, so "yes" and "Yes" also return
                        // true; any other text, a missing node or a missing file gives false.
                        if (debugNode.InnerText.ToUpper() == "YES")
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception)
            {
                // Any error, such as malformed XML, is treated as debugging off.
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
                    // Every UserValues element is scanned, and only its direct children named
                    // ECCType are changed; a missing ECCType element is not created.
                    XmlNodeList userValues = doc.GetElementsByTagName("UserValues");
                    if (userValues != null)
                    {
                        foreach (XmlNode value in userValues)
                        {
                            foreach (XmlNode childNode in value.ChildNodes)
                            {
                                if (childNode.Name == "ECCType")
                                {
                                    childNode.InnerText = "GUID";
                                }
                            }
                        }
                    }

                    // The document is saved even when no ECCType was found, so true means the file
                    // existed and was written, not that any value changed.
                    doc.Save(xmlLoc);
                    return true;
                }

                // A missing file returns false, and no file is created.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
