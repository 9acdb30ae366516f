/*
 * A Windows Forms dialog that tries to reset a smart card reader by running pkcs15-tool.exe
 * against the reader number given to the constructor. Clicking Reset calls GetPKcs15Data on the UI
 * thread and waits for it, then reports success or failure both in msg_label and in a message box.
 * GetPKcs15Data starts the tool with redirected output, collects both streams through events, and
 * signals each stream's end through its own AutoResetEvent. Failure reaches the click handler
 * either as text the tool wrote to standard error or as an exception, with error holding the
 * reason.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using System.Text;

namespace melleLor
{
    // ReSharper disable once LocalizableElement
    // ReSharper disable once InconsistentNaming
    public class ResetSmartcard : Form
    {
        /// <summary>
        /// Reader index passed to pkcs15-tool as the --reader argument.
        /// </summary>
        private int _reader;
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("ezPIVCard");

        private Button btnReset;
        private Panel panel1;
        private Button btnClose;
        private TextBox textBox1;
        private Label msg_label;
        private System.ComponentModel.IContainer components = null;

        public ResetSmartcard(int reader)
        {
            _reader = reader;
            InitializeComponent();
        }
        /// <summary>
        /// Shows a modal OK box with an empty caption.
        /// </summary>
        private void ShowMeTheMessage(string mess)
        {
            const string caption = "";
            const MessageBoxButtons buttons = MessageBoxButtons.OK;

            DialogResult result = MessageBox.Show(mess, caption, buttons);
        }

        /// <summary>
        /// Runs the tool synchronously, so the dialog does not handle input until GetPKcs15Data
        /// returns or times out.
        /// </summary>
        private void btnReset_Click(object sender, EventArgs e)
        {
            string error = "";
            msg_label.Text = "";
            try
            {
                msg_label.Text = "Starting the card reset process.  This may take up to 1 minute...";
                // Passing error by ref lets both the tool's standard error and any exception
                // message come back here.
                GetPKcs15Data(_reader, ref error);
                // What the tool writes to standard error means the reset failed.
                if (error != "") throw new Exception("pkcs15-tool.exe reported an error.");
                msg_label.Text = "The smart card reader has been successfully reset";
                ShowMeTheMessage("The smart card reader has been successfully reset.");
            }
            catch (Exception ex) {
                // error is filled by GetPKcs15Data's catch or by the tool's standard error, so it
                // is normally non-empty whenever an exception reaches here.
                if (error != "")
                {
                    msg_label.Text = "EZPIV301: Error resetting the card with pkcs15-tool.exe. ";
                    ShowMeTheMessage("EZPIV301: Error resetting the card with pkcs15-tool.exe. " + error + ex);
                }
                else
                {
                    msg_label.Text = "EZPIV303: Error resetting the card with pkcs15-tool.exe. ";
                    ShowMeTheMessage("Card reset");
                 }

            }
        }


        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// Runs pkcs15-tool synchronously and returns its standard output. Anything the tool writes
        /// to standard error is appended to error, but it does not throw. The method ends the tool
        /// and throws TimeoutException if it does not finish within 60 seconds.
        /// </summary>
        public static string GetPKcs15Data(int rdr, ref string error)
        {
            // The same 60000 ms limit applies separately to the process exit and to the end of
            // each redirected stream, which are waited on one after another.
            int _milliseconds_time_out = 60000;
            bool hadError = false;
            string retStr;

            try
            {
                using (Process p = new Process())
                {
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.RedirectStandardError = true;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    p.StartInfo.FileName = "pkcs15-tool.exe";
                    p.StartInfo.Arguments = "-c   --reader " + rdr;

                    var output = new StringBuilder();
                    var err = new StringBuilder();

                    using (var outputWaitHandle = new AutoResetEvent(false))
                    using (var errorWaitHandle = new AutoResetEvent(false))
                    {
                        // A null Data value marks the end of a stream, so each handler sets its
                        // wait handle then. Any other line is appended to the matching buffer.
                        p.OutputDataReceived += (sender, e) =>
                        {
                            if (e.Data == null)
                            {
                                outputWaitHandle.Set();
                                return;
                            }
                            output.AppendLine(e.Data);
                        };

                        p.ErrorDataReceived += (sender, e) =>
                        {
                            if (e.Data == null)
                            {
                                errorWaitHandle.Set();
                                return;
                            }
                            err.AppendLine(e.Data);
                            // Any standard error line, even an empty one, marks the run as having
                            // written errors.
                            hadError = true;
                        };

                        p.Start();

                        // Asynchronous reads can begin only after Start, and they must begin
                        // before the waits so that neither pipe can fill while the tool is still
                        // running.
                        p.BeginOutputReadLine();
                        p.BeginErrorReadLine();

                        // Because of the short-circuit order, the stream handles are waited on
                        // only once the process has exited within the limit.
                        if (p.WaitForExit(_milliseconds_time_out) && outputWaitHandle.WaitOne(
                                _milliseconds_time_out) &&
                            errorWaitHandle.WaitOne(_milliseconds_time_out))
                        {
                            if (hadError)
                            {
                                // Earlier text in error is kept, with the new standard error
                                // appended after a newline. An empty or whitespace error is
                                // replaced instead.
                                if (string.IsNullOrWhiteSpace(error))
                                {
                                    error = err.ToString();
                                }
                                else
                                {
                                    error = error + Environment.NewLine + err.ToString();
                                }
                            }

                            // ReSharper disable once RedundantAssignment
                            retStr = output.ToString();
                        }
                        else
                        {
                            // Checks HasExited before Kill, then waits without a limit so the
                            // process has ended before it is disposed.
                            if (!p.HasExited) p.Kill();
                            p.WaitForExit();
                            throw new TimeoutException(string.Format(
                                "Error: Request to retrieve Smart card data = {0} timed out.", error));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure, including the timeout, overwrites error with the exception
                // message before rethrowing, so the caller sees only that text.
                error = e.Message;
                throw e;
            }

            return retStr;
            

        }//public static string GetPKcs15Data(int rdr, ref string error)

        /// <summary>
        /// Disposes the designer components only on an explicit dispose, then lets the base form
        /// release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a bordered panel holding the read-only explanation, the Reset and Close buttons
        /// with their click handlers, and the status label, then loads the form icon from
        /// resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResetSmartcard));
            this.btnReset = new Button();
            this.panel1 = new Panel();
            this.msg_label = new Label();
            this.btnClose = new Button();
            this.textBox1 = new TextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnReset
            // 
            this.btnReset.Location = new System.Drawing.Point(101, 136);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(75, 23);
            this.btnReset.TabIndex = 0;
            this.btnReset.Text = "Reset";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new EventHandler(this.btnReset_Click);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.msg_label);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.textBox1);
            this.panel1.Controls.Add(this.btnReset);
            this.panel1.Location = new System.Drawing.Point(102, 95);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(380, 219);
            this.panel1.TabIndex = 1;
            // 
            // msg_label
            // 
            this.msg_label.AutoSize = true;
            this.msg_label.Location = new System.Drawing.Point(14, 200);
            this.msg_label.Name = "msg_label";
            this.msg_label.Size = new System.Drawing.Size(0, 13);
            this.msg_label.TabIndex = 3;
            this.msg_label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(207, 136);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(61, 46);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(263, 51);
            this.textBox1.TabIndex = 1;
            this.textBox1.Text = "Use the Reset button to try and reset your currently selected smart card reader if it becomes stuck and is unresponsive.  This may take a minute to complete.";
            // 
            // ResetSmartcard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 433);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ResetSmartcard";
            this.Text = "Reset Smart Card Reader";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

    }
}
