/*
 * Lists attached card readers for the Registration form, run from a background worker.
 * InitializeReaderList asks the card object for its ReaderInfo and stores an outcome code in
 * EndOfProcessResult. On an exception it also stores text in ErrorMessageToDisplay, which the UI
 * thread reads once the worker completes. AddCardEvents separately starts a PC/SC monitor on one
 * reader that shows a message box whenever a card is inserted or removed.
 */
using PCSC;
using PCSC.Monitoring;
using log4net;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace melleLor
{
	/// <summary>
	/// Helper that will:
	/// <list type="bullet">
	/// <item><description>Enumerate the attached card readers;</description></item>
	/// </list>
	/// </summary>

	internal class ReaderList
	{
		// Private
		private readonly BackgroundWorker bw;

		/// <summary>
		/// "0" means readers were found and one was selected, "1" means no readers or an exception,
		/// and "2" means readers were found but SelectedReaderIndex was -1.
		/// </summary>
		public string EndOfProcessResult { get; private set; }
		public string ErrorMessageToDisplay { get; private set; }

		public IReaderInfo ReaderInfo { get; protected set; }

		protected ILog Logger { get; private set; }

		public enum CardStatus
		{
			PIV_OK = 0,
			PIV_CONNECTION_DESCRIPTION_MALFORMED = 1,
			PIV_CONNECTION_FAILURE = 2,
			PIV_CONNECTION_LOCKED = 3,
			PIV_CARD_APPLICATION_NO_LONGER_AVAILABLE = 4,
			PIV_INVALID_CARD_HANDLE = 5,
			PIV_CARD_APPLICATION_NOT_FOUND = 6,
			PIV_AUTHENTICATOR_MALFORMED = 7,
			PIV_AUTHENTICATION_FAILURE = 8,
			PIV_INVALID_OID = 9,
			PIV_DATA_OBJECT_NOT_FOUND = 10,
			PIV_SECURITY_CONDITIONS_NOT_SATISFIED = 11,
			PIV_NO_CURRENT_CONTEXT = 12,
			PIV_INVALID_KEY_OR_KEYALG_COMBINATION = 13,
			PIV_REFERENCE_DATA_NOT_FOUND = 14,
			PIV_INPUT_BYTES_MALFORMED = 15,
			PIV_INSUFFICIENT_CARD_RESOURCE = 16,
			PIV_OFFSET_BEYOND_END_OF_DATA_CONTENT = 17,
			PIV_GENERATED_KEY_PAIR_INCOMPATIBLE_WITH_EXISTING_KEY_PAIR = 18,
			PIV_UNSUPPORTED_CRYPTOGRAPHIC_MECHANISM = 19,
			PIV_INSUFFICIENT_BUFFER = 20,
			PIV_OTHER_CARD_ERROR = 21,
			PIV_CARD_READER_ERROR = 22,
			PIV_CONNECTION_ERROR = 23,
		};


		#region Card Insert Card Removed event functions

		private void myCardRemovedMethod(Object sender, CardStatusEventArgs e)
		{
			MessageBox.Show("card removed");
		}
		private void MyCardInsertedMethod(Object sender, CardStatusEventArgs e)
		{
			MessageBox.Show("card inserted");
		}

		/// <summary>
		/// Each call creates and starts a new SCardMonitor in system scope for the named reader.
		/// </summary>
		public void AddCardEvents(string readerName)
		{
			var contextFactory = ContextFactory.Instance;

			var monitor = new SCardMonitor(contextFactory, SCardScope.System);
			monitor.CardInserted += (MyCardInsertedMethod);
			monitor.CardRemoved += (myCardRemovedMethod);
			monitor.Start(readerName);
		}
		#endregion


		// Constructor
		public ReaderList(BackgroundWorker thisbw)
		{
			bw = thisbw;
		}

		/// <summary>
		/// Both arguments are required, and a null throws before anything is logged. An exception
		/// from GetReaderInfo is caught below and becomes result "1".
		/// </summary>
		public void InitializeReaderList(IPivCard pivCard, ILog logger)
		{
			if (pivCard == null)
				throw new ArgumentNullException("pivCard");

			if (logger == null)
				throw new ArgumentNullException("logger");

			Logger = logger;
			logger.Info("EZPIV333: Looking for card readers:");
			try
			{
				// First check for any readers

				ReaderInfo = pivCard.GetReaderInfo();

				// This is a little counter intuitive (as no PIV card exists to extract info)
				// but this allows us to enumerate the list of readers.

				if ((ReaderInfo.ReaderList.Count > 0) && (ReaderInfo.SelectedReaderIndex == -1))
				{
					// An index of -1 means readers exist but none held a card.
					logger.Info(string.Format("Found {0} readers but no cards encountered.", ReaderInfo.ReaderList.Count));
					EndOfProcessResult = "2";
				}
				else if (ReaderInfo.ReaderList.Count > 0)
				{
					// This branch is reached only when SelectedReaderIndex is not -1.
					logger.Info(string.Format("EZPIV403: Found {0} readers and selected the {1} because it was the first card encountered.", ReaderInfo.ReaderList.Count, ReaderInfo.SelectedReaderName));
					EndOfProcessResult = "0";
				}
				else
				{
					logger.Error("Found no readers.");
					EndOfProcessResult = "1";
				}
			}
			catch (PIVConnectionFailureException pcfx)
			{
				// ErrorMessageToDisplay is set only on the exception paths, so a plain no-readers
				// result leaves it null and the form shows its own message.
				ErrorMessageToDisplay = "EZPIV334: Card Reader error: code = PIV_CONNECTION_FAILURE";
				logger.Error(ErrorMessageToDisplay, pcfx);
				EndOfProcessResult = "1";
			}
			catch (PIVCardReaderException prx)
			{
				ErrorMessageToDisplay = prx.Message;
				logger.Error(prx.Message, prx);
				EndOfProcessResult = "1";
			}
			catch (PIVNoCardInReaderException pncix)
			{
				ErrorMessageToDisplay = pncix.Message;
				logger.Error(pncix.Message, pncix);
				EndOfProcessResult = "1";
			}
			catch (Exception ex)
			{
				// The catch-all adds context to any failure not matched by the PIV-specific
				// handlers above.
				ErrorMessageToDisplay = "Attempting to determine the attached reader list encountered an exception: " + ex.Message;
				logger.Error(ErrorMessageToDisplay, ex);
				EndOfProcessResult = "1";
			}
		}
	}
}
