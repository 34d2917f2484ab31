/*
 * Holds the shared tokens, labels, URL templates, query text and lookup lists that the other
 * models and their callers compare against or send out. Most values are const strings, but the
 * lists are static mutable fields, so any code that adds to or removes from one changes it for the
 * whole process. Several strings carry placeholders, such as {scope}, {JITID}, {SUBID} and
 * $RESOURCEGROUPSTATEMENT$, which callers must replace before use. Some values must stay equal to
 * literals used elsewhere, for example AUTOAPPROVED.
 */
namespace SSHManWeb.Shared.Models
{
    public static class AppConstants
    {
        /// <summary>
        /// Labels for the kind of identity a policy targets. OWNER and RBACOWNERNAME both hold
        /// "Owner", so changing one does not change the other.
        /// </summary>
        public const string SERVICEPRINCIPAL = "Service Principal";
        public const string USER = "User";
        public const string GROUP = "Group";
        public const string OWNER = "Owner";

        /// <summary>
        /// AvailableEndpointModel compares an access request's Approver with the literal
        /// "AutoApproved", not with this constant, so a change here must be made there too.
        /// </summary>
        public const string AUTOAPPROVED = "AutoApproved";
        public const string MANUALAPPROVED = "ManualApproved";
        public const string APPROVED = "Approved";
        public const string DENIED = "Denied";
        public const string TRIALSUB = "freeTrial";
        public const string APPROVER = "Approver";
        public const string AADGROUPPOLICY = "HybridPolicy";
        public const string AZURERBACPOLICY = "AzurePolicy";
        public const string GITHUBFILENAME = "GitHubPublicKey";
        public const string GHALREADYEXISTSERROR = "Error: A subscription in your tenant already supports GitHub, this enables it for the whole tenant.";
        public const string CREATE = "Create";
        public const string MODIFY = "Modify";
        public const string DELETE = "Delete";
        /// <summary>
        /// AzPolicyChangeReqModel compares the second comma field of each owner entry with this
        /// value, ignoring case. For example, "abc,rbac acl" goes to the Az owner lists and
        /// "abc,User" goes to the AAD lists.
        /// </summary>
        public const string RBACACL = "RBAC ACL";
        public const string RBACOWNERNAME = "Owner";
        /// <summary>
        /// Full role definition paths, each paired with the name constant above it. They use the
        /// same "/providers/Microsoft.Authorization/roleDefinitions/{GUID}" form as ARMRole.Id, so
        /// they can be compared with it directly.
        /// </summary>
        public const string RBACOWNERID = "/providers/Microsoft.Authorization/roleDefinitions/8e3af657-a8ff-443c-a75c-2fe8c4bcb635";
        public const string RBACCONTRIBUTORNAME = "Contributor";
        public const string RBACCONTRIBUTORID = "/providers/Microsoft.Authorization/roleDefinitions/b24988ac-6180-42a0-ab88-20f7382dd24c";
        public const string SUBSCRIPTION = "Subscription";
        public const string RESOURCEGROUP = "Resource Group";
        /// <summary>
        /// RSASHA2512, SSHRSA and the SSHECDSA names are SSH algorithm names, while RSA2K to RSA4K
        /// and the EC-P names are labels; the lists below mix both kinds.
        /// </summary>
        public const string RSASHA2512 = "rsa-sha2-512";
        public const string SSHRSA = "ssh-rsa";
        public const string RSA2K = "RSA 2K";
        public const string RSA3K = "RSA 3K";
        public const string RSA4K = "RSA 4K";
        public const string SSHECDSA256 = "ecdsa-sha2-nistp256";
        public const string SSHECDSA384 = "ecdsa-sha2-nistp384";
        public const string SSHECDSA521 = "ecdsa-sha2-nistp521";
        public const string SSHECDSA256CERT = "ecdsa-sha2-nistp256-cert-v01@openssh.com";
        public const string SSHECDSA384CERT = "ecdsa-sha2-nistp384-cert-v01@openssh.com";
        public const string SSHECDSA521CERT = "ecdsa-sha2-nistp521-cert-v01@openssh.com";
        public const string ECCP256 = "EC-P256";
        public const string ECCP384 = "EC-P384";
        public const string ECCP521 = "EC-P521";
        public const string GITHUBCAPREFIX = "GH-";
        public const string VMACCESSAUDIT = "Endpoint Access";
        public const string GHACCESSAUDIT = "GitHub Access";

        public const string HSM = "-HSM";
        public const string SSHRSACERT = "ssh-rsa-cert-v01@openssh.com";
        /// <summary>
        /// In OpenSSH certificates, type 1 marks a user certificate and type 2 a host certificate;
        /// both are uint to match that field.
        /// </summary>
        public const uint USERCERTTYPE = 1;
        public const uint SERVERCERTTYPE = 2;
        /// <summary>
        /// Comma-separated with no spaces, so splitting on ',' gives exactly five extension names.
        /// </summary>
        public const string DEFAULTCERTEXTENSIONS = "permit-X11-forwarding,permit-agent-forwarding,permit-port-forwarding,permit-pty,permit-user-rc";

        public const string AZURERESOURCEGRAPHURL = "https://management.azure.com/providers/Microsoft.ResourceGraph/resources?api-version=2019-04-01";
        public const string AZUREROLEDEFINITIONSUSRURL = "https://management.azure.com{scope}/providers/Microsoft.Authorization/roleDefinitions/?api-version=2015-07-01";
        public const string AZUREGETSUBURL = "https://management.azure.com{scope}?api-version=2020-01-01";
        public const string REQUESTAZUREJITURL = "https://management.azure.com{JITID}/initiate?api-version=2020-01-01";
        public const string AZUREGETJITPOLICIESURL = "https://management.azure.com/subscriptions/{SUBID}/providers/Microsoft.Security/jitNetworkAccessPolicies?api-version=2020-01-01";
        public const string VMEXTENSIONTEMPLATEURL = "https://templates.example/ScriptTemplates/main/VMExtensionTemplate.sh";
        public const string CLOUDINITTEMPLATEURL = "https://templates.example/ScriptTemplates/main/CloudinitTemplate.yaml";
        public const string USERTEMPLATEURL = "https://templates.example/ScriptTemplates/main/USERTEMPLATE.sh";

        /// <summary>
        /// Also the first entry of AVAILABLEREGIONS.
        /// </summary>
        public const string DEFAULTAKVLOCATION = "eastus";
        /// <summary>
        /// Finds Linux VMs, keeps each VM's only or primary NIC (or none), joins the primary IP
        /// configuration's public IP id, then joins the public IP resource for its address and
        /// FQDN. The left-outer joins keep VMs that have no NIC or no public IP. Callers must
        /// replace $RESOURCEGROUPSTATEMENT$ before sending the query.
        /// </summary>
        public const string AZUREGRAPHVMS = "Resources | where type =~ 'microsoft.compute/virtualmachines' $RESOURCEGROUPSTATEMENT$ | extend nics=array_length(properties.networkProfile.networkInterfaces)," +
            "     OSType = tostring(properties.storageProfile.osDisk.osType)    | mv-expand nic=properties.networkProfile.networkInterfaces     " +
            "| where nics == 1 or nic.properties.primary =~ 'true' or isempty(nic)     " +
            "| project vmId = id, vmName = name, location, vmSize=tostring(properties.hardwareProfile.vmSize),     nicId = tostring(nic.id) , OSType    " +
            "| where OSType =~ 'Linux'    | join kind=leftouter (Resources     | where type =~ 'microsoft.network/networkinterfaces'" +
            "      | extend ipConfigsCount=array_length(properties.ipConfigurations)     | mv-expand ipconfig=properties.ipConfigurations      " +
            "| where ipConfigsCount == 1 or ipconfig.properties.primary =~ 'true'     " +
            "| project nicId = id, publicIpId = tostring(ipconfig.properties.publicIPAddress.id))on nicId    | project-away nicId1    " +
            "| summarize by vmId, vmName, location, vmSize, nicId, publicIpId, OSType    | join kind=leftouter (" +
            "    Resources        | where type =~ 'microsoft.network/publicipaddresses'        | project publicIpId = id, publicIpAddress = properties.ipAddress,     fqdn = properties.dnsSettings.fqdn)on publicIpId    " +
            "| project-away publicIpId1    | project vmId, vmName,  OSType, publicIpAddress, fqdn, location";
        /// <summary>
        /// Expands each cluster's connectivity endpoints, keeps only the SSH one and uses its
        /// location as both publicIpAddress and fqdn. It projects the same six columns in the same
        /// order as AZUREGRAPHVMS, so both results fit one row shape.
        /// </summary>
        public const string AZUREGRAPHHDINSIGHT = "resources | where  type == 'microsoft.hdinsight/clusters' $RESOURCEGROUPSTATEMENT$ | extend  conectivity=(properties.connectivityEndpoints), OSType=tostring(properties.osType)  | mvexpand conectivity  " +
            "| extend conectivitytype=(conectivity.name) | where conectivitytype=='SSH' | extend publicIpAddress=(conectivity.location) | project vmId = id, vmName = name, OSType, publicIpAddress, fqdn=publicIpAddress, location";
        /// <summary>
        /// Also a member of LINUXDISTROS.
        /// </summary>
        public const string DEFAULTDISTRO = "RedHat";
        /// <summary>
        /// The RSA sizes appear as labels and the ECDSA types as SSH algorithm names, with the RSA
        /// sizes listed from largest to smallest.
        /// </summary>
        public static List<string> KeyTypes = new List<string>
        {
            RSA4K,
            RSA3K,
            RSA2K,
            SSHECDSA256,
            SSHECDSA384,
            SSHECDSA521
        };
        /// <summary>
        /// Same RSA labels as KeyTypes, but the ECDSA entries are the certificate variants, listed
        /// from largest curve to smallest.
        /// </summary>
        public static List<string> CERTTYPES = new List<string>
        {
            RSA4K,
            RSA3K,
            RSA2K,
            SSHECDSA521CERT,
            SSHECDSA384CERT,
            SSHECDSA256CERT
        };
        /// <summary>
        /// Only base algorithm names; RSA appears once as ssh-rsa, with no key size.
        /// </summary>
        public static List<string> OPENSSHCERTTYPES = new List<string>
        {
            SSHRSA,
            SSHECDSA521,
            SSHECDSA384,
            SSHECDSA256
        };
        /// <summary>
        /// A subset of AZUREREGIONS.
        /// </summary>
        public static List<string> AVAILABLEREGIONS = new List<string>
        {
            "eastus",
            "northeurope"
        };
        public static List<string> AUDITTYPES = new List<string>
        {
            VMACCESSAUDIT,
            GHACCESSAUDIT
        };
        public static List<string> LINUXDISTROS = new List<string>
        {
            "CentOS",
            "Debian",
            "RedHat",
            "Ubuntu"
        };
        /// <summary>
        /// ALLAZUREOFFERS holds short plan codes, while BYOKAZUREOFFERS holds display names, so
        /// values from one list never match the other.
        /// </summary>
        public static List<string> ALLAZUREOFFERS = new List<string> { "premiumgh", "businesscriticalgh", "basicgh", "testingplan" };
        public static List<string> BYOKAZUREOFFERS = new List<string>
        {
            "Server Access + GitHub BYOK",
            "Server Access BYOK",
            "GitHub BYOK"
        };
        /// <summary>
        /// Payment price identifiers, each labelled by the comment beside it. The only
        /// BYOKSTRIPEOFFERS entry is also the first entry here, so the two lists must be changed
        /// together.
        /// </summary>
        public static List<string> ALLSTRIPEOFFERS = new List<string>
        {
            "price_1Hu1YqBkXnJ98OJrCfsGGLnI", //BYOK
            "price_1Hu1bkBkXnJ98OJrpawc8qVq", //"businesscritical"
            "price_1Hu1TdBkXnJ98OJrezQwPn5l", //premium
            "price_1Hu1WMBkXnJ98OJrerwytncf", //basic
            "price_1HsZmWBkXnJ98OJrvFrohUdx", //azure-hsm
            "price_1IaUSgBkXnJ98OJrywDhTRLM",//premiumgh
            "price_1IaURWBkXnJ98OJrzS0Igouu",//businesscriticalgh
            "price_1IaUPnBkXnJ98OJrIEpOWkJ4"//basicgh
        };
        public static List<string> BYOKSTRIPEOFFERS = new List<string>
        {
            "price_1Hu1YqBkXnJ98OJrCfsGGLnI" //BYOK
        };
        /// <summary>
        /// All names are lowercase with no spaces, and List.Contains compares strings with case, so
        /// input such as "EastUS" must be lowercased before a membership check.
        /// </summary>
        public static List<string> AZUREREGIONS = new List<string>
        {
            "eastus",
            "eastus2",
            "southcentralus",
            "westus2",
            "australiaeast",
            "southeastasia",
            "northeurope",
            "uksouth",
            "westeurope",
            "centralus",
            "northcentralus",
            "westus",
            "southafricanorth",
            "centralindia",
            "eastasia",
            "japaneast",
            "koreacentral",
            "canadacentral",
            "francecentral",
            "germanywestcentral",
            "norwayeast",
            "switzerlandnorth",
            "uaenorth",
            "brazilsouth",
            "centralusstage",
            "eastusstage",
            "eastus2stage",
            "northcentralusstage",
            "southcentralusstage",
            "westusstage",
            "westus2stage",
            "asia",
            "asiapacific",
            "australia",
            "brazil",
            "canada",
            "europe",
            "global",
            "india",
            "japan",
            "uk",
            "unitedstates",
            "eastasiastage",
            "southeastasiastage",
            "centraluseuap",
            "eastus2euap",
            "westcentralus",
            "southafricawest",
            "australiacentral",
            "australiacentral2",
            "australiasoutheast",
            "japanwest",
            "koreasouth",
            "southindia",
            "westindia",
            "canadaeast",
            "francesouth",
            "germanynorth",
            "norwaywest",
            "switzerlandwest",
            "ukwest",
            "uaecentral",
            "brazilsoutheast"
        };
    }
}
