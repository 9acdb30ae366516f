/*
 * Holds one message text and shows it in a modal OK box with an empty caption, then shows it
 * flattened to one line in a status-bar label.
 */
using System;
using System.Windows.Forms;

namespace melleLor
{
    class Message
    {
        public string mess 
        {   get {return _mess;}
            set
            {
                _mess = value;
            }
        }

        private string _mess;

        public void ShowMeTheMsg(ref ToolStripStatusLabel tsl)
        {
            string messageBoxCaption = "";
            MessageBoxButtons buttons =  MessageBoxButtons.OK;
            DialogResult result;

            result = MessageBox.Show(_mess, messageBoxCaption, buttons);
            _mess = _mess.Replace("\n", " ");
            
            // Caps the label at 118 characters: a 200-character message shows its first 115
            // characters plus "...".
            if (mess.Length > 120)
                tsl.Text = _mess.Substring(0, 115) + "...";            
            else
                tsl.Text = _mess;
        }
    }
}
