namespace SSHManWeb.Shared.Models
{
    /// <summary>
    /// The server's own answer to a certificate request before it is sent to the client:
    /// AccessStatus is "AutoApproved", "ManualApproved" or "Denied".
    /// </summary>
    public class InternalCertAccessResponseModel
    {
        public string RequestId { get; set; } = System.Guid.NewGuid().ToString();
        public string AccessStatus { get; set; }
        public bool RequiresApproval { get; set; }
        public string? Certificate { get; set; }
        public ulong SerialNumber { get; set; }
        public string UserPublicKey { get; set; }
        public DateTime CertExpirtyUTCTime { get; set; }
        public List<string> Endpoints { get; set; } = new List<string>();
        public bool Sudo { get; set; }
        public string ParentPolicyID { get; set; }
        public string GrandParentPolicyID { get; set; }
        public string PolicyName { get; set; }
        public string PolicyType { get; set; }
        public string AzureScope { get; set; } = string.Empty;
    }

    /// <summary>
    /// Who made a request, read from the claims of the caller's token.
    /// </summary>
    public class UserInfoFromClaimsModel
    {
        public string TenantId { get; set; }
        public string UserName { get; set; }
        public string UserGuid { get; set; }
    }
}
