/*
 * Sends requests to one remote web service over HTTP and returns the response body as text.
 * callService is the entry point. callServiceInner wraps the service name and its parameters in a
 * JSON body, and PostAsync sends that body to the GetService endpoint under the base URL.
 * callService then turns any thrown exception into an invalid result instead of letting it escape.
 * GetAsync is a plain GET against the same base URL.
 */
using System;
using System.Net;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Collections.Generic;

using dordanix.Tools;

namespace dordanix.Services
{
    /// <summary>
    /// Result of callService: content holds the response body on success, or the exception message
    /// when valid_response is false.
    /// </summary>
    public class WebResponseContent
    {
        public bool valid_response { get; set; }
        public string content { get; set; }

        public WebResponseContent()
        {
            this.valid_response = true;
        }
    }

    public static class AjaxService
    {
        public static String GENERAL_ERROR = "Non è stato possibile completare l'operazione. Potrebbe essere un problema di rete, o il server potrebbe essere sovraccarico. Si prega di ritentare più tardi.";

        /// <summary>
        /// Read once, when the class is first used. Each path given to GetAsync or PostAsync is
        /// appended to it unchanged, so it needs its trailing slash.
        /// </summary>
        static string BASE_URL = Environment.GetEnvironmentVariable("DORDANIX_BASE_URL") ?? "https://portal.example/ETWebServices.svc/";
        static string MAIN_SERVICE = "GetService";

        public static async Task<WebResponseContent> callService(string service, List<string[]> parameters)
        {
            var response = new WebResponseContent();

            try
            {
                // Network failures, error HTTP statuses (HttpWebRequest throws WebException for
                // these) and JSON building errors all land in the catch below, so callers check
                // valid_response rather than catching.
                response.content = await callServiceInner(service, parameters);
            }
            catch (Exception e)
            {
                response.content = e.Message;
                response.valid_response = false;
            }

            // Logged for both outcomes, so a failure logs the exception message.
            DebugService.log("RESPONSE:\n\n" + response.content);

            return response;

        }

        public static async Task<String> callServiceInner(string service, List<string[]> parameters)
        {


            var parameters_str = JsonHandler.jsonBuildParameters(parameters);

            // The outer envelope holds the service name plus its parameters, already built into a
            // string by JsonHandler.
            List<string[]> BUFFERED_PARAMETER = new List<string[]>();
            BUFFERED_PARAMETER.Add(new string[] { "Name", service });
            BUFFERED_PARAMETER.Add(new string[] { "Parameters", parameters_str });


            var body = JsonHandler.jsonBuild(BUFFERED_PARAMETER);

            DebugService.log("AJAX CALL:\n\n" + body);
            
            // Every service goes through the single GetService endpoint. The Name field in the
            // body chooses the service, not the URL.
            return await AjaxService.PostAsync(MAIN_SERVICE, body, "raw", "POST");
        }

        /// <summary>
        /// HTTP Get Async
        /// </summary>
        /// <returns>string</returns>
        public static async Task<string> GetAsync(string uri)
        {
            uri = BASE_URL + uri;

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(uri);
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            using (HttpWebResponse response = (HttpWebResponse)(await request.GetResponseAsync()))
            using (Stream stream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync();
            }
        }

        /// <summary>
        /// HTTP Post Async, used for consuming AJAX calls
        /// </summary>
        /// <returns>string</returns>
        public static async Task<string> PostAsync(string uri, string data, string contentType = "raw", string method = "POST")
        {
            uri = BASE_URL + uri;

            byte[] dataBytes = System.Text.UTF8Encoding.UTF8.GetBytes(data);

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(uri);
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            // The length is the UTF-8 byte count, not the character count: an accented letter such
            // as è takes two bytes. It must be set before GetRequestStream opens the body.
            request.ContentLength = dataBytes.Length;
            request.ContentType = contentType;
            request.Method = method;

            // The body is written and its stream closed before the response is requested, and
            // requesting the response is what completes the call.
            using (Stream requestBody = request.GetRequestStream())
            {
                await requestBody.WriteAsync(dataBytes, 0, dataBytes.Length);
            }

            using (HttpWebResponse response = (HttpWebResponse)(await request.GetResponseAsync()))
            using (Stream stream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync();
            }
        }

    }
}
