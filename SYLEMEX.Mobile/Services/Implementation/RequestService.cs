/*
 * Sends authenticated HTTP calls to the configured API host and turns each reply into a
 * ResponseObject or FileResponseObject. SendRequest and DownloadFile first await EnsureValidToken.
 * They then build the URL from the endpoint for App.Mode plus the given path and attach App.Token
 * as a bearer header. Failing status codes become a user-facing ErrorMessage, with HandleError
 * pulling a message out of the error body; exceptions there are logged and returned as a generic
 * message. BuildQueryString turns an object's public properties into the query for GET calls, and
 * the two upload methods post multipart content, one through HttpClient and one through RestSharp
 * with ReadFully buffering each stream.
 */
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Resources;
using SYLEMEX.Mobile.Services.Interface;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Services.Implementation
{
    public class RequestService : IRequestService
    {
        private readonly ILoggerService _logger;
        /// <summary>
        /// Resolved from DependencyService on every access rather than stored, so whatever
        /// implementation is registered at call time is used.
        /// </summary>
        private IApiAccessService AppApiAccessService => DependencyService.Get<IApiAccessService>();

        public RequestService()
        {
            _logger = new LoggerService();
        }

        /// <summary>
        /// On a 2xx status, IsSuccess is true and Data holds the raw body text, with ErrorMessage
        /// left unset. Otherwise IsSuccess stays false and ErrorMessage is filled. Any exception is
        /// logged and yields SomethingWentWrong with no status code. contentObj becomes the JSON
        /// body for POST, PUT, DELETE and PATCH, and the query string for GET.
        /// </summary>
        public async Task<ResponseObject> SendRequest(string uriPart, RequestType requestType = RequestType.Get,
            object contentObj = null, string errorMessage = null)
        {
            try
            {
                // Awaited before App.Token is read below, so the header carries the token as it
                // stands after this call.
                await AppApiAccessService.EnsureValidToken();

                var endpointHost = App.AppSettings.GetEndpoint(App.Mode);
                // Plain string concatenation: the host value and uriPart must together form a
                // valid absolute URI, or the constructor throws into the outer catch.
                var uri = new Uri(endpointHost + uriPart);

                var httpClient = new HttpClient(new HttpClientHandler());
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.Token);
                StringContent content = null;
                if (contentObj != null)
                {
                    // The body is built for every verb when contentObj is set, but the GET branch
                    // never sends it.
                    content = new StringContent(JsonConvert.SerializeObject(contentObj),
                        Encoding.UTF8, "application/json");
                }

                HttpResponseMessage msg = null;
                switch (requestType)
                {
                    case RequestType.Get:
                        try
                        {
                            var queryString = string.Empty;
                            if (contentObj != null)
                            {
                                // For example new { serviceId = 7 } becomes ?serviceId=7, appended
                                // to the URI text.
                                queryString = BuildQueryString(contentObj);
                            }
                            msg = await httpClient.GetAsync($"{uri}{queryString}");
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from the send are logged in each branch rather than
                            // rethrown.
                            await _logger.LogException(ex);
                        }
                        break;

                    case RequestType.Post:
                        try
                        {
                            msg = await httpClient.PostAsync(uri, content);
                        }
                        catch (Exception ex)
                        {
                            await _logger.LogException(ex);
                        }
                        break;

                    case RequestType.Put:
                        try
                        {
                            msg = await httpClient.PutAsync(uri, content);
                        }
                        catch (Exception ex)
                        {
                            await _logger.LogException(ex);
                        }
                        break;

                    case RequestType.Delete:
                    case RequestType.Patch:
                        // The enum name upper-cased gives DELETE or PATCH; going through SendAsync
                        // with a request message lets these verbs carry the JSON body too.
                        var method = new HttpMethod(requestType.ToString().ToUpper());
                        var request = new HttpRequestMessage
                        {
                            Content = content,
                            Method = method,
                            RequestUri = uri
                        };

                        try
                        {
                            msg = await httpClient.SendAsync(request);
                        }
                        catch (Exception ex)
                        {
                            await _logger.LogException(ex);
                        }
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(requestType), requestType, null);
                }
                
                if (msg.IsSuccessStatusCode)
                {
                    return new ResponseObject
                    {
                        IsSuccess = msg.IsSuccessStatusCode,
                        Data = await msg.Content.ReadAsStringAsync(),
                        StatusCode = msg.StatusCode
                    };
                }

                // The body is read once as text, logged, and kept for the 404 case.
                var error = await msg.Content.ReadAsStringAsync();
                await _logger.LogError(error);

                // Starts with the caller's errorMessage; the 401, 404 and 500 branches overwrite
                // it, and only the remaining statuses can keep it.
                var responseObject = new ResponseObject
                {
                    ErrorMessage = errorMessage,
                    StatusCode = msg.StatusCode
                };

                if (msg.StatusCode == HttpStatusCode.Unauthorized)
                {
                    responseObject.ErrorMessage = "Session expired";
                }
                else if (msg.StatusCode == HttpStatusCode.NotFound)
                {
                    // The raw 404 body is used as is; if it is empty or whitespace, the fallback
                    // below replaces it.
                    responseObject.ErrorMessage = error;
                }
                else if(msg.StatusCode == HttpStatusCode.InternalServerError)
                {
                    responseObject.ErrorMessage = "Request failed with status code 500";
                }
                else
                {
                    // HandleError's result is used only when the caller passed no errorMessage, so
                    // a 400 with caller text keeps that text.
                    var errorReturned = await HandleError(msg.Content);
                    responseObject.ErrorMessage = string.IsNullOrWhiteSpace(responseObject.ErrorMessage) ? errorReturned : responseObject.ErrorMessage;
                }

                if (string.IsNullOrWhiteSpace(responseObject.ErrorMessage))
                {
                    // Guarantees a non-blank message on every non-success status.
                    responseObject.ErrorMessage = AlertString.SomethingWentWrong;
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                await _logger.LogException(ex);
                return new ResponseObject
                {
                    ErrorMessage = AlertString.SomethingWentWrong
                };
            }
        }

        /// <summary>
        /// Extracts one message from an error body, returning null when nothing matches or anything
        /// throws. A body that is a JSON string comes back without its surrounding quotes. An
        /// object body with an errors object, such as {"errors":{"Name":["Required"]}}, yields the
        /// first element of the first key's array, here Required; further keys and messages are
        /// ignored.
        /// </summary>
        private async Task<string> HandleError(HttpContent content)
        {
            try
            {
                var errorContent = await content.ReadAsStringAsync();
                // Parse throws on a body that is not JSON, and the catch turns that into null.
                var isString = JsonDocument.Parse(errorContent).RootElement.ValueKind == JsonValueKind.String;
                if (isString)
                {
                    return errorContent?.Trim('"');
                }

                var errorBody = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, object>>(errorContent);
                if (errorBody.ContainsKey("errors"))
                {
                    // System.Text.Json deserializes object-typed dictionary values as JsonElement,
                    // which this pattern match relies on.
                    if (errorBody["errors"] is JsonElement errors)
                    {
                        var fieldErrors =
                            System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, object>>(errors.ToString());
                        foreach (var key in fieldErrors.Keys)
                        {
                            // Returns inside the loop, so only the first key is ever read.
                            return JsonDocument.Parse(fieldErrors[key].ToString())
                                .RootElement[0]
                                .GetString();
                        }
                    }
                }
            }
            catch
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Same token, URL and header steps as SendRequest but always a GET, with contentObj used
        /// only as the query string; a success returns the body as bytes. Failures map as in
        /// SendRequest except that 404 gives FileNotFound, errorMessage is never used, and a send
        /// exception returns at once.
        /// </summary>
        public async Task<FileResponseObject> DownloadFile(string uriPart, object contentObj = null, string errorMessage = null)
        {
            try
            {
                await AppApiAccessService.EnsureValidToken();

                var endpointHost = App.AppSettings.GetEndpoint(App.Mode);
                var uri = new Uri(endpointHost + uriPart);

                var httpClient = new HttpClient(new HttpClientHandler());
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.Token);

                HttpResponseMessage msg = null;
                try
                {
                    var queryString = string.Empty;
                    if (contentObj != null)
                    {
                        queryString = BuildQueryString(contentObj);
                    }
                    msg = await httpClient.GetAsync($"{uri}{queryString}");
                }
                catch (Exception ex)
                {
                    await _logger.LogException(ex);
                    return new FileResponseObject
                    {
                        ErrorMessage = AlertString.SomethingWentWrong
                    };
                }

                if (msg.IsSuccessStatusCode)
                {
                    return new FileResponseObject
                    {
                        IsSuccess = msg.IsSuccessStatusCode,
                        Data = await msg.Content.ReadAsByteArrayAsync(),
                        StatusCode = msg.StatusCode
                    };
                }

                var responseObject = new FileResponseObject
                {
                    StatusCode = msg.StatusCode
                };

                if (msg.StatusCode == HttpStatusCode.Unauthorized)
                {
                    responseObject.ErrorMessage = "Session expired";
                }
                else if (msg.StatusCode == HttpStatusCode.NotFound)
                {
                    responseObject.ErrorMessage = AlertString.FileNotFound;
                }
                else if (msg.StatusCode == HttpStatusCode.InternalServerError)
                {
                    responseObject.ErrorMessage = "Request failed with status code 500";
                }
                else
                {
                    var errorMsg = await HandleError(msg.Content);
                    // No caller message competes here; a blank HandleError result falls to the
                    // generic text.
                    errorMsg = string.IsNullOrWhiteSpace(errorMsg) ? AlertString.SomethingWentWrong : errorMsg;
                    responseObject.ErrorMessage = errorMsg;
                }

                return responseObject;
            }
            catch (Exception ex)
            {
                await _logger.LogException(ex);
                return new FileResponseObject
                {
                    ErrorMessage = AlertString.SomethingWentWrong
                };
            }
        }

        /// <summary>
        /// Posts one stream as a multipart part named file and reports the status and body text;
        /// exceptions are not caught and reach the caller.
        /// </summary>
        public async Task<ResponseObject> UploadImageAsyncV2(string uriPart, Stream image, string fileName)
        {
            var endpointHost = App.AppSettings.GetEndpoint(App.Mode);
            var uri = new Uri(endpointHost + uriPart);

            var handler = new HttpClientHandler();

            var file = new StreamContent(image);
            file.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "file",
                FileName = fileName
            };
            // This content type is set on the file part itself, while MultipartFormDataContent
            // supplies the outer multipart header with its boundary.
            file.Headers.ContentType = new MediaTypeHeaderValue("multipart/form-data");

            using var httpClient = new HttpClient(handler);
            httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.Token);
            // Disposing formData when the method ends also disposes the file part and, with it,
            // the image stream passed in.
            using var formData = new MultipartFormDataContent
            {
                file
            };

            var response = await httpClient.PostAsync(uri, formData);
            return new ResponseObject
            {
                IsSuccess = response.IsSuccessStatusCode,
                Data = await response.Content.ReadAsStringAsync(),
                StatusCode = response.StatusCode
            };
        }

        /// <summary>
        /// Sends all images in one RestSharp POST. ErrorMessage is never set, so callers get only
        /// IsSuccess, the body text and the status, and exceptions propagate.
        /// </summary>
        public async Task<ResponseObject> UploadImage(string uriPart, IEnumerable<ImageUploadModel> images)
        {
            await AppApiAccessService.EnsureValidToken();

            var endpointHost = App.AppSettings.GetEndpoint(App.Mode);
            var uri = new Uri(endpointHost + uriPart);
            var httpClient = new RestSharp.RestClient(uri)
            {
                Timeout = -1
            };
            var request = new RestSharp.RestRequest(RestSharp.Method.POST);
            request.AddHeader("Authorization", "Bearer " + App.Token);

            // Case-sensitive check on the path: one containing Pictures uses the form field files,
            // any other uses file.
            var field = uriPart.Contains("Pictures") ? "files" : "file";

            foreach (var image in images)
            {
                // Each part's bytes are read from the image stream's current position to its end,
                // and every part is labelled application/x-gzip under the image's own name.
                request.AddFileBytes(field, ReadFully(image.Image), image.Name, "application/x-gzip");
            }
            
            var response = await httpClient.ExecuteAsync(request);
            return new ResponseObject
            {
                IsSuccess = response.IsSuccessful,
                Data = response.Content,
                StatusCode = response.StatusCode
            };
        }

        /// <summary>
        /// Copies the rest of the stream into memory in 16 KiB chunks; the input stream is neither
        /// rewound nor disposed.
        /// </summary>
        private static byte[] ReadFully(Stream input)
        {
            var buffer = new byte[16 * 1024];
            using var ms = new MemoryStream();
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                ms.Write(buffer, 0, read);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Reads public instance properties by reflection, skips null values and escapes each
        /// value's ToString text. So new { b = "x y" } gives ?b=x%20y, and an object whose
        /// properties are all null gives an empty string.
        /// </summary>
        static string BuildQueryString(object queryObject)
        {
            var properties = queryObject.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            var queryParams = new List<string>();

            foreach (var property in properties)
            {
                var value = property.GetValue(queryObject);
                if (value != null)
                {
                    queryParams.Add($"{property.Name}={Uri.EscapeDataString(value.ToString())}");
                }
            }

            return queryParams.Count > 0 ?
                "?" + string.Join("&", queryParams)
                : string.Empty;
        }
    }
}
