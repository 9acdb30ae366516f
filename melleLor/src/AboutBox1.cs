/*
 * Builds a fixed-size modal dialog that shows the program name and version, with an OK button that
 * closes it and returns DialogResult.OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace melleLor
{
    /// <summary>
    /// The program's name and version.
    /// </summary>
    public class AboutBox1 : Form
    {
        public AboutBox1()
        {
            Text = "About ez/PivCard";
            ClientSize = new Size(320, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            Label about = new Label();
            // The version text is read from a new Version object's ProdVersion when the dialog is
            // constructed, so each opening shows whatever that property returns at that moment.
            about.Text = "Northwind ez/PivCard\r\nVersion " + new Version().ProdVersion;
            about.TextAlign = ContentAlignment.MiddleCenter;
            about.SetBounds(12, 12, 296, 70);

            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(122, 92, 75, 26);

            Controls.Add(about);
            Controls.Add(okButton);
            // AcceptButton lets the Enter key press OK, which closes the dialog through its
            // DialogResult.
            AcceptButton = okButton;
        }
    }
}
