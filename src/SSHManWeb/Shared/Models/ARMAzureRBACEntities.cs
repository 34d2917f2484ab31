namespace SSHManWeb.Shared.Models
{
    /// <summary>
    /// This is a model representing the response from the Azure Resource management REST API RBAC GET Role Assignments.
    /// <remarks>This is a model representing the response from the Azure Resource management REST API RBAC GET Role Assignments.
    /// More info on the schema is here - https://docs.microsoft.com/rest/api/authorization/roleassignments/getbyid#roleassignment
    /// </remarks>
    /// </summary>
    public class ARMRBACResponseModel
    {
        /// <summary>
        /// This the module representing the list of roleassignments
        /// </summary>
        public List<ARMACLs> Value { get; set; }
    }

    /// <summary>
    /// Inner "properties" object of a role assignment. It has no JSON name attributes, so
    /// deserializing needs case-insensitive matching against ARM's camelCase names;
    /// System.Text.Json is case-sensitive unless configured otherwise. CreatedOn and UpdatedOn are
    /// non-nullable, so a missing value reads as DateTime.MinValue. The Owner and Contributor role
    /// definitions are paired in AppConstants as RBACOWNERID and RBACCONTRIBUTORID.
    /// </summary>
    public class ARMProperties
    {
        /// <summary>
        /// This is the GUID of the role definition - Owner = 8e3af657-a8ff-443c-a75c-2fe8c4bcb635, Contributor = b24988ac-6180-42a0-ab88-20f7382dd24c
        /// </summary>
        public string RoleDefinitionId { get; set; }
        /// <summary>
        /// This is the GUID of the user or the service principal that has the role.
        /// </summary>
        public string PrincipalId { get; set; }
        /// <summary>
        /// This is the resource scope where access is granted.
        /// </summary>
        public string Scope { get; set; }
        /// <summary>
        /// This is the creation datetime of the role assignment.
        /// </summary>
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// This is the datetime of the last update to the role assignment.
        /// </summary>
        public DateTime UpdatedOn { get; set; }

    }

    /// <summary>
    /// This is a module representing an RBAC role assignment response.
    /// </summary>
    public class ARMACLs
    {
        /// <summary>
        /// This is the module representing the properties of a role assignment.
        /// </summary>
        public ARMProperties Properties { get; set; }
    }

    /// <summary>
    /// This is a model representing the response when we query the Azure REST API RBAC if we have the right to delete or create "Microsoft.Authorization/roleAssignments" operations.
    /// </summary>
    public class ARMRBACErrorResponseModel
    {
        /// <summary>
        /// Location of the error in the response.
        /// </summary>
        public ARMError Error { get; set; }
    }

    /// <summary>
    /// An ARM error response.
    /// </summary>
    public class ARMError
    {
        /// <summary>
        /// The status code of the error - usually will be AuthorizationFailed if we don't have the right permissions.
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// The message giving more detailed information about the error, usually describing which permission is missing.
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// This is a model representing the list of roles in the restAPI response.
    /// <remarks>This is a model representing the list of roles in the restAPI response.
    /// More info on the schema is here - https://docs.microsoft.com/rest/api/authorization/roledefinitions/list#roledefinitionlistresult
    /// </remarks>
    /// </summary>
    public class ARMRoleResponseModel
    {
        /// <summary>
        /// A list of module of roles.
        /// </summary>
        public List<ARMRole> Value { get; set; }
    }

    /// <summary>
    /// A model representing an individual role.
    /// </summary>
    public class ARMRole
    {
        /// <summary>
        /// The properties of the role module.
        /// </summary>
        public ARMRoleProperties Properties { get; set; }
        /// <summary>
        /// /providers/Microsoft.Authorization/roleDefinitions/{GUID}
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Microsoft.Authorization/roleDefinitions
        /// </summary>
        public string Type { get; set; }
    }

    /// <summary>
    /// Properties of a role.
    /// </summary>
    public class ARMRoleProperties
    {
        /// <summary>
        /// The friendly name of the role.
        /// </summary>
        public string RoleName { get; set; }
        /// <summary>
        /// Will be CustomRole or BuiltInRole, right now, only working with CustomRole.
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// A description of the role and what it has access to do.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Gets or sets the role definition's scopes
        /// E.g.: "/subscriptions/{subscription-id}/resourceGroups/resource-id1/providers/Microsoft.Compute/virtualMachines/vm-name".
        /// </summary>
        public List<string> AssignableScopes { get; set; }
    }
}
