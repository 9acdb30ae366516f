/*
 * Checks a PIV authentication certificate from a card before it is used: it rejects expired
 * certificates and ones with no Subject Key Identifier, then finds the card issuer's certificate
 * and checks revocation. ProcessCertificates is the entry point and sets the logger, trace flag
 * and working folder that every other method reads, so the other methods can only run after it.
 * The issuer certificate is looked for first as a cached file under the user's Personal folder,
 * then in the CurrentUser intermediate CA store, then through the AIA URLs over HTTP or LDAP. When
 * an OCSP URL is known, openssl.exe is run against PEM copies of the certificates and the card
 * type is set from the issuer's policy and the agency data. When there is no OCSP URL or OCSP
 * gives no definite answer, an online X509Chain build decides instead. Failures are reported both
 * through the message field and the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using System.IO;
using System.DirectoryServices;
using log4net;
using System.Net;
using System.Runtime.CompilerServices;

namespace melleLor
{
    /// <summary>
    /// Methods pass results to each other through the fields below rather than through return
    /// values, so calls on one instance share and overwrite the same path, message, certStatus and
    /// file-name state.
    /// </summary>
    class ProcessCerts
    {
        /// <summary>
        /// Gates the extra "En" trace messages; it is set from the eTrace argument of
        /// ProcessCertificates.
        /// </summary>
        protected bool EnhancedTraceOn = false;
        public string ocspUrl = "";
        public bool goodCDP = false;
        public bool validAIA = false;
        public bool ldapAIA = false;
        /// <summary>
        /// Holds the last error or progress text; ProcessCertificates copies it into eMess when a
        /// step fails, so each failing step sets it before returning false.
        /// </summary>
        public string message = "";
        /// <summary>
        /// Null until ProcessCertificates assigns it, yet every other method logs through it.
        /// </summary>
        protected log4net.ILog logger { get; private set; }
        /// <summary>
        /// Working folder for all temporary and cached certificate files, set by
        /// ProcessCertificates to the ezPIVCard subfolder of the user's Personal folder.
        /// </summary>
        private string path = "";
        /// <summary>
        /// True only when the issuer certificate came over HTTP in this run; it picks the
        /// conversion flag in formatCertsForOCSPCheck and decides whether certCleanup imports the
        /// issuer into the store. Store hits and LDAP downloads leave it false.
        /// </summary>
        public bool CAdownloaded = false;

        /// <summary>
        /// Passed into LoadAgency.loadAgencyObject and replaced by its result; setCardType then
        /// compares it with FascnAgencyCodes values.
        /// </summary>
        public int FascnAgencyData { get; protected set; }

        /// <summary>
        /// PEM copy of the card certificate that openssl gets as -cert; OCSPCheck deletes it after
        /// the query.
        /// </summary>
        public string pemPIVCertFile { get; protected set; } 

        public string caCertPEMFile { get; protected set; }
        public string issuerCertPEMFile { get; protected set; }

        /// <summary>
        /// The issuer file actually handed to openssl: the cached issuer file itself when it is
        /// already PEM, otherwise its converted PEM copy.
        /// </summary>
        public string issuerCertFinalName { get; protected set; }

        public string skid { get; protected set; }

        public string pivIssuerCertDN { get; protected set; }
        /// <summary>
        /// Cache path for the issuer certificate, built from the first value of pivIssuerCertDN by
        /// setIssuerFileName; if it exists on a later run, the store and web lookups are skipped.
        /// </summary>
        public string pivIssuerCertFile { get; protected set; }

        //-2 means internal error
        //-1 means cannot check certificate status
        //0 means certificate is not revoked
        //1 means certificate is revoked
        public int certStatus { get; protected set; }

        /// <summary>
        /// Raw card certificate bytes written unchanged by formatCertsForOCSPCheck; certCleanup
        /// removes the file.
        /// </summary>
        public string derCertFile { get; protected set; }

        #region ProcessCertificates  (main process)
        /// <summary>
        /// Returns true when the certificate passes the expiry and SKID checks and, if it has AIA
        /// data, the issuer lookup and revocation checks; on false, eMess holds the reason. Skid
        /// receives the certificate's SKID as soon as it is found, even if a later step fails.
        /// PIVException from the checks is rethrown as is, and any other exception is logged and
        /// rethrown.
        /// </summary>
        public bool ProcessCertificates(IPivCard pivCard,
                    X509Certificate x509cert, X509Certificate2 x509cert2,
                    byte[] cert, ref string Skid, ILog Logger, ref string eMess, bool eTrace)
        {
            logger = Logger;
            EnhancedTraceOn = eTrace;

            // Cached issuer files kept in this folder let later runs skip the store and download
            // steps.
            path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ezPIVCard";

            if (!checkExpired(x509cert, x509cert2)) {
                eMess = message;
                return false;
            }

            if (!getSkid(x509cert2)) {
                eMess = message;
                return false;
            }
                  
            Skid = skid;
            // VerifyCaCertViaCRLorOCSP sets its own copy of this value to 1 before calling
            // OCSPCheck, so this 0 never reaches openssl.
            int bverifyCertOCSPRes = 0;

            // Reset before each run because AIAorCDP fills these by ref and the fields keep values
            // from any earlier call on the same instance; validAIA starts true and stays true
            // unless AIAorCDP clears it.
            ocspUrl = "";
            List<string> cdpUrls = new List<string>();
            List<string> caIssuerUrls = new List<string>();
            validAIA = true;
            goodCDP = false;
            ldapAIA = false;
            try
            {
                //Extract CA issuer and CDP urls from PIV authentication certificate
                IssuerInfo ii = new IssuerInfo();

                // Fills the URL lists, the OCSP URL and the three flags from the certificate; on
                // failure the text it put in eMess is returned, not message.
                if (!ii.AIAorCDP(cert, ref eMess, ref validAIA, ref goodCDP, ref ldapAIA,
                    ref cdpUrls, ref caIssuerUrls,
                    ref ocspUrl, x509cert2, path, logger, EnhancedTraceOn))
                {
                    logger.Error(eMess);
                    return false;
                }

                // With AIA data the full issuer and revocation check runs; without it the card is
                // marked PIVC and this class does no revocation check.
                if (validAIA) {
                    if (!VerifyCaCertViaCRLorOCSP(x509cert2, ref caIssuerUrls, cert, bverifyCertOCSPRes, pivCard)) {
                        eMess = message;
                        return false;
                    }
                }
                else 
                {
                    logger.Info("EZPIV377: No AIA. Using CDP to get crl instead.");
                    logger.Info("EZPIV217: Card type is PIVC.");
                    pivCard.UserCardType = (int)CardType.PIVCCard;
                }

            }
            catch (PIVException) { throw; }
            catch (Exception err)
            {
                // PIVException passes through above without being logged; anything else is logged
                // with its inner exception and rethrown, so callers still see the original
                // exception.
                logger.Error(string.Concat("EZPIV238: AIA or CDP issue. ", err.Message," ", err.InnerException));
                throw;
            }

            logger.Info("Returning from ProcessCerts class.");
            return true;
        }
        #endregion

        #region Process methods
      
        /// <summary>
        /// Only NotAfter is tested, not NotBefore. The date goes through ToLongDateString and back,
        /// which drops the time of day: a NotAfter of 18:00 on some day gives dt2 at 00:00 that
        /// day, so the certificate counts as expired from the start of its last day. The error text
        /// quotes the expiry string of the X509Certificate form.
        /// </summary>
        protected bool checkExpired(X509Certificate x509cert, X509Certificate2 x509cert2)
        {
            string expireString = x509cert.GetExpirationDateString();
            string expireString2 = x509cert2.NotAfter.ToLongDateString();


            DateTime dt2 = Convert.ToDateTime(expireString2);

            logger.Info("EZPIV110: Card x509cert Subject " + x509cert.Subject);

            if (EnhancedTraceOn)
            {
                logger.Info("EZPIV En0025: x509cert Issuer " + x509cert.Issuer);
                logger.Info("EZPIV En0026: x509cert Subject " + x509cert.Subject);
                logger.Info("EZPIV En0027: x509cert Handle " + x509cert.Handle.ToString());
                logger.Info("EZPIV En0028: x509cert expire date " + expireString);
            }

            if (dt2 < DateTime.Now)
            {
                message = "EZPIV118: Certificate was expired at: " + expireString;
                logger.Error("EZPIV118: Certificate was expired at: " + expireString);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Scans the extensions for the first Subject Key Identifier and stores its hex string in
        /// skid; if the extension is absent, skid stays empty and the run fails with EZPIV119.
        /// </summary>
        protected bool getSkid(X509Certificate2 x509cert2)
        {
            if (EnhancedTraceOn) logger.Info("EZPIV En0018: Extract SKId and OCSP responder url");
            
            // Cleared first so a value from an earlier certificate cannot pass the empty check
            // below.
            skid = "";

            X509ExtensionEnumerator enumerator = x509cert2.Extensions.GetEnumerator();

            while (enumerator.MoveNext())
            {
                X509Extension extension = enumerator.Current;
                if (extension.Oid.Value == "2.5.29.14") // Subject Key Identifier
                {
                    X509SubjectKeyIdentifierExtension crlExtensions = (X509SubjectKeyIdentifierExtension) extension;
                    skid = crlExtensions.SubjectKeyIdentifier;
                    break;
                }
            }

            if (skid == "") {
                message = "EZPIV119: Cannot find SKID on PIV authentication certificate.";
                logger.Error("EZPIV119: Cannot find SKID on PIV authentication certificate.");
                return false;
            } 
            
            return true;
        }


        //This method gets issuerCert[]
        //by an OCSP request 
        //or by downloading the PIV card issuer certificate
        protected bool VerifyCaCertViaCRLorOCSP(X509Certificate2 x509cert2, ref List<string> caIssuerUrls, byte[] cert,
                                       int verOCSP, IPivCard pivCard)
        {
            // Get the PIV card's issuer certificate
            pivIssuerCertDN = x509cert2.IssuerName.Name;
            // Cleared so a failed setIssuerFileName leaves no stale path; the lookup order below
            // is cached file, then CurrentUser CA store, then the AIA URLs.
            pivIssuerCertFile = "";
                    

            //Check if PIVIssuerCert already exists in path
            if (!setIssuerFileName()) {
                return false;
            }

            if (!File.Exists(pivIssuerCertFile))
            {
                if (EnhancedTraceOn) logger.Info("EZPIV En0022: No saved cert file");

                //Look for saved certificates in cert store
                if (!exportPIVIssuerCertFromStore(pivIssuerCertDN, pivIssuerCertFile))
                {
                    if (EnhancedTraceOn) logger.Info("EZPIV En0023: No saved cert in mmc store");

                    //Download CA cert from internet URL
                    if (!getPIVIssuerCertFromWeb(ref caIssuerUrls, pivIssuerCertFile, ref ldapAIA)) {
                        return false;
                    }

                    // HTTP downloads mark the issuer as downloaded so certCleanup later imports it
                    // into the store; LDAP results are not imported.
                    if (!ldapAIA) {
                        CAdownloaded = true;
                    }
                    else {
                        CAdownloaded = false;
                    }

                } // end no mmc store

                // Checked again because every later step reads this file.
                if (!File.Exists(pivIssuerCertFile))
                {
                    logger.Error("EZPIV122: Cannot find PIV card issuer certificate.");
                    message = "EZPIV122: Cannot find PIV card issuer certificate.";
                    return false;
                }
            } // end pivIssuerFile

            // Stays -1 if OCSP is skipped or throws a non-PIV exception, and that value sends the
            // flow to the chain build further down.
            certStatus = -1;

            // With an OCSP URL, both certificates are turned into PEM files, openssl is run, and
            // the response is judged.
            if (ocspUrl.Length > 0)
            {
                logger.Info("EZPIV307: Checking certificate status via OCSP...");
               
                if (!formatCertsForOCSPCheck(cert)) {
                    return false;
                }
                
                string outMsg = string.Empty;
                string errorMsg = string.Empty;

                try {
                    // Always 1 here, so OCSPCheck runs openssl with the -CAfile chain built by
                    // VerifyChain rather than with -no_cert_verify.
                    verOCSP = 1;
                    certStatus = OCSPCheck(pemPIVCertFile, issuerCertFinalName, ocspUrl,
                                             verOCSP, ref outMsg, ref errorMsg);
                }
                catch (PIVException) { throw; }
                catch (Exception err)
                {
                    logger.Error("EZPIV124: Failed to check certificate status via OCSP: " + err.Message);
                    if (EnhancedTraceOn)
                    {
                        logger.Error(string.Concat("EZPIV124: Failed to check certificate status via OCSP: ", err));
                    }
                }
                // Runs before the card-type step: it may import the downloaded issuer into the
                // store, but it leaves issuerCertPEMFile in place, and the block below still reads
                // that file and then deletes it.
                certCleanup();

                // Stops on an internal error (-2) or a revoked status (1); a status of -1 passes
                // here and falls through to the chain build.
                if (!validOCSPResponse(outMsg, errorMsg)) {
                    return false;
                }

                // issuerCertPEMFile exists only when the issuer file was DER and was converted, so
                // a PEM-cached issuer skips card typing here; virtual cards skip it as well.
                if (!pivCard.IsVirtualCard && File.Exists(issuerCertPEMFile))
                {
                    X509Certificate issuerCert = new X509Certificate(issuerCertPEMFile);
                    X509Certificate2 issuerCert2 = new X509Certificate2(issuerCert);

                    if (!setCardType(pivCard, issuerCert2))
                    {
                        logger.Error("EZPIV218: Unable to determine card type: PIV, PIVI or PIVC.");
                        message = "EZPIV218: Unable to determine card type: PIV, PIVI or PIVC.";
                        return false;
                    }

                    File.Delete(issuerCertPEMFile);
                }
            }

            //we did no OCSP cert check so check the stores
            if ((ocspUrl.Length == 0 || certStatus == -1))
            {
                //check the store to see if we trust the root authority      
                if (!validChainBuild(x509cert2)) {
                    return false;
                }
            }
            // Reached after a GOOD OCSP status (0), which skips the chain build, or after the
            // chain build succeeds when there was no OCSP URL or the status stayed -1.
            return true;
        }
        #endregion
        #region VerifyCaCertViaCRLorOCSP
        /// <summary>
        /// Builds the cache file name from the first part of the issuer DN: the text after its
        /// three-character prefix up to the first comma, with spaces turned into hyphens. For
        /// "CN=Example CA 1, O=Org" the comma is at index 15, so Substring(3, 12) gives "Example CA
        /// 1" and the file is path\Example-CA-1. A DN with no comma gives index -1, so Substring
        /// throws and the catch returns false with EZPIV341.
        /// </summary>
        protected bool setIssuerFileName()
        {
			try
			{
				if (EnhancedTraceOn) logger.Info("EZPIV En0021: CA issuer: " + pivIssuerCertDN);

				int index = pivIssuerCertDN.IndexOf(',');

				pivIssuerCertFile = path + @"\" + pivIssuerCertDN.Substring(3, index - 3).Replace(' ', '-');

				// Reset here; only an HTTP download later sets it to true.
				CAdownloaded = false;
			}
			catch (Exception err)
			{
				logger.Error("EZPIV341: Certificate name parsing error: " + err.Message);
				message = "EZPIV341: Certificate name parsing error: " + err.Message;
				return false;
			}
            return true;
        }

        /// <summary>
        /// Takes the first certificate in the CurrentUser intermediate CA store whose subject DN
        /// string equals certName exactly, writes it in DER form to fileName and returns true; with
        /// no match it writes nothing and returns false.
        /// </summary>
        private bool exportPIVIssuerCertFromStore(string certName, string fileName)
        {
            X509Store xStore = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser);

            xStore.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection certs = xStore.Certificates;

            X509Certificate2 issuerCert = null;

            foreach (X509Certificate2 c in certs)
            {
                string subj = c.SubjectName.Name;
                if (subj.Equals(certName))
                {
                    issuerCert = c;
                    break;
                }
            }

            xStore.Close();

            if (issuerCert != null)
            {
                byte[] certData = issuerCert.Export(X509ContentType.Cert);
                File.WriteAllBytes(fileName, certData);
                return true;
            }
            return false;

        }

        //this function downloads the PIV card's issuer certificate from the internet
        private bool getPIVIssuerCertFromWeb(ref List<string> caIssuerUrls, string pivIssuerCertFile, ref bool ldapAIA)
        {
            // Holds the last HTTP download error for the final failure message.
            string exceptionMsg = "";

            int i;
            for (i = 0; i < caIssuerUrls.Count; i++)
            {
                if (caIssuerUrls[i].StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                {
                    string t = caIssuerUrls[i];
                    caIssuerUrls.RemoveAt(i);
                    caIssuerUrls.Insert(0, t);
                    break;
                }
            }


            // Tries the URLs in order. An HTTP failure is logged and the loop moves on, but the
            // first LDAP URL decides the result either way, and a blank entry ends the search with
            // EZPIV237. URLs with any other scheme are skipped.
            for (int ii = 0; ii < caIssuerUrls.Count; ii++)
            {
                if (caIssuerUrls[ii] != "")
                {
                    try
                    {
                        String ecparms = "";
                        if (EnhancedTraceOn) logger.Info("EZPIV En0024: Downloading from " + caIssuerUrls[ii]);

                        if (caIssuerUrls[ii].StartsWith("http://")) {
                            using (WebClient Client = new WebClient()) {
                                Client.DownloadFile(caIssuerUrls[ii] + ecparms, pivIssuerCertFile);
                                ldapAIA = false;
                                logger.Info("EZPIV353: Successful http download of IssuerCertfile. " + pivIssuerCertFile);
                                return true;
                            }
                        }
                    }
                    catch (Exception exDownload)
                    {
                        logger.Error("EZPIV121: Error when downloading PIV card issuer certificate: " + exDownload.Message);
                        logger.Info("EZPIV335: Remote Server URL Info: " + caIssuerUrls[ii]);
                        logger.Info("EZPIV334b: Piv issuer cert file: " + pivIssuerCertFile);
                        exceptionMsg = exDownload.Message;
                    }

                    if (caIssuerUrls[ii].StartsWith("ldap://")) {
                        try {
                            string ecparms = "";
                            logger.Info("EZPIV335: Remote LDAP Server URL Info: " + caIssuerUrls[ii]);
                            if (!getDirectoryEntries(caIssuerUrls[ii] + ecparms, pivIssuerCertFile)) {
                                logger.Error("EZPIV344: Remote LDAP Server failure. " + caIssuerUrls[ii]);
                                message = "EZPIV344: Remote LDAP Server failure. " + caIssuerUrls[ii];
                                return false;
                            }
                            logger.Info("EZPIV352: Successful LDAP download of IssuerCertfile. " + pivIssuerCertFile);
                            ldapAIA = true;
                            return true;
                        }
                        catch (Exception exDownload)
                        {
                            logger.Error("EZPIV335: Remote Server URL Info: " + caIssuerUrls[ii]);
                            logger.Error("EZPIV334b: Piv issuer cert file: " + pivIssuerCertFile);
                            logger.Error("EZPIV121: Error when downloading PIV card issuer certificate: " + exDownload.Message);
                            logger.Error("EZPIV344: Remote LDAP Server failure. " + caIssuerUrls[ii]);
                            exceptionMsg = exDownload.Message;
                            message = "EZPIV344: Remote LDAP Server failure. " + caIssuerUrls[ii];
                            return false;
                        }
                    }
                }
                else {
                    message = "EZPIV237: CaIssuerUrls[] is blank. " + caIssuerUrls[ii];
                    logger.Error("EZPIV237: CaIssuerUrls[] is blank. " + caIssuerUrls[ii]);
                    return false;
                }              
            }

            // Reached when every URL failed over HTTP or had another scheme; with an empty list
            // the loops never run, and caIssuerUrls[0] throws ArgumentOutOfRangeException.
            message = "EZPIV121: Error when downloading PIV card issuer certificate: " + caIssuerUrls[0] + "\n" + exceptionMsg;
            logger.Error("EZPIV121: Error when downloading PIV card issuer certificate: " + caIssuerUrls[0] + "\n" + exceptionMsg);
            return false;
           
        }

        /// <summary>
        /// Reads the issuer certificate from an LDAP directory and writes the first
        /// cACertificate;binary value it finds to the cache path.
        /// </summary>
        private bool getDirectoryEntries(string caUri, string pivIssuerCertFile)
        {
            string tmpStr = caUri;
            string tmpStr1 = tmpStr.Replace("ldap://", "LDAP://");
            int queryStart = tmpStr1.IndexOf("?");
            if (queryStart >= 0)
                tmpStr1 = tmpStr1.Substring(0, queryStart);
            caUri = tmpStr1;
            // Percent escapes in the DN, such as %20, are turned back into plain characters before
            // the path is bound.
            string decodedUrl = System.Web.HttpUtility.UrlDecode(caUri);
            logger.Info("EZPIV340: Decoded Remote Server URL Info: " + decodedUrl);
            // Null credentials with AuthenticationTypes.None give an anonymous bind.
            DirectoryEntry rootDSE = new DirectoryEntry(decodedUrl, null, null, AuthenticationTypes.None);
            DirectorySearcher searcher = new DirectorySearcher(rootDSE);
            // FindAll with no filter returns the objects under the entry; the first result whose
            // entry has the attribute wins.
            SearchResultCollection result = searcher.FindAll();
            X509Certificate2 x509 = new X509Certificate2();
            foreach (SearchResult re in result)
            {
                try {
                    // Only the first attribute value is written before returning; a result whose
                    // entry throws ends the whole search with false.
                    foreach (object obj in re.GetDirectoryEntry().Properties["cACertificate;binary"])
                    {
                        File.WriteAllBytes(pivIssuerCertFile, obj as byte[]);
                        return true;
                    }
                }
                catch (Exception err) {
                    logger.Error("EZPIV345: LDAP directory error: " + err.Message);
                    return false;
                }
            }
            // No result carried the attribute.
            return false;
        }


        /// <summary>
        /// Builds the chain with online revocation checks on every element, waits up to 30 seconds
        /// for URL retrieval, and accepts the certificate only if Build succeeds with no
        /// verification flags relaxed.
        /// </summary>
        protected bool validChainBuild(X509Certificate2 x509cert2)
        {

            logger.Info("EZPIV310: Checking certificate status via x509chain build...");

            X509Chain ch = new X509Chain();
            ch.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
            ch.ChainPolicy.RevocationMode = X509RevocationMode.Online;
            ch.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 0, 30); //30 second
            ch.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;

            try
            {
                bool chainIsValid = ch.Build(x509cert2);
                if (!chainIsValid)
                {
                    StringBuilder sStr = new StringBuilder();
                    StringBuilder eStr = new StringBuilder();
                    foreach (X509ChainStatus cs in ch.ChainStatus)
                    {
                        // A status text containing "root" (case-sensitive) gets an extra hint
                        // about the trusted root store added to the message.
                        if (cs.StatusInformation.Contains("root")) {
                            eStr.Append(" Certificate root issue.  Check for trusted root cert authority. ");
                        }
                        sStr.Append(cs.Status.ToString());
                        sStr.Append(" ");
                        eStr.Append(cs.StatusInformation.ToString());
                        eStr.Append(" ");
                    }

                    message = "EZPIV126: CRL check - Certificate status is not valid: " + eStr.ToString();
                    logger.Error("EZPIV126: CRL check - Certificate status is not valid - " + eStr.ToString());

                    return false;
                }

                logger.Info("EZPIV356: CRL chain build success. ");
                return true;
            }
            catch (Exception ex)
            {
                // An exception from Build is treated the same as an invalid chain.
                logger.Error("EZPIV222: CRL chain build failure. Exception: " + ex.Message);
                return false;
            }
        }
	       

        /// <summary>
        /// Prepares the files openssl needs: writes the card certificate bytes to derCert, converts
        /// that file to PEM for pemPIVCertFile, and picks a PEM form of the cached issuer for
        /// issuerCertFinalName. Each conversion is judged by whether the returned path exists, not
        /// by eStr.
        /// </summary>
        protected bool formatCertsForOCSPCheck(byte[] cert)
        {
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);

            derCertFile = path + @"\derCert";
            
            File.WriteAllBytes(derCertFile, cert);
            
            string eStr = "";
            pemPIVCertFile = CryptoFuns.ConvertFromDer2Pem(derCertFile, "PIVCertPEM", ref eStr, false, path);
            if (!File.Exists(pemPIVCertFile))
            {
                message = "EZPIV123: Failed to convert PIV Authentication certificate to PEM format: " + eStr;
                logger.Error("EZPIV123: Failed to convert PIV Authentication certificate to PEM format: " + eStr);
                return false;
            }
            // Cleared so paths from an earlier run are not reused here or deleted later by
            // certCleanup.
            issuerCertFinalName = ""; issuerCertPEMFile = ""; caCertPEMFile = "";
            // DER issuers are converted; the fourth argument follows CAdownloaded, so
            // HTTP-downloaded issuers are converted with true and cached or store copies with
            // false.
            if (!isCertPEMFormat(File.ReadAllBytes(pivIssuerCertFile)))
            {
                eStr = "";
                if (CAdownloaded) {
                    issuerCertPEMFile = CryptoFuns.ConvertFromDer2Pem(pivIssuerCertFile, "issuerCertPEM", ref eStr, true, path);
                }
                else {
                    issuerCertPEMFile = CryptoFuns.ConvertFromDer2Pem(pivIssuerCertFile, "issuerCertPEM", ref eStr, false, path);
                }
                if (!File.Exists(issuerCertPEMFile)) {
                    message = "EZPIV155: Failed to convert issuer certificate to PEM format: " + eStr;
                    logger.Error("EZPIV155: Failed to convert issuer certificate to PEM format: " + eStr);
                    return false;
                }

                issuerCertFinalName = issuerCertPEMFile;
            }
            else
            {
                issuerCertFinalName = pivIssuerCertFile;
            }

            return true;
        }

        /// <summary>
        /// Returns 0 for a GOOD status, 1 for a revoked status with a revocation time, -1 when
        /// openssl gives no usable answer, and -2 when no chain file could be built. A chain with
        /// an invalid signature or a revoked status throws PIVException instead.
        /// </summary>
        private int OCSPCheck(string certFile, string issuerCertFile, string url,
                                         int bverifyCertOCSPRes, ref string outMsg, ref string errorMsg)
        {
            int result = -1;

            // VerifyChain returns either a chain file path, an empty string on failure, or one of
            // the two sentinel strings tested here and below.
            string strCertChainFile = VerifyChain(certFile);
            if (strCertChainFile != "" && strCertChainFile != "NotSignatureValid" && strCertChainFile != "Revoked")
            {
                string cstFile = path + @"\certStatus.txt";

                Uri ocspUri;
                // The URL is normalised through Uri; text that is not an absolute URI becomes an
                // empty -url value.
                string safeUrl = Uri.TryCreate(url, UriKind.Absolute, out ocspUri) ? ocspUri.AbsoluteUri : "";

                ProcessStartInfo psi = new ProcessStartInfo();
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                // Started by plain name without the shell, so openssl.exe has to be found on the
                // process search path.
                psi.FileName = "openssl.exe";
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                psi.RedirectStandardError = true;

                // A value of 1 verifies the responder against the chain file; any other value
                // passes -no_cert_verify. Both forms write the response to certStatus.txt through
                // -out.
                if (bverifyCertOCSPRes == 1)
                    psi.Arguments = "ocsp -issuer \"" + issuerCertFile + "\" -CAfile \"" + strCertChainFile + "\" -cert \"" + certFile + "\" -url \"" + safeUrl + "\" -out \"" + cstFile + "\"";
                else
                    psi.Arguments = "ocsp -issuer \"" + issuerCertFile + "\" -cert \"" + certFile + "\" -no_cert_verify -url \"" + safeUrl + "\" -out \"" + cstFile + "\"";

                using (Process exeProcess = Process.Start(psi))
                {
                    // Standard error is read to the end before WaitForExit so a full stderr pipe
                    // cannot block the child; validOCSPResponse later checks this text for
                    // "Response verify OK".
                    errorMsg = exeProcess.StandardError.ReadToEnd();
                    exeProcess.WaitForExit();
                }

                if (!File.Exists(cstFile))
                {
                    outMsg = "EZPIV131: Failed to get OCSP response.";
                }
                else
                {
                    // The output is upper-cased, so the tests below and validOCSPResponse match
                    // "GOOD", "REVOKED" and "REASON:" in any case. GOOD is tested first, so text
                    // that contains both words yields 0, and an empty file keeps -1.
                    string certStatus = File.ReadAllText(cstFile).ToUpper();

                    if (certStatus.Length > 0)
                    {
                        if (certStatus.Contains("GOOD"))
                            result = 0; //GOOD response
                        else if (certStatus.Contains("REVOKED") && certStatus.Contains("REVOCATION TIME"))
                            result = 1; //Revoked response
                        else //all other responses
                            result = -1;
                    }

                    outMsg = "EZPIV202: OCSPCheck " + certStatus;                  
                }
                // The PEM card certificate and the status file are removed after one query.
                File.Delete(certFile);
                File.Delete(cstFile);
            }
            else
            {
                // The sentinels become PIVException with a matching ExceptionNumber; the callers
                // rethrow PIVException untouched, so these reach whoever called
                // ProcessCertificates.
                if (strCertChainFile == "NotSignatureValid")
                {
					logger.Error("EZPIV163: Certificate chain error. Invalid signature. ");
					throw new PIVException("Certificate chain error.  Invalid signature. ")
					{
						ExceptionNumber = (int)PIVErrorNumber.SignatureInvalid
					};
				}

                if (strCertChainFile == "Revoked") {
					logger.Error("EZPIV125: Certificate is revoked.  ");
					throw new PIVException("Invalid certificate.  Certificate is revoked. ")
					{
						ExceptionNumber = (int)PIVErrorNumber.Revoked
					};
				}
				// An empty chain path means VerifyChain or BuildChainFile failed; -2 makes
				// validOCSPResponse stop the run.
				outMsg = "EZPIV207: Certificate chain build error. ";
                logger.Error("EZPIV207: Certificate chain build error. ");
                return -2;
            }

            // Only reached on the query path; the throwing and -2 paths return before the chain
            // file is deleted.
            if (File.Exists(strCertChainFile)) {
                File.Delete(strCertChainFile);
            }          
            return result;
        }

        /// <summary>
        /// Builds a chain for the PEM card certificate with the default X509Chain policy and writes
        /// it to a PEM chain file for openssl. Only the first chain status is inspected:
        /// NotSignatureValid and Revoked return sentinel strings, and any other status is logged
        /// while the file is still built.
        /// </summary>
        private string VerifyChain(string certFile)
        {
            string resultFile = "";
            try
            {
                logger.Info("EZPIV165: Validating certificate chain.");
                message = "EZPIV165: Validating certificate chain.";
                X509Certificate cert = new X509Certificate(certFile);
                X509Certificate2 x509cert2 = new X509Certificate2(cert);
                if (EnhancedTraceOn) logger.Info("EZPIV En0002: About to build x509 chain for " + x509cert2.IssuerName.Name);
                X509Chain ch = new X509Chain();
                ch.Build(x509cert2);

                if (ch.ChainStatus.Count() > 0)
                {
                    if (ch.ChainStatus[0].Status == X509ChainStatusFlags.NotSignatureValid)
                    {
                        logger.Error("EZPIV342: Certificate chain has invalid certificate signature. ");
                        return "NotSignatureValid";
                    }

                    if (ch.ChainStatus[0].Status == X509ChainStatusFlags.Revoked)
                    {
                        logger.Error("EZPIV221: OCSP server found certificate error. ");
                        return "Revoked";
                    }

                    logger.Info("EZPIV343: Certificate chain status: " + ch.ChainStatus[0].Status);
                }

                resultFile = BuildChainFile(ch);
                if (EnhancedTraceOn) logger.Info("EZPIV En0003: validated cert chain x509" + x509cert2.IssuerName.Name);
                logger.Info("EZPIV177: Certificate chain validated. ");
            }
            catch (Exception ex)
            {
                // On any exception, including one rethrown by BuildChainFile, the PEM card
                // certificate is deleted and an empty string is returned, which OCSPCheck turns
                // into -2.
                File.Delete(certFile);
                if (EnhancedTraceOn)
                {
                    logger.Error("EZPIV En0004: Exception in build chain " + ex.Message);
                    logger.Error(string.Concat("EZPIV206: Exception data in build chain: ", ex));
                }
                message = "EZPIV164: Certificate chain error. " + ex.Message;
                logger.Error("EZPIV164: Certificate chain error. " + ex.Message);
                return resultFile;
            }
            return resultFile;
        }

        /// <summary>
        /// Writes each chain element in DER form to a file named after its CN, converts it to PEM,
        /// and appends the PEM lines to Pivcard-cert-chain in the order of ChainElements, leaf
        /// first.
        /// </summary>
        private string BuildChainFile(X509Chain ch)
        {
            try
            {
                string eStr = ""; string chainFile = "";
                foreach (X509ChainElement chEl in ch.ChainElements)
                {
                    X509Certificate cert = chEl.Certificate;
                    byte[] cd = cert.GetRawCertData();
                    string subj = cert.Subject;
                    int indexOfCN = subj.IndexOf("CN=");
                    // The CN runs to the next comma, or to the end of the subject.
                    int indexOfComma = (subj + ",").IndexOf(',', indexOfCN + 3);

                    // For "CN=Root CA, O=X", indexOfCN is 0 and the comma is at 10, so
                    // Substring(3, 7) gives "Root CA" and the file is named Root-CA; "CN=Root"
                    // alone reaches the added comma at 7 and gives "Root".
                    string fName = subj.Substring(indexOfCN + 3, indexOfComma - indexOfCN - 3).Replace(' ', '-');
                    string tFileName = path + @"\" + fName;
                    string pemFileName = "PEM_" + fName;

                    chainFile = path + @"\Pivcard-cert-chain";
                    File.WriteAllBytes(tFileName, cd);


                    CryptoFuns.ConvertFromDer2Pem(tFileName, pemFileName, ref eStr, false, path);
                    IEnumerable<string> text = File.ReadLines(path + @"\" + pemFileName);
                    // AppendAllLines adds to any existing chain file, so the file has to be
                    // removed after each use; OCSPCheck deletes it after the query.
                    File.AppendAllLines(chainFile, text);
                }
                return chainFile;
            }
            catch(Exception ex)
            {
                logger.Error("EZPIV204: Error in Pivcard-cert-chain process.  " + ex.Message);
                if (EnhancedTraceOn)
                {
                    logger.Error(string.Concat("EZPIV205: Error in Pivcard-cert-chain process.  ", ex));
                }

                // Rethrown so that VerifyChain catches it and returns an empty path.
                throw ex;
            }
        }

        /// <summary>
        /// Treats the data as PEM when its ASCII text contains the BEGIN CERTIFICATE marker
        /// anywhere.
        /// </summary>
        private bool isCertPEMFormat(byte[] certData)
        {
            bool result = false;
            string certStr = Encoding.ASCII.GetString(certData);
            if (certStr.Contains("---BEGIN CERTIFICATE---"))
                result = true;
            return result;
        }

        /// <summary>
        /// Maps the agency data from LoadAgency and the policy value from PolicyInfo to a card
        /// type. For AgencyFederal, 2 gives PIV, 1 gives PIVI, and any other value fails; for
        /// Agency14Nines or AgencyNonFederal, 1 gives PIVI and anything else gives PIVC. Any other
        /// agency fails, and exceptions are logged and return false.
        /// </summary>
        protected bool setCardType(IPivCard pivCard, X509Certificate2 x509cert2)
        {
            try
            {
				string errorMessage = "";
				string logMessageType = "";

                LoadAgency la = new LoadAgency();
                // loadAgencyObject reports problems through errorMessage and its type instead of
                // failing; those problems are only logged.
                FascnAgencyData = la.loadAgencyObject(pivCard, FascnAgencyData, ref errorMessage, ref logMessageType);
                if (errorMessage != "")
                    logMessages(errorMessage, logMessageType);

                PolicyInfo pi = new PolicyInfo();
                int policyValue = pi.GetPolicyInfo(x509cert2);

                if (FascnAgencyData == (int)FascnAgencyCodes.AgencyFederal)
                {
                    if (policyValue == 2)
                    {
                        pivCard.UserCardType = (int)CardType.PIVCard;
                        logger.Info("EZPIV215: Card type is PIV.");
                    }
                    else if (policyValue == 1)
                    {
                        pivCard.UserCardType = (int)CardType.PIVICard;
                        logger.Info("EZPIV216: Card type is PIVI.");
                    }
                    else
                    {
                        logger.Error("EZPIV224: Invalid Policy value for govt card. Policy not in PIV or PIVI list.");
                        return false;
                    }
                }
                else if (FascnAgencyData == (int)FascnAgencyCodes.Agency14Nines || FascnAgencyData == (int)FascnAgencyCodes.AgencyNonFederal)
                {
                    if (policyValue == 1)
                    {
                        pivCard.UserCardType = (int)CardType.PIVICard;
                        logger.Info("EZPIV216: Card type is PIVI.");
                    }
                    else // set to PIVC by default
                    {
                       pivCard.UserCardType = (int)CardType.PIVCCard;
                        logger.Info("EZPIV217: Card type is PIVC.");
                    }
                }
                else
                {
                    logger.Error("EZPIV226: Invalid FASCNAgencyData. Value is: " + FascnAgencyData);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.Error("EZPIV227: Error in setCardType method. Exception: " + ex.Message + ex);
                return false;
            }
        }
        /// <summary>
        /// Only the exact types "info" and "error" are logged; any other type, or an empty message,
        /// is dropped.
        /// </summary>
        protected void logMessages(string logMessage, string logMessageType)
        {
            if (logMessage != "")
            {
                if (logMessageType == "info")
                {
                    logger.Info(logMessage);
                }
                if (logMessageType == "error")
                {
                    logger.Error(logMessage);
                }
            }
        }

        // just get rid of temporary files

        protected void certCleanup()
        {
            try {
                // Imports a downloaded issuer into the store first so later runs can find it
                // there; the PEM issuer copy is left for VerifyCaCertViaCRLorOCSP. Each deletion
                // is guarded by File.Exists, which is false for the empty names reset in
                // formatCertsForOCSPCheck.
                if (CAdownloaded) {
                    if (File.Exists(issuerCertPEMFile)) {   // import downloaded CA cert to CurrentUser Store
                        ImportCert(issuerCertPEMFile, pivIssuerCertDN, pivIssuerCertFile);
                    }
                }

                if (File.Exists(derCertFile))  File.Delete(derCertFile);
                if (File.Exists(pemPIVCertFile))   File.Delete(pemPIVCertFile);
                if (File.Exists(caCertPEMFile))    File.Delete(caCertPEMFile);
            }
            catch (Exception ex) {
                // Errors are only logged; cleanup never fails the check.
                logger.Error("EZPIV223: File or cert cleanup error. " + ex.Message);
            }
        }

        /// <summary>
        /// Adds the certificate to the CurrentUser intermediate CA store, then replaces the cached
        /// issuer file with a DER export taken from the store by subject match. Returns 0 on
        /// success or 8 if opening, adding, deleting or exporting throws; the store is closed in
        /// either case.
        /// </summary>
        private int ImportCert(string filename, string pivIssuerCertDN, string pivIssuerCertFile)
        {
            int Result = 0;
            X509Certificate2 cert = new X509Certificate2(filename);

            X509Store store = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser);

            try {
                store.Open(OpenFlags.ReadWrite);
                store.Add(cert);

                if (File.Exists(pivIssuerCertFile)) {
                    File.Delete(pivIssuerCertFile);
                }

                exportPIVIssuerCertFromStore(pivIssuerCertDN, pivIssuerCertFile);
            }
            catch (Exception) {
                Result = 8;
            }
            finally {
                store.Close();
            }
            return Result;
        }

        /// <summary>
        /// Turns certStatus from OCSPCheck into a decision: -2 and 1 return false, while -1 and 0
        /// return true after logging, so an unknown status goes on to the chain build in the
        /// caller.
        /// </summary>
        protected bool validOCSPResponse(string outMsg, string errorMsg)
        {
            if (certStatus == -2)
            {
                return false;
            }
            else if (certStatus == 1)
            {
                string strMsg = "EZPIV125: Certificate is revoked. \n";

                // For a revoked status, the text from "REASON:" to the end of the upper-cased
                // openssl output is appended, and newlines are replaced by double spaces before
                // the text goes to message.
                if (outMsg.Contains("REASON"))
                {
                    strMsg += outMsg.Substring(outMsg.IndexOf("REASON:"), outMsg.Length - outMsg.IndexOf("REASON:"));
                    message = strMsg;
                }
                else {                  
                    message = strMsg; 
                }
                strMsg = strMsg.Replace("\n", "  ");
                message = strMsg;
                logger.Info("EZPIV125: Certificate is revoked." + strMsg);
                return false;
            }
            else
            {
                if (certStatus == -1) {
                    message = "EZPIV124: Failed to check certificate status via OCSP.";
                    logger.Error("EZPIV124: Failed to check certificate status via OCSP.");
                }

                // The openssl stderr text is checked for "Response verify OK" only to choose
                // between an info line and an error line in the log; it does not change the
                // result.
                if (errorMsg != string.Empty)
                    if (errorMsg.Contains("Response verify OK")) {
                        logger.Info("EZPIV308: OCSP Response verify OK");
                    }
                    else {
                        logger.Error("EZPIV309: OCSPCheck error: " + errorMsg);
                    }

                if (outMsg != string.Empty)
                    logger.Info(outMsg);
                return true;
            }
        }

        #endregion
    }
}
