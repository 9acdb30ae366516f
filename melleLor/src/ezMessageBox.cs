/*
 * Builds a fixed-size modal dialog that shows read-only, scrollable multiline text above an OK
 * button. The caller sets ezMessage and hza, then shows the form modally; clicking OK or pressing
 * Enter closes it with DialogResult.OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace melleLor
{
    /// <summary>
    /// A modal message with an OK button; ezMessage is the text and hza its alignment.
    /// </summary>
    public class ezMessageBox : Form
    {
        private readonly TextBox messageText = new TextBox();
        private readonly Button okButton = new Button();

        public string ezMessage
        {
            get { return messageText.Text; }
            // Collapses every CRLF to LF first, then expands each LF to CRLF, so "a\nb\r\nc"
            // becomes "a\r\nb\r\nc" without doubling the carriage return, since a multiline
            // TextBox breaks lines only on CRLF; a null value throws here.
            set { messageText.Text = value.Replace("\r\n", "\n").Replace("\n", "\r\n"); }
        }

        public HorizontalAlignment hza
        {
            get { return messageText.TextAlign; }
            set { messageText.TextAlign = value; }
        }

        public ezMessageBox()
        {
            Text = "Northwind ez/PivCard";
            ClientSize = new Size(460, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            messageText.Multiline = true;
            messageText.ReadOnly = true;
            messageText.BorderStyle = BorderStyle.None;
            messageText.ScrollBars = ScrollBars.Vertical;
            messageText.SetBounds(12, 12, 436, 140);

            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(373, 162, 75, 26);

            Controls.Add(messageText);
            Controls.Add(okButton);
            AcceptButton = okButton;
        }
    }
}
