/*
 * Represents one directory object (user, group, service principal or role ACL) by id, display
 * name, type and an isValid flag. Each constructor adapts one source: a database row, a Graph
 * result, an ARM role or raw strings. Where the source carries no type, the constructor sets
 * ObjectType to a fixed label.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace SSHManWeb.Shared.Models
{
    public class AADObjectModel
    {
        public AADObjectModel(AADObjectModel previousModel)
        {
            ObjectId = previousModel.ObjectId;
            FriendlyName = previousModel.FriendlyName;
            ObjectType = previousModel.ObjectType;
            isValid = previousModel.isValid;
        }

        public AADObjectModel() { }

        /// <summary>
        /// Leaves FriendlyName null and isValid false, unlike the three-argument form.
        /// </summary>
        public AADObjectModel(string objectId, string objectType)
        {
            ObjectId = objectId;
            ObjectType = objectType;
        }

        public AADObjectModel(string objectId, string objectName, string objectType)
        {
            ObjectId = objectId;
            ObjectType = objectType;
            FriendlyName = objectName;
            isValid = true;
        }

        public AADObjectModel(DBBillingOwners owner)
        {
            ObjectId = owner.ObjectID;
            ObjectType = owner.ObjectType;
            FriendlyName = owner.ObjectFriendlyName;
            isValid = true;
        }

        /// <summary>
        /// Users take UserPrincipalName as the friendly name, while groups and service principals
        /// take DisplayName.
        /// </summary>
        public AADObjectModel(UserGraphModel userGraph)
        {
            ObjectId = userGraph.Id;
            FriendlyName = userGraph.UserPrincipalName;
            isValid = true;
            ObjectType = "User";
        }

        public AADObjectModel(GroupGraphModel groupGraph)
        {
            ObjectId = groupGraph.Id;
            FriendlyName = groupGraph.DisplayName;
            isValid = true;
            ObjectType = "Group";
        }

        public AADObjectModel(SPGraphModel spGraph)
        {
            ObjectId = spGraph.Id;
            FriendlyName = spGraph.DisplayName;
            isValid = true;
            ObjectType = "Service Principal";
        }

        public AADObjectModel(DBPolicyACLsModel dBPolicyACLs)
        {
            ObjectId = dBPolicyACLs.ObjectId;
            FriendlyName = dBPolicyACLs.ObjectFriendlyName;
            ObjectType = dBPolicyACLs.ObjectType;
            isValid = true;
        }

        /// <summary>
        /// Keeps the role id from "/providers/" onward, so
        /// "/subscriptions/x/providers/Microsoft.Authorization/roleDefinitions/r" becomes
        /// "/providers/Microsoft.Authorization/roleDefinitions/r". If that text is absent, IndexOf
        /// returns -1 and Substring throws ArgumentOutOfRangeException. isValid stays false here.
        /// </summary>
        public AADObjectModel(ARMRole armRole)
        {
            ObjectId = armRole.Id.Substring(armRole.Id.IndexOf("/providers/"));
            FriendlyName = armRole.Properties.RoleName;
            ObjectType = "RBAC ACL";
        }


        [JsonPropertyName("ObjectId")]
        public string? ObjectId { get; set; }

        [JsonPropertyName("FriendlyName")]
        public string? FriendlyName { get; set; }

        [JsonPropertyName("ObjectType")]
        public string? ObjectType { get; set; }

        /// <summary>
        /// False unless a constructor sets it or the copy constructor carries it over. The ARM-role
        /// and two-string constructors leave it false.
        /// </summary>
        [JsonPropertyName("isValid")]
        public bool isValid { get; set; }
    }
}
