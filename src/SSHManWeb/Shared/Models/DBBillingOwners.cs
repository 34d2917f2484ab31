/*
 * Records a billing owner: an Azure AD object tied to a subscription. It is built either from a
 * SaaS subscription's purchaser or from an AADObjectModel. Equality depends on the owner object
 * and the subscription, not on the row key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using SSHManWeb.Shared.Models;

namespace SSHManWeb.Shared.Models
{
    public class DBBillingOwners
    {
        public DBBillingOwners()
        {

        }
        public DBBillingOwners(SaaSSubSubscription saaSSub)
        {
            SubscriptionID = saaSSub.id;
            ObjectID = saaSSub.purchaser.objectId;
            ObjectFriendlyName = saaSSub.purchaser.emailId;
            // A purchaser is always recorded as a user, with the email address as its friendly
            // name.
            ObjectType = "User";
        }
        public DBBillingOwners(AADObjectModel aadObj, string subscriptionID)
        {
            ObjectID = aadObj.ObjectId;
            ObjectFriendlyName = aadObj.FriendlyName;
            ObjectType = aadObj.ObjectType;
            SubscriptionID = subscriptionID;
        }
        /// <summary>
        /// A new GUID is made for each instance, and it plays no part in equality.
        /// </summary>
        [JsonPropertyName("OwnerID")]
        [Key]
        [Required]
        public string OwnerID { get; set; } = System.Guid.NewGuid().ToString();
        [JsonPropertyName("SubscriptionID")]
        public string? SubscriptionID { get; set; }

        [Required]
        [JsonPropertyName("ObjectID")]
        public string ObjectID { get; set; }
        [JsonPropertyName("ObjectFriendlyName")]
        public string ObjectFriendlyName { get; set; }
        [Required]
        [JsonPropertyName("ObjectType")]
        public string ObjectType { get; set; }

        /// <summary>
        /// Objects of different runtime types are never equal. Two rows with different OwnerID
        /// values but the same ObjectID and SubscriptionID are equal. Both of these values must be
        /// non-null on this instance.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            DBBillingOwners other = (DBBillingOwners)obj;
            return this.ObjectID.Equals(other.ObjectID) && this.SubscriptionID.Equals(other.SubscriptionID);
        }
    }
}
