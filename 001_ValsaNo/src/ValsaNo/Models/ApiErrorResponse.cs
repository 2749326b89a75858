using System.Net;

namespace ValsaNo.Models
{
    /// <summary>
    /// Error body returned by the Cellar API
    /// </summary>
    public class ApiErrorResponse
    {
        public HttpStatusCode statusCode { get; set; }
        public string errorCode { get; set; }
        public string userMessage { get; set; }
        public string errorMessage { get; set; }
    }
}
