/*
 * Builds a fixed-size modal dialog that shows one short string in large bold monospace text, with
 * Copy and OK buttons. The caller sets ezMessage2 and the caption before showing it; OK closes the
 * form with DialogResult.OK, while Copy has no DialogResult and leaves the form open.
 */
using System.Drawing;
using System.Windows.Forms;

namespace melleLor
{
    /// <summary>
    /// Shows a generated PIV pass (ezMessage2) under the caption in Text, with OK and a Copy
    /// button that puts the pass on the clipboard.
    /// </summary>
    public class ezMessageBoxOkCopy : Form
    {
        private readonly Label passLabel = new Label();
        private readonly Button okButton = new Button();
        private readonly Button copyButton = new Button();

        public string ezMessage2
        {
            get { return passLabel.Text; }
            set { passLabel.Text = value; }
        }

        public ezMessageBoxOkCopy()
        {
            ClientSize = new Size(360, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            passLabel.Font = new Font(FontFamily.GenericMonospace, 20F, FontStyle.Bold);
            passLabel.TextAlign = ContentAlignment.MiddleCenter;
            passLabel.SetBounds(12, 12, 336, 60);

            copyButton.Text = "Copy";
            copyButton.SetBounds(192, 90, 75, 26);
            // Reads the label text at click time, so the copied text always matches what is
            // displayed; Clipboard.SetText throws on a null or empty string.
            copyButton.Click += (sender, e) => Clipboard.SetText(ezMessage2);

            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(273, 90, 75, 26);

            Controls.Add(passLabel);
            Controls.Add(copyButton);
            Controls.Add(okButton);
            AcceptButton = okButton;
        }
    }
}
