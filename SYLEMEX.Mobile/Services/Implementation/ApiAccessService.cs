/*
 * Wraps the app's HTTP calls to the backend on one shared HttpClient: an unauthenticated login and
 * authenticated reads of retailers, jobs, stores and the schedule. Every URL is built from
 * App.AppSettings.GetEndpoint(App.Mode), so the environment selected when the call runs decides
 * the server. The authenticated methods first await EnsureValidToken. It uses IsValidToken to
 * check expiry and, when needed, swaps App.Token and App.RefreshToken for new ones. It also puts
 * the new bearer token on the client's default headers, so later requests carry it.
 */
using SYLEMEX.Mobile.Models.ApiRequests;
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.Schedule;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Models.Domain;
using SYLEMEX.Mobile.Services.Interface;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace SYLEMEX.Mobile.Services.Implementation
{
    public class ApiAccessService : IApiAccessService
    {
        private readonly ILoggerService _logger;
        /// <summary>
        /// A single client lives for the service's lifetime. Its
        /// DefaultRequestHeaders.Authorization is shared state: the token helpers set it, and the
        /// list reads send it without setting it themselves.
        /// </summary>
        private HttpClient client;

        public ApiAccessService()
        {
            HttpClientHandler handler = new HttpClientHandler();
            // A server certificate is accepted only when the platform's own checks report no SSL
            // policy errors; otherwise the request fails.
            handler.ServerCertificateCustomValidationCallback = delegate (HttpRequestMessage message, X509Certificate2 cert, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
            {
                return errors == System.Net.Security.SslPolicyErrors.None;
            };
            client = new HttpClient(handler);
           _logger = new LoggerService();
        }



        #region Open Api
        /// <summary>
        /// Posts the credentials as JSON without a bearer token. A success body is deserialized and
        /// given the HTTP status. A failed status yields a response holding only that status and a
        /// fixed message. An exception thrown inside the try is logged and returned as a response
        /// carrying its message.
        /// </summary>
        public async Task<AuthenticateResponse> Authenticate(AuthenticateRequest request)
        {
            string url = $"{App.AppSettings.GetEndpoint(App.Mode)}user/authenticate";
            Uri uri = new Uri(url);
            try
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(uri, content);
                AuthenticateResponse authenticateResponse;
                if (response.IsSuccessStatusCode)
                {
                    authenticateResponse = JsonConvert.DeserializeObject<AuthenticateResponse>(await response.Content.ReadAsStringAsync());
                    authenticateResponse.StatusCode = response.StatusCode;
                }
                else
                {
                    authenticateResponse = new AuthenticateResponse()
                    {
                        StatusCode = response.StatusCode,
                        ErrorMessage = "Authentication failed."
                    };
                }
                return authenticateResponse;
            }
            catch (Exception ex)
            {
                await _logger.LogException(ex);
                return new AuthenticateResponse() { ErrorMessage = ex.Message };
            }
        }
        #endregion

        #region Auth Api
        /// <summary>
        /// Each list read refreshes the token if needed, then sends a GET with whatever
        /// Authorization header the client already holds. A failed status returns an empty list, so
        /// callers cannot tell failure from no data. A failed refresh or a network error
        /// propagates, since nothing here catches it.
        /// </summary>
        public async Task<IEnumerable<Retailer>> GetRetailers()
        {
            await EnsureValidToken();
            string url = $"{App.AppSettings.GetEndpoint(App.Mode)}retailers";
            Uri uri = new Uri(url);
            HttpResponseMessage response = await client.GetAsync(uri);
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<IEnumerable<Retailer>>(await response.Content.ReadAsStringAsync());
            }

            return new List<Retailer>();
        }

        public async Task<IEnumerable<Job>> GetJobs()
        {
            await EnsureValidToken();
            string url = $"{App.AppSettings.GetEndpoint(App.Mode)}jobs";
            Uri uri = new Uri(url);
            HttpResponseMessage response = await client.GetAsync(uri);
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<IEnumerable<Job>>(await response.Content.ReadAsStringAsync());
            }

            return new List<Job>();
        }
        public async Task<IEnumerable<Store>> GetStores()
        {
            await EnsureValidToken();
            string url = $"{App.AppSettings.GetEndpoint(App.Mode)}stores";
            Uri uri = new Uri(url);
            HttpResponseMessage response = await client.GetAsync(uri);
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<IEnumerable<Store>>(await response.Content.ReadAsStringAsync());
            }

            return new List<Store>();
        }
        public async Task<GetScheduleResponse> GetSchedule(GetScheduleRequest request)
        {
            // EnsureValidToken runs before the try, so a failed refresh throws to the caller
            // instead of becoming an ErrorMessage.
            await EnsureValidToken();

            Uri uri = new Uri($"{App.AppSettings.GetEndpoint(App.Mode)}Schedule");
            try
            {
                // StringEnumConverter writes the request's enum values as names rather than
                // numbers.
                StringContent content = new StringContent(JsonConvert.SerializeObject(request, new StringEnumConverter()), Encoding.UTF8, "application/json");
                // Set again because EnsureValidToken only touches the header when it refreshes;
                // this way the current App.Token is sent either way.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.Token);
                
                HttpResponseMessage response = await client.PostAsync(uri, content);
                GetScheduleResponse scheduleResponse;
                if (response.IsSuccessStatusCode)
                {
                    scheduleResponse = JsonConvert.DeserializeObject<GetScheduleResponse>(await response.Content.ReadAsStringAsync());
                    scheduleResponse.StatusCode = response.StatusCode;
                }
                else
                {
                    scheduleResponse = new GetScheduleResponse()
                    {
                        StatusCode = response.StatusCode,
                        ErrorMessage = "Failed to load Schedule."
                    };
                }
                return scheduleResponse;
            }
            catch (Exception ex)
            {
                await _logger.LogException(ex);
                return new GetScheduleResponse() { ErrorMessage = ex.Message };
            }
        }

        #endregion
        #region Helper
        /// <summary>
        /// Does nothing while IsValidToken reports an unexpired token. Otherwise it posts the
        /// current token pair to user/refresh, with the old token as bearer. A non-success status
        /// throws AccessViolationException naming the status, and App.Token and App.RefreshToken
        /// stay unchanged.
        /// </summary>
        public async Task EnsureValidToken()
        {
            // Check token, if exists
            if (!IsValidToken())
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(new RefreshTokenRqRs()
                {
                    Token = App.Token,
                    RefreshToken = App.RefreshToken
                }, new StringEnumConverter()), Encoding.UTF8, "application/json");

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.Token);
                Uri uri = new Uri($"{App.AppSettings.GetEndpoint(App.Mode)}user/refresh");
                var response = await client.PostAsync(uri, content);
                if (!response.IsSuccessStatusCode)
                {
                    throw new System.AccessViolationException($"Unable refresh token. Status:{response.StatusCode}");
                }
                var tokenResponse = JsonConvert.DeserializeObject<RefreshTokenRqRs>(await response.Content.ReadAsStringAsync());
                // Both tokens are replaced together with the server's reply, and the shared client
                // sends the new one from now on.
                App.Token = tokenResponse.Token;
                App.RefreshToken = tokenResponse.RefreshToken;
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.Token);
            }
        }

        /// <summary>
        /// Returns false when SecureStorage has no "Token" entry, which forces a refresh. Otherwise
        /// App.Token, not the stored value, is parsed without checking its signature, and only its
        /// expiry is compared with UTC now. For example, a token valid to 10:00 and checked at
        /// 10:05 gives false. The storage read blocks on Result, and a malformed App.Token makes
        /// ReadJwtToken throw.
        /// </summary>
        public bool IsValidToken()
        {
            if (string.IsNullOrEmpty(SecureStorage.GetAsync("Token").Result))
            {
                return false;
            }

            var handler = new JwtSecurityTokenHandler();
            var jwtToken = handler.ReadJwtToken(App.Token);

            return jwtToken.ValidTo > DateTime.UtcNow;
        }
        #endregion
    }
}
