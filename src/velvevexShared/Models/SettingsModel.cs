using SSHManWeb.Shared.Models;

namespace velvevexShared.Models
{
    /// <summary>
    /// The client's settings file: the certificates it holds and how it makes keys.
    /// </summary>
    public class SettingsModel
    {
        public List<AccessRequestInfoModel> ActiveRequests { get; set; } = new List<AccessRequestInfoModel>();
        public List<GHCertResponseSettingsModel> ActiveGHCerts { get; set; } = new List<GHCertResponseSettingsModel>();
        /// <summary>
        /// One of AppConstants.KeyTypes.
        /// </summary>
        public string KeyType { get; set; }
        /// <summary>
        /// "W" Windows, "M" macOS, "L" Linux.
        /// </summary>
        public string OSType { get; set; }
    }

    /// <summary>
    /// A certificate the client saved: who it logs in as, where, until when, and its key file.
    /// </summary>
    public class AccessRequestInfoModel
    {
        public AccessRequestInfoModel() { }

        public AccessRequestInfoModel(CertAccessResponseModel certResponse, string privateKeyPath)
        {
            LinuxPrincipal = certResponse.LinuxPrincipal;
            Endpoints = certResponse.Endpoints;
            CertExpiry = certResponse.CertUTCExpiration;
            CertificateLocation = privateKeyPath;
        }

        public string LinuxPrincipal { get; set; }
        public List<string> Endpoints { get; set; } = new List<string>();
        /// <summary>
        /// UTC.
        /// </summary>
        public DateTime CertExpiry { get; set; }
        /// <summary>
        /// The private key's path; the .pub and -cert.pub files lie beside it.
        /// </summary>
        public string CertificateLocation { get; set; }
    }

    /// <summary>
    /// A GitHub certificate added to the ssh-agent.
    /// </summary>
    public class GHCertResponseSettingsModel
    {
        public DateTime ExpirationDate { get; set; }
        public string Path { get; set; }
    }

    /// <summary>
    /// A key pair: the private key as PEM and the public key in OpenSSH's one-line form.
    /// </summary>
    public class UserKeyModel
    {
        public string PrivateKey { get; set; }
        public string PublicKey { get; set; }
    }
}
