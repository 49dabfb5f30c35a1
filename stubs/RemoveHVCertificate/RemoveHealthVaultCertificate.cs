// Stand-in for Evmeria.RemoveHVCertificate (the helper that removes the HealthVault application's
// certificate from the current user's certificate store): it removes every certificate there whose
// subject names the application id.
using System.Security.Cryptography.X509Certificates;

namespace Evmeria.Evmeria.RemoveHVCertificate
{
    internal class RemoveHealthVaultCertificate
    {
        public void RemoveCertificate(string applicationId)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    if (certificate.Subject.IndexOf(applicationId, System.StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        store.Remove(certificate);
                    }
                }
            }
            finally
            {
                store.Close();
            }
        }
    }
}
