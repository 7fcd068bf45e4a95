/*
 * HTTP plumbing shared by the service singletons. Each call opens its own HttpClient, sends one
 * request and reads the body as a string. On a success status the body is deserialized straight
 * into the caller's type. On any other status it is parsed as a plain Response and thrown inside a
 * ServiceException. The JSON Post and Get go to the base URL, while the byte Post goes to the
 * upload URL with a query string appended.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Lib.Entity;
using Newtonsoft.Json;

namespace Lib.Service
{
    public class BaseService
    {
        /// <summary>
        /// Both URLs are read from Constants once per service instance, when that instance is
        /// constructed.
        /// </summary>
        protected string mBaseUrl = Constants.GetUrl;
        protected string mBaseUploadUrl = Constants.GetUploadUrl;

        protected async Task<T> Get<T>(CancellationToken ct)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // No query or body is added, so Get always fetches the base URL itself.
                    var response = await httpClient.GetAsync(mBaseUrl, ct);
                    // The body is read before the status check so it can feed either the success
                    // path or the error path.
                    var content = await response.Content.ReadAsStringAsync(); 
                    if (response.IsSuccessStatusCode)
                    {
                        var json = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(content);
                        return json;
                    }
                    throw new ServiceException {Response = Newtonsoft.Json.JsonConvert.DeserializeObject<Lib.Entity.Response>(content)} ;
                    
                }
            }
            catch
            {
                throw;
            }
        }

        protected async Task<T> Post<T>(object postdata, CancellationToken ct, bool decodeFromHTML = true)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // Serialized with default settings, so null properties are included as JSON
                    // nulls and each JsonProperty name sets its key.
                    var postContent = new StringContent(JsonConvert.SerializeObject(postdata));
                    // Replaces the text/plain content type that StringContent sets by default.
                    postContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                    var response = await httpClient.PostAsync(mBaseUrl, postContent, ct);
                    var content = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        // Null values in the reply are skipped, so target properties keep what the
                        // type's constructor set instead of becoming null.
                        var settings = new JsonSerializerSettings
                        {
                            StringEscapeHandling = StringEscapeHandling.EscapeHtml, 
                            NullValueHandling = NullValueHandling.Ignore
                        };
                        var json = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(content, settings);
                        return json;
                    }
                    // On this path the error body is read only for its Response and Message keys;
                    // any payload is not read.
                    throw new ServiceException {Response = Newtonsoft.Json.JsonConvert.DeserializeObject<Lib.Entity.Response>(content)} ;
                    
                }
                
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Uploads raw bytes to the upload URL with url appended as its query string.
        /// </summary>
        protected async Task<T> Post<T>(byte[] postdata, string url, CancellationToken ct)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // The stream stays open until the request is sent and the reply body is read.
                    using (var stream = new System.IO.MemoryStream(postdata))
                    {
                        // The url text is appended as is, so it must begin with "?" to form a
                        // query.
                        var request = new HttpRequestMessage(HttpMethod.Post, mBaseUploadUrl + url);
                        // No content type is set, so the bytes go out without one.
                        request.Content = new StreamContent(stream);
                        var response = await httpClient.SendAsync(request, ct);

                        var content = await response.Content.ReadAsStringAsync();
                        if (response.IsSuccessStatusCode)
                        {
                            var json = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(content);
                            return json;
                        }
                        throw new ServiceException {Response = Newtonsoft.Json.JsonConvert.DeserializeObject<Lib.Entity.Response>(content)} ;
                    }
                }

            }
            catch
            {
                throw;
            }
        }

    }
}
