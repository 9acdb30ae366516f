/*
 * Drives the card program's forms and background jobs end to end, using Host, Card and Ui. Token
 * generation and the registrations run on a BackgroundWorker through RunWorker, and their outcome
 * is read afterwards from the generators' public fields. Forms run through Ui.Run on the shared UI
 * thread, and their private controls are reached with Ui.Field. Tests that change the
 * configuration file put back the first-run file with Card.UseFirstRunConfig. Putting the class in
 * the "card" collection makes xUnit run it one test at a time with the other members of that
 * collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using com.pelberix.ezIntegrator;
using melleLor;
using Xunit;

namespace Security.Tests
{
    /// <summary>The card program's jobs, against the virtual card and the stand-ins.</summary>
    [Collection("card")]
    public class ProgramTests
    {
        /// <summary>
        /// Runs before each test. The empty Ui.Run forces Ui's static constructor and waits on it,
        /// so the UI thread exists before any form or worker is made.
        /// </summary>
        public ProgramTests()
        {
            Host.Init();
            Ui.Run(() => { });
        }

        /// <summary>Runs the job on a background worker, as the program's forms do.</summary>
        static int RunWorker(Action<BackgroundWorker> job)
        {
            // The job receives the worker so it can report progress. Reports are counted with
            // Interlocked because ProgressChanged may be raised on another thread.
            int reports = 0;
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            ManualResetEvent done = new ManualResetEvent(false);
            worker.DoWork += (s, e) => job(worker);
            worker.ProgressChanged += (s, e) => Interlocked.Increment(ref reports);
            worker.RunWorkerCompleted += (s, e) => done.Set();
            worker.RunWorkerAsync();
            // The wait is capped at one minute and asserted, so a hung job fails the test instead
            // of blocking it. An exception inside DoWork goes to RunWorkerCompleted's e.Error and
            // shows up only through later assertions on the job's fields.
            Assert.True(done.WaitOne(TimeSpan.FromMinutes(1)));
            return reports;
        }

        /// <summary>
        /// Generates a token with the given PIN on reader 0. The outcome is in pivTicket and
        /// msgboxMessage, and reports is the progress count.
        /// </summary>
        static TokenGeneration Token(string pin, out int reports)
        {
            TokenGeneration token = null;
            reports = RunWorker(worker =>
            {
                token = new TokenGeneration(worker, "GUID") { logger = Card.Logger, pinTextBoxText = pin, sReaderText = Card.Reader, readerNumber = 0 };
                token.GenerateToken(Card.Open());
            });
            return token;
        }

        /// <summary>
        /// Fills the self-registration fields with the user, the password, the card PIN and the
        /// host's address and port. The returned generator holds sigTextBoxText, msgboxMessage and
        /// passwordExpired.
        /// </summary>
        static SelfRegistrationGen SelfRegister(string user, string password)
        {
            SelfRegistrationGen registration = null;
            RunWorker(worker =>
            {
                registration = new SelfRegistrationGen(worker, "GUID", false)
                {
                    logger = Card.Logger, idTextBoxText = user, userPassTextBoxText = password, pinTextBoxText = Card.Pin,
                    hostTextBoxText = Host.Name, portTextBoxText = Host.Port.ToString(), _readerName = Card.Reader, readerNumber = 0
                };
                registration.GenerateRegistration(Card.Open());
            });
            return registration;
        }

        /// <summary>
        /// Asks the host, signed on as that user, for a listing of the user with the options
        /// "noracf csdata". The raw reply is returned so tests can search it for a PIVCARD entry.
        /// </summary>
        static string StoredSignatureListing(string user, string password)
        {
            ezIntegAdministration admin = new ezIntegAdministration();
            admin.sendRequest(Host.Name, Host.Port, user, password, "lu " + user + " noracf csdata");
            return admin.getReturnData();
        }

        [Fact]
        public void MainWindowFindsTheCardAndRefusesAnEmptyPin()
        {
            Ui.Run(() =>
            {
                PIVAuthApp app = new PIVAuthApp(Card.Open(), "GUID");
                app.Show();
                // Pump returns silently on timeout, so the assert after it is what fails if the
                // card is never found.
                Button token = Ui.Field<Button>(app, "tokenButton");
                Ui.Pump(() => token.Enabled);
                Assert.True(token.Enabled);
                Assert.Equal(Card.Reader, Ui.Field<ComboBox>(app, "comboReaders").Text);

                // With the PIN box empty, the click must report EZPIV104 in the status bar.
                token.PerformClick();
                Assert.Equal("EZPIV104: PIN is empty.", Ui.Field<ToolStripStatusLabel>(app, "toolStripStatusLabel1").Text);

                // With no Config.xml, "Last Generated PIV Pass" stays for the default 20 minutes.
                System.IO.File.Delete(Card.ConfigFile);
                // SetTimer is private, so reflection calls it once the config file is gone to make
                // it fall back to its default.
                typeof(PIVAuthApp).GetMethod("SetTimer", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(app, null);
                Assert.Equal(1200000, Ui.Field<System.Windows.Forms.Timer>(app, "timer").Interval);
                app.Close();
            });
            // Puts back the first-run config deleted above for the tests that follow.
            Card.UseFirstRunConfig();
        }

        [Fact]
        public void ConfigurationSavesWhatTheProgramReads()
        {
            Card.UseFirstRunConfig();
            XmlDocument doc = new XmlDocument();
            doc.Load(Card.ConfigFile);
            // An element the dialog does not manage is added before the save, so the test can show
            // that saving keeps it.
            doc.DocumentElement.AppendChild(doc.CreateElement("RacfHostEntry")).InnerText = "kept";
            doc.Save(Card.ConfigFile);

            Ui.Run(() =>
            {
                Configuration config = new Configuration();
                config.Show();
                // These are the time-server boxes: the first comes from the first-run config, and
                // the second is set here to "localhost".
                TextBox[] servers = Ui.Field<TextBox[]>(config, "serverBoxes");
                Assert.Equal("127.0.0.1", servers[0].Text);
                servers[1].Text = "localhost";
                Ui.Field<ComboBox>(config, "eccTypeBox").SelectedItem = "FP";
                ((Button)config.AcceptButton).PerformClick();
                Assert.Equal(DialogResult.OK, config.DialogResult);
                config.Close();
            });

            TokenGeneration token = new TokenGeneration(new BackgroundWorker { WorkerReportsProgress = true }, "GUID") { logger = Card.Logger };
            object[] args = { new List<string>() };
            // The method is private. args[0] is the list it fills, read back after Invoke because
            // reflection passes this same array.
            Assert.True((bool)typeof(TokenGeneration).GetMethod("GetTimeServersFromConfig", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(token, args));
            Assert.Equal(new[] { "127.0.0.1", "localhost" }, (List<string>)args[0]);
            doc.Load(Card.ConfigFile);
            Assert.Equal("FP", doc.SelectSingleNode("/Configuration/UserValues/ECCType").InnerText);
            Assert.Equal("kept", doc.SelectSingleNode("/Configuration/RacfHostEntry").InnerText);
            // Restores the config for later tests.
            Card.UseFirstRunConfig();
        }

        [Fact]
        public void PivPassComesFromTheCardsSignatureAndTheServersTime()
        {
            Card.UseFirstRunConfig();
            int reports;
            // A wrong PIN leaves pivTicket empty and puts "Invalid PIN" in the message.
            TokenGeneration refused = Token("999999", out reports);
            Assert.Equal("", refused.pivTicket);
            Assert.Contains("Invalid PIN", refused.msgboxMessage);

            ulong slot;
            TokenGeneration first, second;
            // Both tokens must come from the same rounded time slot, or their tickets could
            // differ. The loop retries until the slot is the same before and after. slot is then
            // reused to compute the expected pass below.
            do
            {
                slot = CryptoFuns.GetTimeRounded(0);
                first = Token(Card.Pin, out reports);
                second = Token(Card.Pin, out reports);
            } while (slot != CryptoFuns.GetTimeRounded(0));

            // The ticket is eight uppercase hex digits, that is 4 bytes. reports comes from the
            // second run and must show at least one progress report.
            Assert.Matches("^[0-9A-F]{8}$", first.pivTicket);
            Assert.Equal(first.pivTicket, second.pivTicket);
            Assert.True(reports > 0);

            // The pass: AES of "2222222222222222" under the key made from the hashed signature and
            // the rounded time, folded to 4 bytes.
            byte[] key = CryptoFuns.GenerateAESKey(slot, Card.ExpectedHashedSignature());
            byte[] block = CryptoFuns.AesEncrypt(System.Text.Encoding.ASCII.GetBytes("2222222222222222"), key, new byte[16], System.Security.Cryptography.CipherMode.ECB);
            byte[] pass = new byte[4];
            // Worked fold: pass byte i XORs bytes i, i+4, i+8 and i+12 of the 16-byte block, so
            // pass[0] is block[0]^block[4]^block[8]^block[12].
            for (int i = 0; i < 4; i++) pass[i] = (byte)(block[i] ^ block[i + 8] ^ block[i + 4] ^ block[i + 12]);
            // BitConverter writes "AB-CD-..." so the dashes are removed to match the ticket's
            // form.
            Assert.Equal(BitConverter.ToString(pass).Replace("-", ""), first.pivTicket);

            // Without an IV, CBC takes it from the key, so what is encrypted decrypts again.
            byte[] text = System.Text.Encoding.ASCII.GetBytes("PIV PASS PAYLOAD");
            byte[] sealedText = CryptoFuns.AesEncrypt(text, key, null, System.Security.Cryptography.CipherMode.CBC);
            Assert.Equal(text, CryptoFuns.AesDecrypt(sealedText, key, null, System.Security.Cryptography.CipherMode.CBC));
        }

        [Fact]
        public void RegisterCardShowsTheHashedSignature()
        {
            RegistrationGen registration = null;
            RunWorker(worker =>
            {
                registration = new RegistrationGen(worker, "GUID", false) { logger = Card.Logger, pinTextBoxText = Card.Pin, ReaderName = Card.Reader, readerNumber = 0 };
                registration.GenerateRegistration(Card.Open());
            });
            // The message is the assertion's failure text, so a failed registration shows its
            // reason.
            Assert.True(registration.sigTextBoxText != "", registration.msgboxMessage);
            // The shown signature must be the card's hashed signature in uppercase hex without
            // dashes.
            Assert.Equal(BitConverter.ToString(Card.ExpectedHashedSignature()).Replace("-", ""), registration.sigTextBoxText);
        }

        [Fact]
        public void SelfRegistrationStoresTheSignatureOnTheHost()
        {
            // Precondition: PIVUSER has no PIVCARD entry yet, so finding one later shows the
            // registration wrote it.
            Assert.DoesNotContain("PIVCARD", StoredSignatureListing("PIVUSER", "PIVPASS1"));
            SelfRegistrationGen registration = SelfRegister("PIVUSER", "PIVPASS1");
            string expected = BitConverter.ToString(Card.ExpectedHashedSignature()).Replace("-", "");
            Assert.Equal(expected, registration.sigTextBoxText);
            // The test takes a message starting with "EZPIV162" as the self-registration's
            // success.
            Assert.StartsWith("EZPIV162", registration.msgboxMessage);
            // The entry is matched as "PIVCARD= " followed by the hex signature.
            Assert.Contains("PIVCARD= " + expected, StoredSignatureListing("PIVUSER", "PIVPASS1"));
        }

        [Fact]
        public void ExpiredPasswordIsChangedAndRegistrationGoesOn()
        {
            // OLDPASS3 is expired on the host, so the first attempt stops with passwordExpired
            // set.
            Assert.True(SelfRegister("LATEUSER", "OLDPASS3").passwordExpired);

            Ui.Run(() =>
            {
                // Submits NEWPASS3 in the dialog, as the user types it.
                Func<string, ChangePw> submit = oldPassword =>
                {
                    ChangePw dialog = new ChangePw(Host.Name, Host.Port, "LATEUSER", oldPassword, "EZPIV174: Password expired");
                    dialog.Show();
                    Ui.Field<TextBox>(dialog, "txtNewPw").Text = "NEWPASS3";
                    Ui.Field<TextBox>(dialog, "txtConfirmPw").Text = "NEWPASS3";
                    Ui.Field<Button>(dialog, "btnOk").PerformClick();
                    dialog.Close();
                    return dialog;
                };

                // The refused attempt comes first, because the successful change after it makes
                // NEWPASS3 the current password. A wrong old password leaves ChangeSuccess false
                // and NewPass empty.
                ChangePw refused = submit("WRONGPW");
                Assert.False(refused.ChangeSuccess);
                Assert.Equal("", refused.NewPass);

                ChangePw change = submit("OLDPASS3");
                Assert.True(change.ChangeSuccess);
                Assert.Equal("NEWPASS3", change.NewPass);
            });

            // Retried with the new password, registration must go through and store the signature.
            SelfRegistrationGen registration = SelfRegister("LATEUSER", "NEWPASS3");
            Assert.False(registration.passwordExpired);
            Assert.Contains("PIVCARD= " + registration.sigTextBoxText, StoredSignatureListing("LATEUSER", "NEWPASS3"));
        }

        [Fact]
        public void SelfRegistrationPingsTheHost()
        {
            SelfRegistrationGen registration = null;
            RunWorker(worker =>
            {
                // With verify set and only host and port filled in, the job pings the host instead
                // of registering.
                registration = new SelfRegistrationGen(worker, "GUID", false) { logger = Card.Logger, hostTextBoxText = Host.Name, portTextBoxText = Host.Port.ToString(), verify = true };
                registration.GenerateRegistration(Card.Open());
            });
            Assert.StartsWith("EZPIV168: Ping was successful", registration.msgboxMessage);

            // From the form, Register waits while the test runs.
            Ui.Run(() =>
            {
                SelfAutomatedRegistration form = new SelfAutomatedRegistration(Card.Open(), "GUID", false);
                form.Show();
                Button register = Ui.Field<Button>(form, "registerButton"), ping = Ui.Field<Button>(form, "btnPing");
                // Waits for the form to reach its EZPIV150 status before editing its fields.
                Ui.Pump(() => Ui.Field<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text.StartsWith("EZPIV150"));
                Ui.Field<TextBox>(form, "friendTextBox").Text = "Test host";
                Ui.Field<TextBox>(form, "hostTextBox").Text = Host.Name;
                Ui.Field<TextBox>(form, "portTextBox").Text = Host.Port.ToString();
                // Adding a host entry must enable both Register and Ping.
                Ui.Field<Button>(form, "addButton").PerformClick();
                Assert.True(register.Enabled && ping.Enabled);
                ping.PerformClick();
                // Register stays disabled while the ping runs. Ping is enabled again when it ends,
                // which Pump waits for.
                Assert.False(register.Enabled);
                Ui.Pump(() => ping.Enabled);
                Assert.True(ping.Enabled);
                form.Close();
            });
            // Restores the config that adding a host changed.
            Card.UseFirstRunConfig();
        }

        [Fact]
        public void ResetSmartcardListsTheCardsCertificate()
        {
            string error = "";
            // Lists the PKCS#15 data from reader 0. error is passed by ref and is not checked
            // here.
            string listing = ResetSmartcard.GetPKcs15Data(0, ref error);
            Assert.Contains("Certificate for PIV Authentication", listing);

            // The tool fails for a reader that does not exist: the reset says so.
            Ui.Run(() =>
            {
                // Reader index 5 is given to the form. Clicking Reset must put an EZPIV301 message
                // in msg_label.
                ResetSmartcard reset = new ResetSmartcard(5);
                reset.Show();
                Ui.Field<Button>(reset, "btnReset").PerformClick();
                Assert.StartsWith("EZPIV301", Ui.Field<Label>(reset, "msg_label").Text);
                reset.Close();
            });
        }
    }
}
