/*
 * Shows a resizable window with a fixed, read-only description of each control and menu of the
 * main window, closed by a Close button that also answers Escape.
 */
using System.Drawing;
using System.Windows.Forms;

namespace melleLor
{
    /// <summary>
    /// Tells what each menu and button of the main window does.
    /// </summary>
    public class Help : Form
    {
        /// <summary>
        /// Plain text with blank lines between entries; nothing here reads the main window, so the
        /// description changes only when this text is edited.
        /// </summary>
        private const string HelpText =
            "Smart Card Reader: the reader that holds your PIV card; it is found when the program starts.\r\n\r\n" +
            "PIV Card PIN: the PIN of your PIV card.\r\n\r\n" +
            "Generate New PIV Pass: signs with your card and makes a one-time PIV pass from the time of the configured time servers.\r\n\r\n" +
            "Last Generated PIV Pass: shows the last pass again until the configured timeout.\r\n\r\n" +
            "Clear Fields: clears the PIN and the pass.\r\n\r\n" +
            "Enhanced Logging: writes more detail to ezPIVCard.log.\r\n\r\n" +
            "Close Window / File > Exit: ends the program.\r\n\r\n" +
            "Tools > Configuration: the time servers, the ECC type and the pass timeout.\r\n\r\n" +
            "Tools > Registration: shows the hashed signature of your card to register it on the host.\r\n\r\n" +
            "Tools > Self Automated Registration: registers your card on a host with your user ID and password.\r\n\r\n" +
            "Tools > Reset Smart Card Reader: reads the card again through pkcs15-tool.\r\n\r\n" +
            "Help > About ez/PivCard: the program's version.";

        public Help()
        {
            Text = "ez/PivCard Help";
            ClientSize = new Size(480, 360);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            TextBox helpText = new TextBox();
            helpText.Multiline = true;
            helpText.ReadOnly = true;
            helpText.ScrollBars = ScrollBars.Vertical;
            helpText.Text = HelpText;
            helpText.SetBounds(12, 12, 456, 300);
            // Anchoring all four sides makes the text grow and shrink with the window, while the
            // button's bottom-right anchor keeps it in the corner.
            helpText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            Button closeButton = new Button();
            closeButton.Text = "Close";
            // The Cancel result, together with CancelButton below, lets both a click and the
            // Escape key close the window.
            closeButton.DialogResult = DialogResult.Cancel;
            closeButton.SetBounds(393, 322, 75, 26);
            closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            Controls.Add(helpText);
            Controls.Add(closeButton);
            CancelButton = closeButton;
            // Focus starts on the Close button rather than inside the text, so Enter closes the
            // window at once.
            ActiveControl = closeButton;
        }
    }
}
