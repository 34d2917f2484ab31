namespace SSHManWeb.Shared.Models
{
    /// <summary>
    /// Card billing details sent with a new subscription.
    /// </summary>
    public class StripeBillingRequest
    {
    }

    /// <summary>
    /// A SaaS subscription as the marketplace reports it, with the purchaser who becomes its
    /// first billing owner.
    /// </summary>
    public class SaaSSubSubscription
    {
        public string id { get; set; }
        public SaaSSubPurchaser purchaser { get; set; }
    }

    public class SaaSSubPurchaser
    {
        public string objectId { get; set; }
        public string emailId { get; set; }
    }
}
