using System;
using System.Collections.Generic;
using PCSC.Iso7816;
using PCSC;
using log4net;
using System.IO;
using System.IO.Compression;

namespace melleLor
{
    /// <summary>
    /// Holds card state for the identity reads; concrete subclasses supply reader discovery,
    /// verification and loading.
    /// </summary>
    public abstract class PIVOperationsBase : IPivCard
    {
        private IReadOnlyList<string> _readerList = null;

        #region Abstract Methods
        public abstract IReaderInfo GetReaderInfo();

        public abstract bool VerifyCard(string readerName, string disposition);

        public abstract void LoadCard(string readerName, ILog logger, string pin, bool logObjects);
        #endregion

        #region Properties

        public bool IsLoaded { get; protected set; }

        /// <summary>
        /// Gets or sets the type of the user card.
        /// </summary>
        /// <value>The type of the user card.</value>
        public int UserCardType { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is validated.
        /// </summary>
        /// <value><c>true</c> if this instance is validated; otherwise, <c>false</c>.</value>
        public bool IsValidated { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether this instance is valid GUID.
        /// </summary>
        /// <value><c>true</c> if this instance is valid GUID; otherwise, <c>false</c>.</value>
        public bool IsValidGuid { get; protected set; }

        public bool IsVirtualCard { get; set; }
        #endregion

        /// <summary>
        /// Clears load state and all read data. The reader name is not used. FascnAgencyData and
        /// IsValidGuid are left as they were.
        /// </summary>
        public void UnloadCard(string readerName)
        {
            IsLoaded = false;
            IsValidated = false;
            this.FingerprintFascn = null;
            this.Fingerprint = null;
            this.ChuidFascn = null;
            this.X509Cert = null;
            this.GUID = null;
        }
        #region PROPERTIES
        /// <summary>
        /// Gets the fingerprint.
        /// </summary>
        /// <value>The fingerprint.</value>
        public byte[] Fingerprint { get; protected set; }

        /// <summary>
        /// Gets the fingerprint fascn.
        /// </summary>
        /// <value>The fingerprint fascn.</value>
        public byte[] FingerprintFascn { get; protected set; }

        /// <summary>
        /// Gets the fascn agency data.
        /// </summary>
        /// <value>The fascn agency data.</value>
        public int FascnAgencyData { get; protected set; }

        /// <summary>
        /// Gets the CHUID fascn.
        /// </summary>
        /// <value>The CHUID fascn.</value>
        public byte[] ChuidFascn { get; protected set; }

        /// <summary>
        /// Gets the GUID.
        /// </summary>
        /// <value>The GUID.</value>
        public byte[] GUID { get; protected set; }

        /// <summary>
        /// Gets the X509 cert.
        /// </summary>
        /// <value>The X509 cert.</value>
        public byte[] X509Cert { get; protected set; }

        /// <summary>
        /// Gets the ECCSET.
        /// </summary>
        /// <value>The ECCSET.</value>
        public string ECCSet { get; set; }

        /// <summary>
        /// Gets the reader list.
        /// </summary>
        /// <value>The reader list.</value>
        public IReadOnlyList<string> ReaderList
        {
            // The first access calls GetReaderInfo, which connects to readers and throws when no
            // card is present. The list is cached after that and never refreshed.
            get
            {
                if (_readerList == null)
                {
                    var info = this.GetReaderInfo();
                    _readerList = info.ReaderList;
                }
                return _readerList;
            }
        }

        /// <summary>
        /// Gets or sets my reader.
        /// </summary>
        /// <value>My reader.</value>
        public IsoReader myReader { get; set; }

        /// <summary>
        /// Gets or sets my context.
        /// </summary>
        /// <value>My context.</value>
        public ISCardContext ctxBase { get; set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public IContextFactory Context { get; set; }
        #endregion

        /// <summary>
        /// Returns the position of an exact, case-sensitive match in ReaderList, or throws
        /// exception 400. Reading ReaderList may itself scan the readers.
        /// </summary>
        protected int GetReaderIndex(string readerName)
        {

            for (int x = 0; x < this.ReaderList.Count; x++)
            {
                var reader = this.ReaderList[x];
                if (reader == readerName)
                {
                    return x;
                }
            }
            string message = String.Format("{0} is not in the list of readers", readerName);

            throw new PIVException(message)
            {
                ExceptionNumber = (int)PIVErrorNumber.ReaderNotInListError
            };
        }

        #region Compression
        /// <summary>
        /// Returns the gunzipped bytes, or null if the input is not valid gzip or reading fails.
        /// Callers use null to mean the data was not compressed.
        /// </summary>
        protected virtual byte[] Decompress(byte[] input)
        {
            try
            {
                using (var mem = new GZipStream(new MemoryStream(input), CompressionMode.Decompress))
                {
                    const int bufferSize = 4096;
                    byte[] buffer = new byte[bufferSize];
                    using (var outputMemoryStream = new MemoryStream())
                    {
                        int size;
                        // Reads in 4096-byte chunks until Read returns 0, because a single Read
                        // may return fewer bytes than are available.
                        do
                        {
                            size = mem.Read(buffer, 0, bufferSize);
                            if (size > 0)
                            {
                                outputMemoryStream.Write(buffer, 0, size);
                            }
                        } while (size > 0);

                        return outputMemoryStream.ToArray();
                    }
                }
            }
            catch
            {
                // ignore and continue
                return null;
            }
        }
        #endregion
    }
}
