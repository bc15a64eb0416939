using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using log4net;

namespace Utils
{
    public static class X509CertificatesUtils
    {
        private static readonly ILog _debugLog = LogManager.GetLogger(typeof(X509CertificatesUtils));

        public static readonly string PetsCertificateName = "PETS";

        public static void CreateInstallSelfSignedCertificate()
        {
            const int expirationPeriodInYears = 5;
            using (X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                try
                {
                    store.Open(OpenFlags.ReadWrite);
                    //look for existing certificate
                    var certs = store.Certificates.Find(X509FindType.FindBySubjectName, PetsCertificateName, false);
                    // The search matches subject names that contain "PETS", without requiring the
                    // whole name, so any such existing certificate stops a new one from being
                    // made.
                    if (certs.Count == 0)
                    {
                        //Create only one!
                        using (ECDsa ecdsa = ECDsa.Create()) // generate asymmetric key pair
                        {

                            var req = new CertificateRequest("CN=" + PetsCertificateName, ecdsa, HashAlgorithmName.SHA256);
                            // Validity runs from now to five years from now, in local time.
                            var cert = req.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddYears(expirationPeriodInYears));

                            try
                            {
                                // The PFX stays in memory, and its key is kept in the user's key
                                // store so that the stored certificate can still use it.
                                cert.Import(cert.Export(X509ContentType.Pfx), (string)null, X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.UserKeySet);


                                store.Add(cert);
                            }
                            finally
                            {
                                //This releases the certificate; the persisted key stays.
                                if (cert != null) cert.Dispose();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    //Just log it, wcf may still be able use config file settings
                    _debugLog.Debug("Error creating certificate for WCF service", ex);
                }
                finally
                {
                    store.Close();
                }
            }

        }
    }
}
