/*
 * Records a certificate issued to a user. It combines the requester's tenant, name and id from
 * claims with the issued certificate, the user's public key and the serial number. RequestId is a
 * fresh GUID key, and RequestDate is the UTC time the object was built.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SSHManWeb.Shared.Models;

namespace SSHManWeb.Shared.Models
{
    public class DBGitHubRequests
    {
        public DBGitHubRequests()
        {
        }
        /// <summary>
        /// Identity fields come from the user's claims, and certificate fields come from the access
        /// response.
        /// </summary>
        public DBGitHubRequests(InternalCertAccessResponseModel internalCertAccess, UserInfoFromClaimsModel userInfo)
        {
            TenantId = userInfo.TenantId;
            RequestorFriendlyName = userInfo.UserName;
            RequestorOId = userInfo.UserGuid;
            Certificate = internalCertAccess.Certificate;
            UserPublicKey = internalCertAccess.UserPublicKey;
            CertificateSerialNumber = internalCertAccess.SerialNumber;
        }

        [Required]
        [Key]
        public string RequestId { get; set; } = System.Guid.NewGuid().ToString();

        [Required]
        public string TenantId { get; set; }
        [Required]
        public string RequestorFriendlyName { get; set; }
        [Required]
        public DateTime RequestDate { get; set; } = DateTime.UtcNow;
        [Required]
        public string RequestorOId { get; set; }
        public string Certificate { get; set; }  
        public string UserPublicKey { get; set; }
        public ulong CertificateSerialNumber { get; set; }
    }
}
