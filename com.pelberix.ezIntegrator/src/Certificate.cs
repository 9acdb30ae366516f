/*
 * Finds the client certificate for TLS client authentication and caches it in an
 * X509CertificateCollection. It either searches a certificate store by subject name or loads a
 * password-protected certificate file, and UseKeyStore chooses which. Setters for the store, name,
 * file and password set the doFindCert flag. GetCerts reloads only while that flag is set and then
 * clears it. Assigning ClientCertificateCollection stores the caller's collection and clears the
 * flag, while reading it runs findCert on every access.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace com.pelberix.ezIntegrator
{
	public class Certificate
	{
		public bool UseKeyStore {
			get {
				return useKeyStore;
			}
			set {
				useKeyStore = value;
			}
		}
		public StoreLocation CAStore {
			get {
				return caStore;
			}
			set {
				caStore = value;
				dirtyFindCert();
			}
		}

		public string ClientCertificateName {
			get {
				return clientCertificateName;
			}
			set {
				clientCertificateName = value;
				dirtyFindCert();
			}
		}

		public string ClientCertificateFile {
			get {
				return clientCertificateFile;
			}
			set {
				clientCertificateFile = value;
				dirtyFindCert();
			}
		}

		public string ClientCertifcatePassword {
			get {
				return clientCertifcatePassword;
			}
			set {
				clientCertifcatePassword = value;
				dirtyFindCert();
			}
		}

		public X509CertificateCollection ClientCertificateCollection {
			get {
				findCert();
				return clientCertificateCollection;
			}
			set {
				clientCertificateCollection = value;
				cleanFindCert();
			}
		}

		private StoreLocation caStore = StoreLocation.CurrentUser;
		private string clientCertificateName = "MyClient";
		private bool useKeyStore;
		private string clientCertificateFile = "client.pfx";
		private string clientCertifcatePassword;
		private X509CertificateCollection clientCertificateCollection;
		private bool doFindCert = true;

		public Certificate ()
		{
		}

		public X509CertificateCollection GetCerts() {
			if (doFindCert) {
				findCert();
				cleanFindCert();
			}
			return clientCertificateCollection;
		}

		protected void findCert()
		{
			// UseKeyStore defaults to false, so without other settings the certificate is loaded
			// from "client.pfx" using ClientCertifcatePassword.
			if (UseKeyStore) {
				findCertInStore();
				return;
			}
			findCertFile();
		}

		protected void findCertInStore() {
			X509Store store = new X509Store( caStore );
			store.Open( OpenFlags.ReadOnly );
			// Passing false as the last argument returns matching certificates even if they would
			// fail validation.
			clientCertificateCollection = store.Certificates.Find(
				X509FindType.FindBySubjectName,
				clientCertificateName,
				false
			);
			if( clientCertificateCollection == null ||
				clientCertificateCollection.Count < 1 )
			{
				// The placeholders are swapped in the format string, so the text reads like "Can't
				// find certificate in CurrentUser: MyClient!".
				throw new KeyNotFoundException( string.Format("Error: Can't find certificate in {1}: {0}!",
					clientCertificateName, caStore.ToString() )
				);
			}
			Console.WriteLine("Found {0} certificates.", clientCertificateCollection.Count);
		}

		protected void findCertFile() {
			// The constructor throws if the file can't be read or the password doesn't open it,
			// and the cached collection is then left unchanged.
			X509Certificate2 certFile = new X509Certificate2( clientCertificateFile, clientCertifcatePassword );
			clientCertificateCollection = new X509CertificateCollection( new X509Certificate[] {certFile} );
		}

		protected void dirtyFindCert() {
			doFindCert = true;
		}
		protected void cleanFindCert() {
			doFindCert = false;
		}
	}
}
