// Stand-in for the portal server's web API that the client calls: requests, available
// endpoints, certificate issuance, the approver's answer, banner health and client updates.
using System.Text.Json;
using SSHManWeb.Shared.Models;

namespace Portal;

public static class PortalApi
{
    /// <summary>
    /// The portal API's audience, as the client's LocalAppConstants.AppScopes names it.
    /// </summary>
    public const string ApiAudience = "api://5f1c8a52-3d4e-4b7a-9c1e-2a6b8d0f4e73";

    private static IResult Json(object value) => Results.Content(JsonSerializer.Serialize(value), "application/json");

    private static UserInfoFromClaimsModel Claims(StubUser user, PortalState state) => new() { TenantId = state.Data.TenantId, UserName = user.Name, UserGuid = user.ObjectId };

    public static void Map(WebApplication app)
    {
        app.MapGet("/api/CertRequest/GetRecentRequests", (HttpRequest request, PortalState state) =>
        {
            StubUser user = state.UserFromRequest(request, ApiAudience);
            return user == null ? Results.Unauthorized() : Json(state.Requests.Where(r => r.RequestorOId == user.ObjectId).OrderByDescending(r => r.RequestDate).ToList());
        });

        app.MapGet("/api/CertRequest/GetActiveRequestsExtended", (HttpRequest request, PortalState state) =>
        {
            StubUser user = state.UserFromRequest(request, ApiAudience);
            return user == null ? Results.Unauthorized() : Json(state.Requests.Where(r => r.RequestorOId == user.ObjectId
                && ((r.Approved == true && r.ExpiryTime > DateTime.UtcNow) || (r.Approved == null && r.ExpiryTime == null))).ToList());
        });

        app.MapPost("/api/CertRequest/GetUserAvailableEndpoints", (HttpRequest request, List<string> scopes, PortalState state) =>
        {
            StubUser user = state.UserFromRequest(request, ApiAudience);
            return user == null ? Results.Unauthorized() : Json(state.GrantsFor(user, scopes).Select(g => g.Endpoint).ToList());
        });

        app.MapPost("/api/CertRequest/RequestAccess", (HttpRequest request, CertAccessRequestModel certRequest, PortalState state) =>
        {
            StubUser user = state.UserFromRequest(request, ApiAudience);
            if (user == null)
            {
                return Results.Unauthorized();
            }
            Grant grant = state.GrantsFor(user, state.ScopesOf(user)).FirstOrDefault(g => g.Endpoint.Endpoint == certRequest.Endpoint
                && g.Endpoint.LinuxPrincipal == certRequest.LinuxPrincipal && g.Endpoint.PolicyType == certRequest.PolicyType
                && (certRequest.GrandpaPolicyID == null || g.Endpoint.GrandpaPolicyId == certRequest.GrandpaPolicyID));
            var issued = new InternalCertAccessResponseModel { AccessStatus = AppConstants.DENIED };
            if (grant != null)
            {
                certRequest.CertLength = Math.Clamp(certRequest.CertLength, 1, grant.ApprovalPolicy.MaxCertLength);
                issued = new InternalCertAccessResponseModel
                {
                    AccessStatus = grant.Endpoint.AutoApproved ? AppConstants.AUTOAPPROVED : AppConstants.MANUALAPPROVED,
                    RequiresApproval = !grant.Endpoint.AutoApproved,
                    Endpoints = new() { grant.Endpoint.Endpoint },
                    Sudo = grant.Endpoint.Sudo,
                    ParentPolicyID = grant.Endpoint.PolicyId,
                    GrandParentPolicyID = grant.Endpoint.GrandpaPolicyId,
                    PolicyName = grant.Endpoint.PolicyName,
                    PolicyType = grant.Endpoint.PolicyType,
                    UserPublicKey = certRequest.UserPublicKey
                };
                if (grant.Endpoint.AutoApproved)
                {
                    issued.CertExpirtyUTCTime = DateTime.UtcNow.AddHours(certRequest.CertLength);
                    (issued.Certificate, issued.SerialNumber) = state.Sign(certRequest.UserPublicKey, certRequest.LinuxPrincipal, issued.RequestId, issued.CertExpirtyUTCTime);
                }
                lock (state.Requests)
                {
                    state.Requests.Add(new DBAccessRequestModel(issued, Claims(user, state), certRequest, false));
                }
            }
            return Json(new CertAccessResponseModel(issued, certRequest));
        });

        app.MapPost("/api/CertRequest/RequestCert", (HttpRequest request, CertAccessRequestModel certRequest, PortalState state) =>
        {
            StubUser user = state.UserFromRequest(request, ApiAudience);
            if (user == null)
            {
                return Results.Unauthorized();
            }
            DBAccessRequestModel approved = state.Requests.FirstOrDefault(r => r.RequestId == certRequest.ExistingRequestID && r.RequestorOId == user.ObjectId);
            if (approved == null || approved.Approved != true || !(approved.ExpiryTime > DateTime.UtcNow))
            {
                return Json(new CertAccessResponseModel { Denied = true, Certificate = $"Request {certRequest.ExistingRequestID} is not approved or has expired." });
            }
            var issued = new InternalCertAccessResponseModel
            {
                AccessStatus = AppConstants.APPROVED,
                CertExpirtyUTCTime = approved.ExpiryTime.Value,
                Endpoints = approved.EndpointsGrantedAccess.Split(',').ToList(),
                Sudo = approved.Sudo,
                ParentPolicyID = approved.ParentPolicyID,
                GrandParentPolicyID = approved.GrandparentPolicyID,
                PolicyName = approved.PolicyName,
                PolicyType = approved.PolicyType
            };
            (issued.Certificate, issued.SerialNumber) = state.Sign(certRequest.UserPublicKey, approved.LinuxPrincipal, issued.RequestId, issued.CertExpirtyUTCTime);
            lock (state.Requests)
            {
                state.Requests.Add(new DBAccessRequestModel(approved, issued, Claims(user, state), certRequest));
            }
            return Json(new CertAccessResponseModel(issued, certRequest));
        });

        // The portal's approver page is not in this repository: these two stand in for it.
        app.MapGet("/api/Approver/Pending", (PortalState state) => Json(state.Requests.Where(r => r.Approved == null).ToList()));

        app.MapPost("/api/Approver/Respond", (ApprovalResponseModel answer, PortalState state) =>
        {
            DBAccessRequestModel pending = state.Requests.FirstOrDefault(r => r.RequestId == answer.AccessReqId && r.Approved == null);
            if (pending == null)
            {
                return Results.NotFound();
            }
            pending.Approved = answer.Approved;
            pending.Approver = AppConstants.APPROVER;
            pending.DateApproved = DateTime.UtcNow;
            if (answer.Approved)
            {
                pending.ExpiryTime = DateTime.UtcNow.AddHours(pending.HoursRequested);
            }
            return Json(pending);
        });

        app.MapGet("/api/Health/CheckBannerHealth", (PortalState state) => Json(state.Data.BannerHealth));

        app.MapGet("/api/VELVEVEXVersion/GetUpdates", (string version, PortalState state) =>
            Results.Text(version == state.Data.LatestVersion ? "" : $"Version {state.Data.LatestVersion} of the client is available."));
    }
}
