using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models {
    /// <summary>
    /// Policy record tying owners, endpoints and approval policies to one Azure scope and
    /// subscription; its JsonPropertyName attributes fix the JSON field names, and the validation
    /// attributes apply only when a caller runs data-annotation validation on it.
    /// </summary>
    public class AzurePolicyModel
    {
        /// <summary>
        /// Each instance starts with a fresh GUID string as its key, so two policies built with the
        /// parameterless constructor never share an id; the copy constructors, or deserializing
        /// JSON that carries AzPolicyId, replace that value.
        /// </summary>
        [Key]
        [Required]
        [JsonPropertyName("AzPolicyId")]
        public string AzPolicyId { get; set; } = Guid.NewGuid().ToString();


        [JsonPropertyName("Owners")]
        public List<AADObjectModel> Owners { get; set; } = new List<AADObjectModel>();
        [JsonPropertyName("Endpoints")]
        public List<DBEndpointModel> Endpoints { get; set; } = new List<DBEndpointModel>();
        [JsonPropertyName("PolicyName")]
        public string? PolicyName { get; set; }
        /// <summary>
        /// Required and EmailAddress only flag the value during validation; assigning an invalid
        /// address here raises nothing.
        /// </summary>
        [Required]
        [EmailAddress(ErrorMessage = "Please enter a valid email address")]
        [JsonPropertyName("NotificationEmail")]
        public string? NotificationEmail { get; set; }
        [Required]
        [JsonPropertyName("ScopeType")]
        public string? ScopeType {get;set;}

        /// <summary>
        /// ScopeGuid and SubscriptionID have no initializer, so they stay null until a constructor,
        /// a setter or deserialization fills them, even though they are marked Required.
        /// </summary>
        [Required]
        [JsonPropertyName("ScopeGuid")]
        public string ScopeGuid {get;set;}

        [JsonPropertyName("ApprovalPolicies")]
        public List<AzureApprovalPolicyModel> ApprovalPolicies {get;set;} = new List<AzureApprovalPolicyModel>();
        [JsonPropertyName("CAPublicKey")]        
        public string? CAPublicKey { get; set; }
        [JsonPropertyName("CertificateType")]
        public string? CertificateType { get; set; }
        [JsonPropertyName("AutoAddPrincipalstoVMs")]
        public bool AutoAddPrincipalstoVMs { get; set; }

        [JsonPropertyName("IsOwner")]
        public bool IsOwner { get; set; } = false;

        [Required]
        [JsonPropertyName("SubscriptionID")]
        public string SubscriptionID { get; set; }        
        public AzurePolicyModel()
        { }
        /// <summary>
        /// This overload starts Owners with two entries, both tagged "RBAC ACL" and labelled Owner
        /// and Contributor; the parameterless constructor leaves Owners empty.
        /// </summary>
        public AzurePolicyModel(bool addstuff)
        {
            Owners.Add(new AADObjectModel("/providers/Microsoft.Authorization/roleDefinitions/8e3af657-a8ff-443c-a75c-2fe8c4bcb635","Owner","RBAC ACL"));
            Owners.Add(new AADObjectModel("/providers/Microsoft.Authorization/roleDefinitions/b24988ac-6180-42a0-ab88-20f7382dd24c","Contributor","RBAC ACL"));
        }
        /// <summary>
        /// Endpoints and Owners are assigned by reference, so the copy and previousPolicy share
        /// those two lists and adding or removing an owner on one shows in the other.
        /// ApprovalPolicies gets a new list of copied AzureApprovalPolicyModel objects, so approval
        /// policies can be edited on the copy without touching the source.
        /// </summary>
        public AzurePolicyModel(AzurePolicyModel previousPolicy)
        {
            AzPolicyId = previousPolicy.AzPolicyId;
            PolicyName = previousPolicy.PolicyName;
            Endpoints = previousPolicy.Endpoints;
            NotificationEmail = previousPolicy.NotificationEmail;
            Owners = previousPolicy.Owners;
            ScopeType = previousPolicy.ScopeType;
            ScopeGuid = previousPolicy.ScopeGuid;
            ApprovalPolicies = previousPolicy.ApprovalPolicies.Select(v => new AzureApprovalPolicyModel(v)).ToList();
            CAPublicKey = previousPolicy.CAPublicKey;
            CertificateType = previousPolicy.CertificateType;
            AutoAddPrincipalstoVMs = previousPolicy.AutoAddPrincipalstoVMs;
            IsOwner = previousPolicy.IsOwner;
            SubscriptionID = previousPolicy.SubscriptionID;
        }
        /// <summary>
        /// Builds a policy from a summary plus a scope type supplied separately. Owners, Endpoints
        /// and ApprovalPolicies are not copied, so they stay as the empty lists from their
        /// initializers and must be loaded by other code.
        /// </summary>
        public AzurePolicyModel(PolicySummaryModel previousPolicy, string scopeType)
        {
            AzPolicyId = previousPolicy.PolicyId;
            PolicyName = previousPolicy.PolicyName;
            NotificationEmail = previousPolicy.NotificationEmail;            
            ScopeGuid = previousPolicy.ScopeGuid;
            ScopeType = scopeType;
            CAPublicKey = previousPolicy.CAPublicKey;
            CertificateType = previousPolicy.CertificateType;
            IsOwner = previousPolicy.IsOwner;
            AutoAddPrincipalstoVMs = previousPolicy.AutoAddPrincipalstoVMs;
            SubscriptionID = previousPolicy.SubscriptionID;
        }

    }
    /// <summary>
    /// Describes the change set between two versions of one AAD group approval policy: items to
    /// add, items to remove, and whether anything changed at all.
    /// </summary>
    public class DBAADGroupApprovalReqModel {
        public string NewPolicyName { get; set; } = string.Empty;
        public List<AADObjectModel> NewAutoApprovalAADRequirenments { get; set; } = new List<AADObjectModel>(); 
        public List<AADObjectModel> NewManualApprovalAADRequirenments { get; set; } = new List<AADObjectModel>();
        public List<AADObjectModel> NewApprovers { get; set; } = new List<AADObjectModel>();
        public List<LinuxPrincipalModel> NewValidPrincipals { get; set; } = new List<LinuxPrincipalModel>();
        public List<string> NewDefaultExtensions { get; set; } = new List<string>();
        public List<AADObjectModel> RemmoveAutoApprovalAADRequirenments { get; set; } = new List<AADObjectModel>();
        public List<AADObjectModel> RemmoveManualApprovalAADRequirenments { get; set; } = new List<AADObjectModel>();
        public List<AADObjectModel> RemmoveApprovers { get; set; } = new List<AADObjectModel>();
        public List<LinuxPrincipalModel> RemmoveValidPrincipals { get; set; } = new List<LinuxPrincipalModel>();
        public List<string> RemmoveDefaultExtensions { get; set; } = new List<string>();
        public bool IsDifferent { get; set; } = false;
        /// <summary>
        /// Has no initializer, so it is null after the parameterless constructor and set only by
        /// the diff constructor.
        /// </summary>
        public string PolicyId { get; set; }
        /// <summary>
        /// A value of 0 means the maximum certificate length did not change, not that it was set to
        /// zero.
        /// </summary>
        public int NewMaxCertLength { get; set; }
        public DBAADGroupApprovalReqModel() {
            
        }
        /// <summary>
        /// Both arguments must carry the same PolicyId; the comparison uses the old policy's
        /// PolicyId.Equals, so a mismatch throws ArgumentException before any field is filled.
        /// </summary>
        public DBAADGroupApprovalReqModel(AADGroupApprovalPolicyModel oldPolicy, AADGroupApprovalPolicyModel newPolicy) {
            if(!oldPolicy.PolicyId.Equals(newPolicy.PolicyId)) {
                throw new ArgumentException("Policy objects have to have same Policy Id");
            }
            PolicyId = oldPolicy.PolicyId;
            // NewPolicyName is filled only when the name changed; otherwise it keeps its
            // empty-string default.
            if (!oldPolicy.PolicyName.Equals(newPolicy.PolicyName)) {
                NewPolicyName = newPolicy.PolicyName;
                IsDifferent = true;
            }
            // Example: old 8, new 24 gives NewMaxCertLength 24 and IsDifferent true; old 8, new 8
            // gives NewMaxCertLength 0 and leaves IsDifferent as it was.
            if (!oldPolicy.MaxCertLength.Equals(newPolicy.MaxCertLength))
            {
                IsDifferent = true;
                NewMaxCertLength = newPolicy.MaxCertLength;
            }
            else
            {
                NewMaxCertLength = 0;
            }
            // Each New/Remove pair is a two-way set difference keyed on ObjectId alone, so a
            // changed display name with the same ObjectId counts as no change. Example: old {A,B},
            // new {B,C} gives New {C} and Remove {A}. Duplicates on one side are all kept, and
            // each check scans the whole other list.
            NewAutoApprovalAADRequirenments = newPolicy.AutoApprovalAADRequirenments.Where(p => oldPolicy.AutoApprovalAADRequirenments.All(p2 => p2.ObjectId != p.ObjectId)).ToList();
            RemmoveAutoApprovalAADRequirenments = oldPolicy.AutoApprovalAADRequirenments.Where(p => newPolicy.AutoApprovalAADRequirenments.All(p2 => p2.ObjectId != p.ObjectId)).ToList();

            NewManualApprovalAADRequirenments = newPolicy.ManualApprovalAADRequirenments.Where(p => oldPolicy.ManualApprovalAADRequirenments.All(p2 => p2.ObjectId != p.ObjectId)).ToList();
            RemmoveManualApprovalAADRequirenments = oldPolicy.ManualApprovalAADRequirenments.Where(p => newPolicy.ManualApprovalAADRequirenments.All(p2 => p2.ObjectId != p.ObjectId)).ToList();

            NewApprovers = newPolicy.Approvers.Where(p => oldPolicy.Approvers.All(p2 => p2.ObjectId != p.ObjectId)).ToList();
            RemmoveApprovers = oldPolicy.Approvers.Where(p => newPolicy.Approvers.All(p2 => p2.ObjectId != p.ObjectId)).ToList();

            // Principals are matched with LinuxPrincipalModel.Equals rather than by an id, so what
            // counts as the same principal depends on that type's Equals.
            NewValidPrincipals = newPolicy.ValidPrincipals.Where(p => oldPolicy.ValidPrincipals.All(p2 => !p2.Equals(p))).ToList();
            RemmoveValidPrincipals = oldPolicy.ValidPrincipals.Where(p => newPolicy.ValidPrincipals.All(p2 => !p2.Equals(p))).ToList();

            
            // Extensions are compared with string equality, which is ordinal and case-sensitive,
            // so "Permit-pty" and "permit-pty" show up as one removal plus one addition.
            NewDefaultExtensions = newPolicy.DefaultExtensions.Where(p => oldPolicy.DefaultExtensions.All(p2 => !p2.Equals(p))).ToList();
            RemmoveDefaultExtensions = oldPolicy.DefaultExtensions.Where(p => newPolicy.DefaultExtensions.All(p2 => !p2.Equals(p))).ToList();
            
            // Combined with OR so a name or MaxCertLength change detected earlier is not cleared
            // when all list diffs are empty.
            IsDifferent = IsDifferent || NewAutoApprovalAADRequirenments.Count > 0 || RemmoveAutoApprovalAADRequirenments.Count > 0 || NewManualApprovalAADRequirenments.Count > 0 || RemmoveManualApprovalAADRequirenments.Count > 0 || NewApprovers.Count > 0 || RemmoveApprovers.Count > 0 || NewValidPrincipals.Count > 0 || RemmoveValidPrincipals.Count > 0 || NewDefaultExtensions.Count>0 || RemmoveDefaultExtensions.Count > 0;
        }
        

    }

    /// <summary>
    /// One approval rule inside an Azure policy: which RBAC and AAD requirements grant automatic or
    /// manual approval, who approves, which Linux principals may be used, default extensions, and
    /// the certificate lifetime cap.
    /// </summary>
    public class AzureApprovalPolicyModel
    {
        [Required]
        [Key]
        [JsonPropertyName("PolicyId")]
        public string PolicyId { get; set; } = Guid.NewGuid().ToString();
        [JsonPropertyName("PolicyName")]
        public string? PolicyName { get; set; }
        [JsonPropertyName("AutoApprovalRBACRequirenments")]
        public List<AADObjectModel> AutoApprovalRBACRequirenments { get; set; } = new List<AADObjectModel>();
        [JsonPropertyName("AutoApprovalAADRequirenments")]
        public List<AADObjectModel> AutoApprovalAADRequirenments { get; set; } = new List<AADObjectModel>();
        [JsonPropertyName("ManualApprovalRBACRequirenments")]
        public List<AADObjectModel> ManualApprovalRBACRequirenments { get; set; } = new List<AADObjectModel>();
        [JsonPropertyName("ManualApprovalAADRequirenments")]
        public List<AADObjectModel> ManualApprovalAADRequirenments { get; set; } = new List<AADObjectModel>();
        [JsonPropertyName("Approvers")]
        public List<AADObjectModel> Approvers { get; set; } = new List<AADObjectModel>();
        [JsonPropertyName("ValidPrincipals")]
        public List<LinuxPrincipalModel> ValidPrincipals { get; set; } = new List<LinuxPrincipalModel>();
        [JsonPropertyName("DefaultExtensions")]
        public List<string> DefaultExtensions { get; set; } = new List<string>();
        /// <summary>
        /// Validation accepts 1 to 168 hours, which is at most one week; values outside that range
        /// are flagged only when the model is validated.
        /// </summary>
        [Required]
        [JsonPropertyName("MaxCertLength")]
        [Range(1,168,ErrorMessage ="Please enter a value from 1 to 168 hours")]
         public int MaxCertLength { get; set; }

        public AzureApprovalPolicyModel()
        { }
        /// <summary>
        /// Only id, name, extensions and MaxCertLength come from the database row; the requirement,
        /// approver and principal lists stay empty here.
        /// </summary>
        public AzureApprovalPolicyModel(DBApprovalPolicyModel dbPolicy)
        {
            PolicyId = dbPolicy.PolicyId;
            PolicyName = dbPolicy.PolicyName;
            if (dbPolicy.DefaultExtensions != null)
            {
                // The stored value is split on commas with no trimming, so "a,b" gives ["a","b"],
                // "a, b" gives ["a"," b"], and an empty string gives a one-item list holding "".
                DefaultExtensions = dbPolicy.DefaultExtensions.Split(',').ToList();
            }
            MaxCertLength = dbPolicy.MaxCertLength;
        }
        /// <summary>
        /// ToList gives each list its own new instance, but the AADObjectModel elements are the
        /// same objects as in the source; only ValidPrincipals elements are cloned through the
        /// LinuxPrincipalModel copy constructor.
        /// </summary>
        public AzureApprovalPolicyModel(AzureApprovalPolicyModel previousPolicy)
        {
            PolicyId = previousPolicy.PolicyId;
            PolicyName = previousPolicy.PolicyName;
            AutoApprovalRBACRequirenments = previousPolicy.AutoApprovalRBACRequirenments.ToList();
            AutoApprovalAADRequirenments = previousPolicy.AutoApprovalAADRequirenments.ToList();
            ManualApprovalRBACRequirenments = previousPolicy.ManualApprovalRBACRequirenments.ToList();
            ManualApprovalAADRequirenments = previousPolicy.ManualApprovalAADRequirenments.ToList();
            Approvers = previousPolicy.Approvers.ToList();
            ValidPrincipals = previousPolicy.ValidPrincipals.Select(v => new LinuxPrincipalModel(v)).ToList();
            DefaultExtensions = previousPolicy.DefaultExtensions.ToList();
            MaxCertLength = previousPolicy.MaxCertLength;
        }
    }
    /// <summary>
    /// Request body for a resource graph query: the query text and the subscriptions it should
    /// cover.
    /// </summary>
    public class AzureResourceGraphClientRequestModel {
        public string Query { get; set; }
        public List<string> Subscriptions { get; set; } = new List<string>();
    }
    
    /// <summary>
    /// Matches the lowercase JSON of a tabular graph response; Data.Rows holds each row as strings
    /// in the same order as Data.Columns.
    /// </summary>
    public class AzureResourceGraphResponseModel {
        [JsonPropertyName("totalRecords")]
        public int TotalRecords { get; set; }
        [JsonPropertyName("data")]
        public AzureGraphData Data { get; set; }
    }
    public class AzureGraphData {
        [JsonPropertyName("columns")]
        public List<AzureResourceGraphColumn> Columns { get; set; }        
        [JsonPropertyName("rows")]
        public List<string[]> Rows { get; set; }        
    }

    public class AzureResourceGraphColumn
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }
        [JsonPropertyName("type")]
        public string Type { get; set; }
        
    }
    /// <summary>
    /// Per-VM result with property names matching the query output fields, used by the
    /// AzureVMResource constructor that takes this type.
    /// </summary>
    public class AzureRawResource {
        public string vmId { get; set; }
        public string vmName { get; set; }
        public string OSType { get; set; }
        public string publicIpAddress { get; set; }
        public string fqdn { get; set; }
        public string location { get; set; }

    }
    /// <summary>
    /// VM entry built from a graph result row, optionally tagged with the tenant and policy it was
    /// found under.
    /// </summary>
    public class AzureVMResource {

        public AzureVMResource() {
            
        }
        
        /// <summary>
        /// The row must have exactly six values in the order id, name, OS type, public IP, FQDN,
        /// location; any other length leaves every property null rather than throwing.
        /// </summary>
        public AzureVMResource(string[] graphResponse, DBAzurePolicyModel dBAzurePolicy) {
            if (graphResponse.Length == 6)
            {
                // An ARM id such as "/subscriptions/S/resourceGroups/R/providers/..." splits on
                // '/' into ["", "subscriptions", "S", "resourceGroups", "R", ...], so index 2 is
                // the subscription and index 4 the resource group. An id with fewer than five
                // segments throws IndexOutOfRangeException.
                var armIdStringSplit = graphResponse[0].Split('/');
                TenantId = dBAzurePolicy.TenantId;
                ParentPolicyId = dBAzurePolicy.PolicyId;
                SubID = armIdStringSplit[2];
                ResourceGroup = armIdStringSplit[4];
                ResourceID = graphResponse[0];
                VMName = graphResponse[1];
                OSType = graphResponse[2];
                IPAddress = graphResponse[3];
                FQDN = graphResponse[4];
                Location = graphResponse[5];
            }
        }
        /// <summary>
        /// Unlike the array overload there is no shape check here: vmId must be non-null and hold
        /// at least five '/'-separated segments, or the split and indexing throw.
        /// </summary>
        public AzureVMResource(AzureRawResource graphResponse, DBAzurePolicyModel dBAzurePolicy)
        {
            
            var armIdStringSplit = graphResponse.vmId.Split('/');
            TenantId = dBAzurePolicy.TenantId;
            ParentPolicyId = dBAzurePolicy.PolicyId;
            SubID = armIdStringSplit[2];
            ResourceGroup = armIdStringSplit[4];
            ResourceID = graphResponse.vmId;
            VMName = graphResponse.vmName;
            OSType = graphResponse.OSType;
            IPAddress = graphResponse.publicIpAddress;
            FQDN = graphResponse.fqdn;
            Location = graphResponse.location;

        }
        /// <summary>
        /// Same six-column parsing as above, but TenantId and ParentPolicyId stay null because no
        /// policy is given.
        /// </summary>
        public AzureVMResource(string[] graphResponse)
        {
            if (graphResponse.Length == 6)
            {
            var armIdStringSplit = graphResponse[0].Split('/');   
            SubID = armIdStringSplit[2];
            ResourceGroup = armIdStringSplit[4];
            ResourceID = graphResponse[0];
            VMName = graphResponse[1];
            OSType = graphResponse[2];
            IPAddress = graphResponse[3];
            FQDN = graphResponse[4];
            Location = graphResponse[5];
            }
        }
        public string TenantId { get; set; }
        public string ParentPolicyId { get; set; }
        public string SubID { get; set; }
        public string ResourceGroup {get;set; }
        public string ResourceID {get;set; }
        public string VMName { get; set; }
        public string OSType { get; set; }
        public string IPAddress { get; set; }
        public string FQDN { get;set; }
        public string Location { get; set; }

    }

    /// <summary>
    /// Request for an SSH certificate: the user's public key, the Linux principal and endpoint
    /// wanted, the policy type, and requested length and options.
    /// </summary>
    public class CertAccessRequestModel
    {
        [JsonPropertyName("UserPublicKey")]
        public string UserPublicKey { get; set; } = String.Empty;
        [JsonPropertyName("LinuxPrincipal")]
        public string? LinuxPrincipal { get; set; }
        
        [JsonPropertyName("Endpoint")]
        public string Endpoint { get; set; }
        [JsonPropertyName("GrandpaPolicyID")]
        public string? GrandpaPolicyID { get; set; }
        [JsonPropertyName("ExistingRequestID")]
        public string? ExistingRequestID { get; set; }
        [JsonPropertyName("PolicyType")]
        public string PolicyType { get; set; }
        [JsonPropertyName("CriticalOptions")]
        public string? CriticalOptions { get; set; }
        [JsonPropertyName("CertExtensions")]
        public string? CertExtensions { get; set; }
        [JsonPropertyName("CertLength")]
        public int CertLength { get; set; }
        public CertAccessRequestModel() { }

        /// <summary>
        /// Rebuilds a request from a stored access request. ExistingRequestID carries the stored
        /// RequestId, and UserPublicKey stays empty, so a caller must set it before the request can
        /// be used.
        /// </summary>
        public CertAccessRequestModel(DBAccessRequestModel dBAccessRequestModel)
        {
            LinuxPrincipal = dBAccessRequestModel.LinuxPrincipal;
            Endpoint = dBAccessRequestModel.EndpointsRequested;
            PolicyType = dBAccessRequestModel.PolicyType;
            CertLength = dBAccessRequestModel.HoursRequested;
            ExistingRequestID = dBAccessRequestModel.RequestId;
        }
        /// <summary>
        /// A new request from an endpoint the user can choose; ExistingRequestID stays null and
        /// GrandpaPolicyID is copied from the endpoint.
        /// </summary>
        public CertAccessRequestModel(AvailableEndpointModel endpointToRequest) {   
            LinuxPrincipal = endpointToRequest.LinuxPrincipal;
            Endpoint = endpointToRequest.Endpoint;
            PolicyType = endpointToRequest.PolicyType;
            CertLength = endpointToRequest.HoursRequested;
            GrandpaPolicyID = endpointToRequest.GrandpaPolicyId;
        }
        /// <summary>
        /// Sets only the endpoint and a fixed "GH" policy type; CertLength stays 0 and
        /// LinuxPrincipal null.
        /// </summary>
        public CertAccessRequestModel(string endpoint)
        {
            Endpoint = endpoint;
            PolicyType = "GH";
        }
    }
    /// <summary>
    /// Result of a certificate request as returned to the client: whether it was denied or needs
    /// approval, the certificate, the endpoints and principal it covers, and its UTC expiry.
    /// </summary>
    public class CertAccessResponseModel
    {
        [JsonPropertyName("RequiresApproval")]
        public bool RequiresApproval { get; set; }
        [JsonPropertyName("Denied")]
        public bool Denied { get; set; }
        [JsonPropertyName("Certificate")]
        public string? Certificate { get; set; }
        [JsonPropertyName("Endpoints")]
        public List<string>? Endpoints { get; set; } = new List<string>();
        [JsonPropertyName("LinuxPrincipal")]
        public string? LinuxPrincipal { get; set; }
        [JsonPropertyName("RequestId")]
        public string? RequestId { get; set; }
        [JsonPropertyName("CertUTCExpiration")]
        public DateTime CertUTCExpiration { get; set; }
        [JsonPropertyName("AzureScope")]
        public string AzureScope { get; set; } = string.Empty;
        public CertAccessResponseModel() { }
        public CertAccessResponseModel(InternalCertAccessResponseModel internalCert) {
            // Denied is true only when AccessStatus equals "Denied" ignoring case, so "denied"
            // also counts and any other status reads as not denied; this overload also forces
            // RequiresApproval false and leaves Endpoints empty and CertUTCExpiration at its
            // default.
            Denied = internalCert.AccessStatus.Equals("Denied", StringComparison.InvariantCultureIgnoreCase);
            Certificate = internalCert.Certificate;
            RequiresApproval = false;
        }
        /// <summary>
        /// The full mapping: most values come from the internal response, but LinuxPrincipal is
        /// taken from the original request.
        /// </summary>
        public CertAccessResponseModel(InternalCertAccessResponseModel internalCert, CertAccessRequestModel certRequest) {
            RequiresApproval = internalCert.RequiresApproval;
            Denied = internalCert.AccessStatus.Equals("Denied", StringComparison.InvariantCultureIgnoreCase);
            Certificate = internalCert.Certificate;
            RequestId = internalCert.RequestId;
            Endpoints=internalCert.Endpoints;
            LinuxPrincipal = certRequest.LinuxPrincipal;
            CertUTCExpiration = internalCert.CertExpirtyUTCTime;
            AzureScope = internalCert.AzureScope;
        }
        /// <summary>
        /// For a stored request that already has a certificate: EndpointsGrantedAccess is split on
        /// commas, for example "vm1,vm2" into ["vm1","vm2"], and ExpiryTime must have a value,
        /// since .Value on an empty nullable throws InvalidOperationException.
        /// </summary>
        public CertAccessResponseModel(DBAccessRequestModel accessReq)
        {
            RequiresApproval = false;
            Denied = false;
            Certificate = accessReq.Certificate;
            RequestId = accessReq.RequestId;
            Endpoints = accessReq.EndpointsGrantedAccess.Split(',').ToList();
            LinuxPrincipal = accessReq.LinuxPrincipal;
            CertUTCExpiration = accessReq.ExpiryTime.Value;
        }
    }
    /// <summary>
    /// Pairs billing details with tenant info for a new subscription; both properties start as new
    /// objects, so they are never null unless a caller or deserialization replaces them.
    /// </summary>
    public class CreateSubRequestModel {
        [JsonPropertyName("BillingInfo")]
        public StripeBillingRequest BillingInfo { get; set; } = new StripeBillingRequest();
        [JsonPropertyName("SubInfo")]
        public AdminTenantInfoModel SubInfo { get; set; } = new AdminTenantInfoModel();
    }
    }
