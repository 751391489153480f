/*
 * Describes an error returned by a web request. ParseResponseForErrorInfo turns a status code and
 * response body into an ErrorResponse, keeping the raw body as the message when it cannot be read.
 */
using System;
using System.Net.Http;
using Segment.Serialization;

namespace PeltaNor.Models
{
    [Serializable]
    public class ErrorResponse
    {
        /// <summary>
        /// Constants for comparing against a response's HTTP status and its code field.
        /// </summary>
        public const long FreeAccountResponseCode = 404;
        public const string FreeAccountResponseCodeString = "subscription.not_found";

        /// <summary>
        /// Parse the responseJson to determine if it is valid json. If it is, parse the 
        /// properties into an ErrorResponse, otherwise simply create an ErrorResponse with
        /// the response code as the code field and the responseJson as the message.
        /// </summary>
        /// <param name="responseCode">The http response code of a web request.</param>
        /// <param name="responseJson">The http response body of a web request.</param>
        /// <returns>The created ErrorResponse</returns>
        public static ErrorResponse ParseResponseForErrorInfo(long responseCode, string responseJson)
        {
            // Any exception while parsing falls back to the raw values. Example: if parsing throws
            // for status 502 with body "Bad Gateway", the result has code "502" and message "Bad
            // Gateway".
            try
            {
                // Detect and parse properties from valid json error response.
                return JsonUtility.FromJson<ErrorResponse>(responseJson);
            }
            catch
            {
                return new ErrorResponse()
                {
                    code = responseCode.ToString(),
                    message = responseJson
                };
            }
        }

        public string __class__ { get; set; }
        public string __href__ { get; set; }
        public Links[] __links__ { get; set; }
        /// <summary>
        /// Actions here refers to the empty nested class below, not to any other Actions type.
        /// </summary>
        public Actions[] __actions__ { get; set; }

        /// <summary>
        /// error response code.
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// error response message.
        /// </summary>
        public string message { get; set; }

        [Serializable]
        public class Links
        {
        }

        [Serializable]
        public class Actions
        {
        }
    }
}
