namespace SSHManWeb.Shared.Models
{

    /// <summary>
    /// Model representing the body of the response when querying the ARM API for the list of subscriptions the user has access to. <para/>
    /// Original docs for request are here - https://docs.microsoft.com/rest/api/resources/subscriptions/list.
    /// </summary>
    public class ARMSubscriptionResultModel
    {
        /// <summary>
        /// Model representing the list of subscriptions that the identity has access to.
        /// </summary>
        public List<SubscriptionValue> Value { get; set; }
        /// <summary>
        /// This is used to indicate that we need more data to be returned in this result. The response itself is limited to the top 50 subscriptions. <para/>
        /// If there are more than 50 subscriptions whose details we need - set nextLink.
        /// </summary>
        public string NextLink { get; set; }
    }

    /// <summary>
    /// Model object representing the subscription details on which the request is made. <para/>
    /// Docs for this is here: https://learn.microsoft.com/rest/api/resources/subscriptions/list/?tabs=HTTP#subscription
    /// </summary>
    public class SubscriptionValue
    {
        /// <summary>
        /// /subscriptions/{subscriptionId}
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Subscription Id
        /// </summary>
        public string SubscriptionId { get; set; }
        /// <summary>
        /// Tenant Id
        /// </summary>
        public string TenantId { get; set; }
        /// <summary>
        /// The display name of the subscription.
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// The subscription state. Possible values are Enabled, Warned, PastDue, Disabled, and Deleted.
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// The authorization source of the request. The value is a comma-separated string that identifies if the authorization is a result of the presence of role-based access control (RBAC), Classic subscription administrator roles (Service administrator or Co-administrator), or both.<br/>
        /// Sample values are:<br/>
        /// - RoleBased<br/>
        /// - LegacyRBAC<br/>
        /// - Bypassed<br/>
        /// - Direct
        /// </summary>
        public string AuthorizationSource { get; set; }
        /// <summary>
        /// The tenants in which this subscription is managed under.
        /// Docs for this module can be found here: https://learn.microsoft.com/rest/api/resources/subscriptions/list/?tabs=HTTP#managedbytenant
        /// </summary>
        public List<ManagedByTenant> ManagedByTenants { get; set; }
    }

    /// <summary>
    /// Tenant details on which the subscription is managed on.
    /// Docs for this module can be found here: https://learn.microsoft.com/rest/api/resources/subscriptions/list/?tabs=HTTP#managedbytenant
    /// </summary>
    public class ManagedByTenant
    {
        /// <summary>
        /// Managing tenant Id.
        /// </summary>
        public string TenantId { get; set; }
    }

}
