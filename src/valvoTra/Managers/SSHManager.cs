/*
 * Opens SSH sessions. A stored, unexpired certificate is reused when one matches the principal and
 * endpoint. Otherwise the code makes a new key pair, asks the backend to sign it, saves the keys
 * and starts ssh with them. The two public entry points differ in the request model built and the
 * backend route called. Settings are read once into _settings, and saving new keys also prunes
 * expired certificates and rewrites the settings file. Results reach the user through
 * SnackBarServices, while the returned APIResultModel is failed only on exceptions or, on the
 * existing-request path, on a failed backend call.
 */
using BlazorApplicationInsights;
using velvevexShared.Models;
using velvevexShared.Services;
using valvoTra.Services;
using MudBlazor;
using SSHManWeb.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace valvoTra.Managers;

public class SSHManager
{
    private readonly HTTPClientService _httpClient;
    private readonly AADAuthenticationManager _authManager;
    /// <summary>
    /// Loaded once in the constructor. Changes to ActiveRequests and ActiveGHCerts are made in
    /// memory and persisted by UpdateSettings.
    /// </summary>
    private SettingsModel _settings;
    private readonly IApplicationInsights _appInsights;

    public SSHManager(HTTPClientService httpClientService, IApplicationInsights appInsights,
        AADAuthenticationManager authManager)
    {
        _httpClient = httpClientService;
        _appInsights = appInsights;
        _authManager = authManager;
        _settings = FileService.GetSettings();
    }

    /// <summary>
    /// Handles an existing access request by posting to the RequestCert route with its RequestId.
    /// The backend is called inline rather than through SendRequestAccessAsync, so a failed
    /// response is both shown and returned to the caller.
    /// </summary>
    public async Task<APIResultModel> ConnectToActiveRequestAsync(DBAccessRequestModel accessToRequest, ISnackbar snackbar, int port = 22, string sshCommand = "")
    {
        SnackBarServices outputService = new (snackbar);
        APIResultModel toReturn = new APIResultModel(true);
        try
        {            
            // A stored certificate is reused only when LinuxPrincipal matches exactly
            // (case-sensitive Equals), its Endpoints contain the requested endpoint and CertExpiry
            // is still in the future. FirstOrDefault picks the first such entry.
            AccessRequestInfoModel currentAccess = _settings.ActiveRequests.FirstOrDefault(i =>
            i.LinuxPrincipal.Equals(accessToRequest.LinuxPrincipal)
            && i.Endpoints.Contains(accessToRequest.EndpointsRequested)
            && i.CertExpiry > DateTime.UtcNow);

            // Values are trimmed only for the ssh target: " admin " and "host1 " become
            // "admin@host1". The matching above and the request body use the untrimmed values.
            string endpointFull = $"{accessToRequest.LinuxPrincipal.Trim()}@{accessToRequest.EndpointsRequested.Trim()}";
            if (currentAccess != null)
            {
                //Start SSH Session
                StartSSHSession(endpointFull, port, currentAccess.CertificateLocation, outputService, sshCommand);
                return toReturn;
            }

            // Each new request gets a fresh key pair of the configured KeyType, and only its
            // public half is sent to the backend.
            UserKeyModel userKey = CryptoCreator.CreateUserKey(_settings.KeyType);
            CertAccessRequestModel requestCert = CreateCertAccessReq(accessToRequest, userKey);

            APIResultModel response = await _httpClient.PostToBackend("https://portal.example/api/CertRequest/RequestCert", JsonSerializer.Serialize(requestCert), await _authManager.GetAppTokenAsync());

            if (response.Success)
            {
                CertAccessResponseModel certResponse = JsonSerializer.Deserialize<CertAccessResponseModel>(response.Message);
                // A denial, a pending approval or an empty certificate each returns a successful
                // result after at most one snackbar message, so the caller adds no second error.
                if (certResponse.Denied)
                {
                    if (!string.IsNullOrWhiteSpace(certResponse.Certificate))//If a denied render cert, is an error msg
                    {
                        outputService.WriteError(certResponse.Certificate);
                        return toReturn;
                    }
                    outputService.WriteError($"Access to endpoint: {endpointFull} was denied");
                    return toReturn;
                }

                if (certResponse.RequiresApproval)
                {
                    outputService.WriteSuccess($"The Request for endpoint {endpointFull} was submitted for approval.");
                    return toReturn;
                }

                // Without a certificate there is nothing to save or connect with, and nothing is
                // shown.
                if (string.IsNullOrWhiteSpace(certResponse.Certificate))
                {
                    return toReturn;
                }
                //We do not have an active request, and our request has been approved.
                string keyPath = SaveUserKeys(userKey, certResponse, outputService);
                //fix permissionss
                if (_settings.OSType.Equals("M") || _settings.OSType.Equals("L"))
                {
                    // On the "M" and "L" OS types, the private key is limited to owner read and
                    // write, because ssh refuses private key files with looser permissions.
                    TerminalService.CallCommand($"chmod 600 {keyPath}", _settings.OSType, true, outputService, allowCommands: false);
                }

                StartSSHSession(endpointFull, port, keyPath, outputService, sshCommand);
                return toReturn;
            }

            // This is reached only when the backend call failed: the message is shown and the
            // failed result is returned as well.
            outputService.WriteError(response.Message);
            toReturn = response;
        }
        catch (Exception ex)
        {
            // The exception and its stack are logged to Application Insights, and the user-facing
            // result names only the target, not the exception text.
            Error toLog = new Error() { Name = "Error SSHing Existing User", Message = ex.Message, Stack = ex.StackTrace };
            toReturn = new APIResultModel(false, $"Error connecting to: {accessToRequest.LinuxPrincipal}@{accessToRequest.EndpointsRequested}");
            await _appInsights.TrackException(toLog);
        }

        return toReturn;
    }

    /// <summary>
    /// Handles an endpoint picked from the available list through SendRequestAccessAsync and the
    /// RequestAccess route. A null response means the error was already shown, and the method still
    /// returns success.
    /// </summary>
    public async Task<APIResultModel> ConnectToSSHEndpointAsync(AvailableEndpointModel endpoint, ISnackbar snackbar, int port = 22, string sshCommand = "")
    {
        SnackBarServices outputService = new(snackbar);
        APIResultModel toReturn = new APIResultModel(true);
        try
        {

            AccessRequestInfoModel currentAccess = _settings.ActiveRequests.FirstOrDefault(i =>
            i.LinuxPrincipal.Equals(endpoint.LinuxPrincipal)
            && i.Endpoints.Contains(endpoint.Endpoint)
            && i.CertExpiry > DateTime.UtcNow);

            string endpointFull = $"{endpoint.LinuxPrincipal.Trim()}@{endpoint.Endpoint.Trim()}";
            if (currentAccess != null)
            {
                //Start SSH Session
                StartSSHSession(endpointFull, port, currentAccess.CertificateLocation, outputService, sshCommand);
                return toReturn;
            }

            UserKeyModel userKey = CryptoCreator.CreateUserKey(_settings.KeyType);

            CertAccessRequestModel requestCert = CreateCertAccessReq(endpoint, userKey);

            CertAccessResponseModel certResponse = await SendRequestAccessAsync(requestCert, "https://portal.example/api/CertRequest/RequestAccess", outputService);
            if (certResponse != null)
            {
                if (certResponse.Denied)
                {
                    if (!string.IsNullOrWhiteSpace(certResponse.Certificate))//If a denied render cert, is an error msg
                    {
                        outputService.WriteError(certResponse.Certificate);
                        return toReturn;
                    }
                    outputService.WriteError($"Access to endpoint: {endpointFull} was denied");
                    return toReturn;
                }

                if (certResponse.RequiresApproval)
                {
                    outputService.WriteSuccess($"The Request for endpoint {endpointFull} was submitted for approval.");
                    return toReturn;
                }

                if (string.IsNullOrWhiteSpace(certResponse.Certificate))
                {
                    return toReturn;
                }
                //Now SSH
                string keyPath = SaveUserKeys(userKey, certResponse, outputService);
                //fix permissionss
                if (_settings.OSType.Equals("M") || _settings.OSType.Equals("L"))
                {
                    TerminalService.CallCommand($"chmod 600 {keyPath}", _settings.OSType, true, outputService, allowCommands: false);
                }
                // No explicit return follows, so this path falls through to return the initial
                // successful result.
                StartSSHSession(endpointFull, port, keyPath, outputService, sshCommand);
            }
        }
        catch (Exception ex)
        {
            Error toLog = new Error() { Name = "Error SSHing User", Message = ex.Message, Stack = ex.StackTrace };
            toReturn = new APIResultModel(false, $"Error connecting to: {endpoint.LinuxPrincipal}@{endpoint.Endpoint}");

            await _appInsights.TrackException(toLog);
        }

        return toReturn;
    }

    private void DealWithServerResponseAndSSH(CertAccessResponseModel certResponse)
    {
    }

    /// <summary>
    /// The private key file is named from the backend's RequestId. WriteToFile returns the path it
    /// actually wrote, and the public key and certificate go beside it as &lt;path&gt;.pub and
    /// &lt;path&gt;-cert.pub, the names ssh looks for next to an identity file.
    /// </summary>
    private string SaveUserKeys(UserKeyModel userKey, CertAccessResponseModel certResponse, SnackBarServices outputService)
    {
        string privateKeyPath = certResponse.RequestId;
        privateKeyPath = FileService.WriteToFile(privateKeyPath, userKey.PrivateKey, outputService);

        FileService.WriteToFile($"{privateKeyPath}.pub", userKey.PublicKey, outputService);
        FileService.WriteToFile($"{privateKeyPath}-cert.pub", certResponse.Certificate, outputService);


        // Recording the key lets later connections to the same principal and endpoint reuse it
        // until CertExpiry passes.
        _settings.ActiveRequests.Add(new AccessRequestInfoModel(certResponse, privateKeyPath));
        UpdateSettings(outputService);

        return privateKeyPath;
    }

    /// <summary>
    /// Removes expired SSH certificates and expired ActiveGHCerts entries together with their
    /// files, then writes the whole settings object to the settings file.
    /// </summary>
    private void UpdateSettings(SnackBarServices outputService)
    {
        //Check for expired keys, delete them & remove them from settings
        List<AccessRequestInfoModel> toRemove = _settings.ActiveRequests.Where(i => i.CertExpiry < DateTime.UtcNow).ToList();
        // Ensures ssh-agent is started at most once per call, and only when an expired GH
        // certificate has to be removed from it.
        bool gotSSHAgent = false;

        // The expired entries were copied with ToList first, because removing from ActiveRequests
        // while enumerating a live Where query over it would throw.
        foreach (AccessRequestInfoModel keyToDelete in toRemove)
        {
            DeleteExpiredKey(keyToDelete.CertificateLocation);
            _settings.ActiveRequests.Remove(keyToDelete);
        }

        //Check for expired github certs
        List<GHCertResponseSettingsModel> ghKeysExpired = _settings.ActiveGHCerts.Where(i => i.ExpirationDate < DateTime.UtcNow).ToList();
        foreach (GHCertResponseSettingsModel keyToDelete in ghKeysExpired)
        {
            //First, start-up the agent
            if (!gotSSHAgent)
            {
                string agentStartUp = TerminalService.CallCommand("ssh-agent -s", _settings.OSType, true, outputService, allowCommands: false);
                //IF this is windows & if there is an error on starting, don't crash
                if (_settings.OSType.Equals("W"))
                {
                    // On "W", either error text means the agent service could not start. The user
                    // is told how to enable it, and removal continues without crashing.
                    if (agentStartUp.Contains("unable to start ssh-agent service", StringComparison.InvariantCultureIgnoreCase)
                        || agentStartUp.Contains("error :1058", StringComparison.InvariantCultureIgnoreCase))
                    {
                        outputService.WriteError("Error starting the ssh-agent. Please run: \"Get-Service -Name ssh-agent | Set-Service -StartupType Manual\" from an elevated PowerShell window");
                    }

                }
                gotSSHAgent = true;
            }

            // Removes the expired key from the agent before its files are deleted.
            TerminalService.CallCommand("ssh-add -d {KEYNAME}".Replace("{KEYNAME}", keyToDelete.Path), _settings.OSType, true, outputService, allowCommands: true);
            DeleteExpiredKey(keyToDelete.Path);

            _settings.ActiveGHCerts.Remove(keyToDelete);

        }

        // The file is written on every call, even when nothing expired, so the entry just added by
        // SaveUserKeys is persisted.
        FileService.WriteToFile("velvevexSetting.json", JsonSerializer.Serialize(_settings), outputService, fileType: "velvevex");
    }

    /// <summary>
    /// Deletes the key and its two companion files, using the same names that SaveUserKeys writes.
    /// </summary>
    private void DeleteExpiredKey(string path)
    {
        FileService.DeleteFile(path);
        FileService.DeleteFile($"{path}.pub");
        FileService.DeleteFile($"{path}-cert.pub");
    }

    /// <summary>
    /// Builds the request for the available-list path, sending GrandpaPolicyId and HoursRequested
    /// without an existing request id.
    /// </summary>
    private CertAccessRequestModel CreateCertAccessReq(AvailableEndpointModel sshInput, UserKeyModel userKey)
    {
        return new CertAccessRequestModel()
        {
            LinuxPrincipal = sshInput.LinuxPrincipal,
            Endpoint = sshInput.Endpoint,
            PolicyType = sshInput.PolicyType,
            CertLength = sshInput.HoursRequested,
            GrandpaPolicyID = sshInput.GrandpaPolicyId,
            UserPublicKey = userKey.PublicKey
        };
    }

    /// <summary>
    /// Builds the request for the existing-request path, sending EndpointsRequested as Endpoint and
    /// RequestId as ExistingRequestID.
    /// </summary>
    private CertAccessRequestModel CreateCertAccessReq(DBAccessRequestModel sshInput, UserKeyModel userKey)
    {
        return new CertAccessRequestModel()
        {
            LinuxPrincipal = sshInput.LinuxPrincipal,
            Endpoint = sshInput.EndpointsRequested,
            PolicyType = sshInput.PolicyType,
            CertLength = sshInput.HoursRequested,
            ExistingRequestID = sshInput.RequestId,
            UserPublicKey = userKey.PublicKey
        };
    }

    /// <summary>
    /// Returns the deserialized response on success. A failed call shows the backend message, an
    /// exception is logged and shown as a generic error, and both cases return null.
    /// </summary>
    private async Task<CertAccessResponseModel> SendRequestAccessAsync(CertAccessRequestModel certAccessRequest, string endpoint, SnackBarServices outputService)
    {
        //Make the Call
        try
        {
            APIResultModel response = await _httpClient.PostToBackend(endpoint, JsonSerializer.Serialize(certAccessRequest), await _authManager.GetAppTokenAsync());

            if (response.Success)
            {
                return JsonSerializer.Deserialize<CertAccessResponseModel>(response.Message);
            }

            outputService.WriteError(response.Message);
        }
        catch(Exception ex)
        {
            Error toLog = new Error() { Name = "Error getting Certificate", Message = ex.Message, Stack = ex.StackTrace };
            await _appInsights.TrackException(toLog);
            outputService.WriteError("Error contacting Server please try again");
        }
        return null;
    }

    /// <summary>
    /// Builds the ssh command line: a remote command is wrapped in single quotes with a leading
    /// space, and a -p argument is added only for ports other than 22. For example, port 2222 and
    /// command "ls" give "ssh -i key user@host -p 2222  'ls'".
    /// </summary>
    private void StartSSHSession(string fullEndpoint, int port, string keyLocation, SnackBarServices outputService, string command = "")
    {
        string portArg = string.Empty;
        if (!string.IsNullOrWhiteSpace(command))
        {
            command = $" '{command}'";
        }
        if (port != 22)
        {
            portArg = $" -p {port} ";
        }
        outputService.WriteInformation($"Connecting you to: {fullEndpoint}");
        TerminalService.CallCommand($"ssh -i {keyLocation} {fullEndpoint}{portArg}{command}", _settings.OSType, false, outputService, allowCommands: false);

    }
}
