/*
 * Builds a modal settings dialog that fills three server text boxes, an ECC type list and a
 * minutes spinner from Config.xml at Program.configFile. LoadConfig runs last in the constructor,
 * after every control exists, and keeps a control's default whenever its element is missing or
 * unusable. SaveConfig reads the file from disk again instead of reusing the loaded copy. It
 * reaches or creates each element through Child, then writes the whole document back. When the
 * file does not exist, SaveConfig creates its folder and a bare Configuration root before filling
 * it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace melleLor
{
    /// <summary>
    /// Edits Config.xml: the time servers (/Configuration/TimeServers/Server1..Server3, attribute
    /// name), the ECC type and the pass timeout (/Configuration/UserValues). OK saves and keeps the
    /// file's other elements; Cancel leaves the file as it was.
    /// </summary>
    public class Configuration : Form
    {
        /// <summary>
        /// Box i maps to element Server(i+1) in both LoadConfig and SaveConfig, so this array's
        /// length fixes how many server elements are read, written or removed.
        /// </summary>
        private readonly TextBox[] serverBoxes = { new TextBox(), new TextBox(), new TextBox() };
        private readonly ComboBox eccTypeBox = new ComboBox();
        private readonly NumericUpDown timeoutBox = new NumericUpDown();

        public Configuration()
        {
            Text = "Configuration";
            ClientSize = new Size(360, 230);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            for (int i = 0; i < serverBoxes.Length; i++)
            {
                // Rows are stacked 30 pixels apart from 12, giving tops 12, 42 and 72 for the
                // servers, which leaves 102 and 132 free for the ECC type and timeout rows.
                AddRow("Time server " + (i + 1) + ":", serverBoxes[i], 12 + 30 * i);
            }
            eccTypeBox.DropDownStyle = ComboBoxStyle.DropDownList;
            eccTypeBox.Items.AddRange(new object[] { "GUID", "FP" });
            // GUID stays selected when the file has no ECCType element.
            eccTypeBox.SelectedIndex = 0;
            AddRow("ECC type:", eccTypeBox, 102);
            timeoutBox.Minimum = 1;
            // The spinner allows 1 to 89 minutes; LoadConfig checks a stored value against these
            // same bounds before assigning it, because NumericUpDown throws on an out-of-range
            // Value.
            timeoutBox.Maximum = 89;
            timeoutBox.Value = 20;
            AddRow("Pass timeout (minutes):", timeoutBox, 132);

            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.SetBounds(192, 190, 75, 26);
            // DialogResult is set only after SaveConfig returns, so an exception while writing
            // leaves the dialog open.
            okButton.Click += (sender, e) => { SaveConfig(); DialogResult = DialogResult.OK; };
            Button cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(273, 190, 75, 26);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            // Loading comes after all controls are built so the stored values land in them; a
            // missing file leaves every default in place.
            LoadConfig();
        }

        private void AddRow(string caption, Control box, int top)
        {
            Label label = new Label();
            label.Text = caption;
            label.SetBounds(12, top + 3, 150, 20);
            box.SetBounds(168, top, 180, 22);
            Controls.Add(label);
            Controls.Add(box);
        }

        private void LoadConfig()
        {
            if (!File.Exists(Program.configFile)) return;
            XmlDocument doc = new XmlDocument();
            doc.Load(Program.configFile);
            for (int i = 0; i < serverBoxes.Length; i++)
            {
                XmlNode server = doc.SelectSingleNode("/Configuration/TimeServers/Server" + (i + 1));
                // A Server element without a name attribute leaves its box empty, and SaveConfig
                // will then remove that element.
                if (server != null && server.Attributes["name"] != null) serverBoxes[i].Text = server.Attributes["name"].Value;
            }
            XmlNode eccType = doc.SelectSingleNode("/Configuration/UserValues/ECCType");
            // The comparison ignores case, and any other text selects index 1, so "guid" gives
            // GUID while "fp" or "xyz" gives FP.
            if (eccType != null) eccTypeBox.SelectedIndex = eccType.InnerText.ToUpper() == "GUID" ? 0 : 1;
            XmlNode timeout = doc.SelectSingleNode("/Configuration/UserValues/PassTimeoutMins");
            int minutes;
            // The value is used only if it parses and falls within the spinner's range; for
            // example "120" parses but exceeds 89, so the default 20 is kept.
            if (timeout != null && int.TryParse(timeout.InnerText, out minutes) && minutes >= timeoutBox.Minimum && minutes <= timeoutBox.Maximum)
                timeoutBox.Value = minutes;
        }

        private void SaveConfig()
        {
            XmlDocument doc = new XmlDocument();
            // Loading the existing file is what preserves the elements this dialog does not edit.
            if (File.Exists(Program.configFile))
                doc.Load(Program.configFile);
            else
            {
                // A new document gets an XML declaration and an empty Configuration root so that
                // DocumentElement exists for the Child calls below.
                Directory.CreateDirectory(Path.GetDirectoryName(Program.configFile));
                doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
                doc.AppendChild(doc.CreateElement("Configuration"));
            }
            XmlElement servers = Child(doc.DocumentElement, "TimeServers");
            for (int i = 0; i < serverBoxes.Length; i++)
            {
                XmlElement server = Child(servers, "Server" + (i + 1));
                // A blank or all-space box removes that server's element, so clearing only the
                // second box leaves Server1 and Server3. Child has just created the element if it
                // was missing, so there is always one to remove.
                if (serverBoxes[i].Text.Trim().Length > 0)
                    server.SetAttribute("name", serverBoxes[i].Text.Trim());
                else
                    servers.RemoveChild(server);
            }
            XmlElement userValues = Child(doc.DocumentElement, "UserValues");
            // The list is drop-down only, so its text is always exactly "GUID" or "FP".
            Child(userValues, "ECCType").InnerText = eccTypeBox.Text;
            Child(userValues, "PassTimeoutMins").InnerText = timeoutBox.Value.ToString();
            doc.Save(Program.configFile);
        }

        /// <summary>The named child element, added when it is missing.</summary>
        private static XmlElement Child(XmlElement parent, string name)
        {
            // The indexer returns the first child element with that name, so only the first of any
            // duplicates is read or changed.
            XmlElement child = parent[name];
            if (child == null) child = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            return child;
        }
    }
}
