/*
 * Finds where a certificate's revocation status can be checked. AIAorCDP is the entry point: it
 * stores the trace flag, output directory and logger in the instance, then uses BouncyCastle to
 * parse the Authority Information Access extension and collect OCSP and CA issuer URLs. If that
 * extension cannot be read, it falls back to the CRL distribution point instead. That path
 * downloads the CRL over HTTP or anonymous LDAP into crlfile.crl under path, verifies it with the
 * issuer found by building a .NET chain, and checks whether the certificate is listed. The private
 * helpers rely on the state AIAorCDP sets, so it must run before them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.X509;
using System.IO;
using Org.BouncyCastle.Asn1;
using log4net;
using Org.BouncyCastle.Asn1.X509;
using System.Net;
using System.DirectoryServices;

namespace melleLor
{
    /// <summary>
    /// Reads the OCSP and CA issuer URLs from a certificate's Authority Information Access,
    /// or checks the certificate against the CRL of its CRL distribution point.
    /// </summary>
    class IssuerInfo 
    {
        protected ILog Logger { get; private set; }

        public string ocspUrl { get; protected set; }
        public string caIssuerUrl { get; protected set; }
        public string issuerCertPEMFile { get; protected set; } //aka issuingCA_pem
        public string caCertPEMFile { get; protected set; } //aka ca_pem
        public string pivIssuerCertFile { get; protected set; } // pivIssuerCertFile
        public string pivIssuerCertDN { get; protected set; }
        public string pemPIVCertFile { get; protected set; }
        public string issuerCertFinalName { get; protected set; }
        public string derCertFile { get; protected set; }
        public string skid { get; protected set; }
        public bool EnhancedTrace { get; protected set; }
        ///////////////////////////////////////////////////
        
        public string path = "";
        public bool CAdownloaded = false;
        /// <summary>
        /// Copied into eMess on both successful returns of AIAorCDP; nothing in this class assigns
        /// it.
        /// </summary>
        public string message = "";

        // AIAorCDP section
        public bool AIAorCDP(byte[] cert, ref string eMess, ref bool validAIA, ref bool goodCDP, ref bool ldapAIA, ref List<string> ocspUrls, ref List<string> caIssuerUrls, ref string ocspUrl, X509Certificate2 x509cert2, 
            string Path, ILog logger, bool Etrace)
        {
            try
            {
                // The instance state is set before either lookup because getCRLDist reads path and
                // EnhancedTrace, and both CRL helpers log through Logger.
                EnhancedTrace = Etrace;
                path = Path;
                Logger = logger;
                // Returns true whenever the AIA extension parses, even if it held neither access
                // method, so both lists may be empty on this branch; the lists are appended to and
                // never cleared, so entries already in them stay ahead of the new ones.
                if (GetAuthorityInformationAccessUrl(cert, ref ocspUrls, ref caIssuerUrls))
                {
                    // Get OCSP and CA Issuer URL(s), if any, from the certificate    
                    if (ocspUrls.Count() > 0)
                    {
                        // Assigns the ref parameter, which hides the ocspUrl property of the same
                        // name, so the property is left unchanged; only the first OCSP URL is
                        // reported.
                        ocspUrl = ocspUrls[0];
                        if (Etrace)
                            logger.Info("EZPIV En0019: OCSP Url found: " + ocspUrls[0]);
                    }
                    else
                        logger.Error("EZPIV336: No OCSP retrieved");
                    if (caIssuerUrls.Count == 0)
                    {
                        logger.Error("EZPIV337: No Certificate Authority retrieved");
                    }
                    else
                    {
                        if (Etrace)
                            logger.Info("EZPIV En0020: CA issuer Url found: " + caIssuerUrls[0]);
                    }
                    eMess = message;
                    return true;
                }
                else // When the AIA doesn't load, we still try the cert against the CDP.
                {
                    // On this branch, true with goodCDP set means getCRLDist reported the
                    // certificate as not revoked, false means it is listed and eMess carries its
                    // serial, and any failure in the CRL path arrives as an exception instead.
                    validAIA = false;
                    string serialNumber = "";
                    // getCRLDist returns the revocation flag, so false is the good outcome here;
                    // it also fills serialNumber for the message below.
                    if (!getCRLDist(cert, ref serialNumber))
                    {
                        goodCDP = true;
                        eMess = message;
                        return true;
                    }
                    else
                    {
                        eMess = "EZPIV339: CRL data indicates revoked cert.  CRL file is crlfile.crl. Cert serial number is: " + serialNumber;
                        return false;
                    }
                }
            }
            catch (WebException ex) when (ex.Status == WebExceptionStatus.NameResolutionFailure)
            {
                // Both handlers rethrow unchanged, so the caller sees the original exception from
                // either branch.
                throw;
            }
            catch (Exception)
            {
                throw;
            } // end of AIAorCDP
        }
       
        /// <summary>
        /// Returns true only when the AIA extension was read; a parse or cast failure inside the
        /// try yields false rather than an exception, which sends AIAorCDP to the CRL fallback. The
        /// certificate itself is parsed before the try, so malformed certificate bytes still throw.
        /// </summary>
        private bool GetAuthorityInformationAccessUrl(byte[] certData, ref List<string> ocspUrls, ref List<string> caIssuerUrls)
        {
            // Cert conversions
            X509CertificateParser certParser = new X509CertificateParser();
            Org.BouncyCastle.X509.X509Certificate x509Cert = certParser.ReadCertificate(certData);
            

            try
            {
                Asn1Object obj = GetExtensionValue(x509Cert, X509Extensions.AuthorityInfoAccess.Id);

                if (obj != null)
                {
                    // The extension value is a SEQUENCE of AccessDescription entries, each a
                    // SEQUENCE of an access-method OID followed by a GeneralName location.
                    Asn1Sequence s = (Asn1Sequence)obj;
                    IEnumerator elements = s.GetEnumerator();
                    while (elements.MoveNext())
                    {
                        Org.BouncyCastle.Asn1.Asn1Sequence element = (Org.BouncyCastle.Asn1.Asn1Sequence)elements.Current;
                        DerObjectIdentifier doi = (DerObjectIdentifier)element[0];

                        // OCSP recommended 1.3.6.1.5.5.7.48.1
                        if (doi.Id.Equals("1.3.6.1.5.5.7.48.1"))
                        {
                            Asn1TaggedObject taggedObject = (Asn1TaggedObject)element[1];
                            GeneralName gn = GeneralName.GetInstance(taggedObject);
                            // Both access methods are decoded the same way: the location is read
                            // as an IA5String, which is how a URI GeneralName is encoded.
                            string URL = ((DerIA5String)DerIA5String.GetInstance(gn.Name)).GetString();

                            ocspUrls.Add(URL);
                        }
                        // CA Issuer URL (1.3.6.1.5.5.7.48.2)
                        if (doi.Id.Equals("1.3.6.1.5.5.7.48.2"))
                        {
                            Asn1TaggedObject taggedObject = (Asn1TaggedObject)element[1];
                            GeneralName gn = GeneralName.GetInstance(taggedObject);
                            string URL = ((DerIA5String)DerIA5String.GetInstance(gn.Name)).GetString();

                            caIssuerUrls.Add(URL);
                        }
                    }
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
   
        /// <summary>
        /// BouncyCastle returns the extension as an OCTET STRING, so its contents are decoded again
        /// to reach the inner ASN.1 object; only the first object in those octets is read.
        /// </summary>
        private Asn1Object GetExtensionValue(Org.BouncyCastle.X509.X509Certificate cert, string oid)
        {
            if (cert == null)
                return null;
            byte[] bytes = cert.GetExtensionValue(new DerObjectIdentifier(oid)).GetOctets();
            if (bytes == null)
                return null;

            Asn1InputStream aIn = new Asn1InputStream(bytes);
            return aIn.ReadObject();
        }

        /// <summary>
        /// Returns true when the CRL lists the certificate, and false when it does not or when the
        /// certificate has no CRL distribution point extension of at least 11 bytes. Every failure,
        /// including the LDAP error below, reaches the caller wrapped as EZPIV350, except a DNS
        /// failure during the HTTP download, which becomes EZPIV233.
        /// </summary>
        private bool getCRLDist(byte[] certData, ref string CRLsn)
        {
            try
            {
                System.Security.Cryptography.X509Certificates.X509Certificate cert = new System.Security.Cryptography.X509Certificates.X509Certificate(certData);
                X509Certificate2 x509cert2 = new X509Certificate2(cert);

                // For CRL distribution
                System.Security.Cryptography.X509Certificates.X509Extension ext = x509cert2.Extensions.Cast<System.Security.Cryptography.X509Certificates.X509Extension>().FirstOrDefault(e => e.Oid.Value == "2.5.29.31");

                // Make sure there's at least one CDP
                if (ext == null || ext.RawData == null || ext.RawData.Length < 11)
                    return false;
                //Enumerate the URIs of the CRL Distribution Points
                List<string> strList = new List<string>();
                // Only distribution points given as a full name are considered, and of their names
                // only URIs are kept, in the order they appear.
                foreach (DistributionPoint dp in CrlDistPoint.GetInstance(Asn1Object.FromByteArray(ext.RawData)).GetDistributionPoints())
                {
                    if (dp.DistributionPointName == null || dp.DistributionPointName.PointType != DistributionPointName.FullName)
                        continue;
                    foreach (GeneralName gn in GeneralNames.GetInstance(dp.DistributionPointName.Name).GetNames())
                    {
                        if (gn.TagNo == GeneralName.UniformResourceIdentifier)
                            strList.Add(DerIA5String.GetInstance(gn.Name).GetString());
                    }
                }

                X509CertificateParser certParser = new X509CertificateParser();
                // A BouncyCastle copy of the same certificate is needed because X509Crl.IsRevoked
                // takes a BouncyCastle certificate.
                Org.BouncyCastle.X509.X509Certificate realcert = certParser.ReadCertificate(certData);

                // Get the serial number
                CRLsn = x509cert2.GetSerialNumberString();

                if (EnhancedTrace)
                {
                    Logger.Info("EZPIV En0037: Certificate sn is: " + CRLsn);
                }

                // Always download, because it might have expired.
                string crlPath = path + "\\crlfile.crl";
                // if http
                if (strList[0].StartsWith("http://"))
                {
                    // Only the first collected URI is tried; the prefix test is case-sensitive, so
                    // an https or upper-case HTTP URI takes the LDAP branch. DownloadFile
                    // overwrites any earlier crlfile.crl.
                    WebClient myWebClient = new WebClient();
                    myWebClient.DownloadFile(strList[0], crlPath);
                    Logger.Info("EZPIV356: Successful http download of crlfile.crl");
                }
                else // presumably LDAP
                {
                    if (!getDirectoryEntries(strList[0], crlPath))
                    {
                        Logger.Error("EZPIV349: Remote LDAP Server failure. " + strList[0]);
                        // No CRL means the revocation status is unknown, not that the certificate is good.
                        throw new Exception("EZPIV349: Remote LDAP Server failure. " + strList[0]);
                    }
                    else
                        Logger.Info("EZPIV351: Successful LDAP download of crlfile.crl");
                }

                // true means the certificate is revoked
                byte[] crlFile = System.IO.File.ReadAllBytes(crlPath);
                X509CrlParser crlparser = new X509CrlParser();
                X509Crl some_crl = crlparser.ReadCrl(crlFile);
                // The CRL counts only when its issuer's signature checks out; Verify throws if not.
                X509Chain issuerChain = new X509Chain();
                // Revocation checking is off so that building the chain does not itself look up
                // revocation data; the chain is used only to take the issuer at element 1, whose
                // public key checks the CRL signature.
                issuerChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                issuerChain.Build(x509cert2);
                some_crl.Verify(Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(issuerChain.ChainElements[1].Certificate).GetPublicKey());
                Org.BouncyCastle.Utilities.Date.DateTimeObject nxtDt = some_crl.NextUpdate;
                bool revocationFlag = some_crl.IsRevoked(realcert);

                Console.WriteLine("next update " + nxtDt);
                Console.WriteLine("is revoked? " + revocationFlag.ToString());

                Logger.Info("EZPIV178: Revocation check via crl file : certificate revocation is: " + revocationFlag.ToString());
                Logger.Info("EZPIV179: Revocation check via crl file: nextupdate is: " + nxtDt);
                return (revocationFlag);
            }
            catch (WebException ex) when (ex.Status == WebExceptionStatus.NameResolutionFailure)
            {
                throw new Exception("EZPIV233: WebException name resolution.  getCRLDist method. ", ex);
            }
            catch (Exception sre)
            {
                throw new Exception("EZPIV350: Error parsing CRL Distribution.", sre);
            }

        }

        private bool getDirectoryEntries(string caUri, string pivIssuerCertFile)
        {
            string caLdapUri = caUri;
            // changed ldap => LDAP
            string corrected_caLdapUri = caLdapUri.Replace("ldap://", "LDAP://");

            // Character ? (inclusive) truncated.
            int queryStart = corrected_caLdapUri.IndexOf("?");
            if (queryStart >= 0)
                corrected_caLdapUri = corrected_caLdapUri.Substring(0, queryStart);

            caLdapUri = System.Web.HttpUtility.UrlDecode(corrected_caLdapUri);

            Logger.Info("EZPIV340: Decoded Remote Server URL Info: " + caLdapUri);

            DirectoryEntry caDe = new DirectoryEntry(caLdapUri, null, null, AuthenticationTypes.None);
            DirectorySearcher pivSearch = new DirectorySearcher(caDe);
            SearchResultCollection pivResults = pivSearch.FindAll();

            foreach (SearchResult rs in pivResults)
            {
                try
                {
                    foreach(var privResult in rs.GetDirectoryEntry().Properties["cACertificate;binary"])
                    {
                        File.WriteAllBytes(pivIssuerCertFile, privResult as byte[]);
                        return true;
                    }

                }
                catch (Exception ex)
                {
                    Logger.Error("EZPIV345: LDAP directory error: " + ex.Message);
                    return false;
                }
            }
            return false;
        }
            
    }// end of IssuerInfo
}// end of Namespace
