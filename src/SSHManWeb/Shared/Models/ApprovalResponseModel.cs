namespace SSHManWeb.Shared.Models
{
    /// <summary>
    /// Used in the ApproverController to respond to the approver's request to approve or deny an access request.
    /// </summary>
    public class ApprovalResponseModel
    {
        /// <summary>
        /// A parameterless constructor lets JSON deserializers create the object before filling
        /// properties.
        /// </summary>
        public ApprovalResponseModel()
        {
        }
        public ApprovalResponseModel(string accessReqId, bool approved)
        {
            AccessReqId = accessReqId;
            Approved = approved;
        }

        /// <summary>
        /// String representation of the GUID representing the reference id of the access request.
        /// </summary>
        public string AccessReqId { get; set; }
        /// <summary>
        /// If the access request is approved.
        /// </summary>
        public bool Approved { get; set; }
    }

}
