/*
 * Holds a certificate-authority key record keyed by GrandparentPolicyID. It stores the public key,
 * the private key location, whether the key is HSM-backed, the certificate type and two tenant
 * ids.
 */
using System.ComponentModel.DataAnnotations;

namespace SSHManWeb.Shared.Models
{
    public class DBCAKeys
    {
        public DBCAKeys()
        {
                
        }
        /// <summary>
        /// Copies an existing key record under a new key value, so the same key material gets a
        /// second row. newKey becomes GrandparentPolicyID; it is not key material.
        /// </summary>
        public DBCAKeys(DBCAKeys oldkey, string newKey)
        {
            GrandparentPolicyID= newKey;
            PublicKey = oldkey.PublicKey;
            PrivateKeyLocation = oldkey.PrivateKeyLocation;
            HSMBacked = oldkey.HSMBacked;
            CertType= oldkey.CertType;
            TenantID = oldkey.TenantID;
            OwningTenantID= oldkey.OwningTenantID;
        }
        [Required]
        [Key]
        public string GrandparentPolicyID { get; set; }
        [Required]
        public string PublicKey { get; set; }
        [Required]
        public string PrivateKeyLocation { get; set; }
        [Required]
        public bool HSMBacked { get; set; }
        [Required]
        public string CertType { get; set; }
        [Required]
        public string TenantID { get; set; }
        [Required]
        public string OwningTenantID { get; set; }
    }
}
