/*
 * Defines two exception types for API failures: one wraps a server error response, the other
 * carries a message meant for the user.
 */
using System;
using ValsaNo.Models;

namespace ValsaNo
{
    class ApiResponseException : ApplicationException
    {
        /// <summary>
        /// The message falls back to userMessage when errorMessage is null; UserAuthority reads
        /// ErrorResponse.statusCode to tell 401 apart from other failures.
        /// </summary>
        public ApiResponseException(ApiErrorResponse errorResponse) : base(errorResponse.errorMessage ?? errorResponse.userMessage)
        {
            this.ErrorResponse = errorResponse;
        }

        public ApiResponseException(ApiErrorResponse errorResponse, Exception innerException) : base(errorResponse.errorMessage ?? errorResponse.userMessage, innerException)
        {
            this.ErrorResponse = errorResponse;
        }

        public ApiErrorResponse ErrorResponse { get; set; }        
    }


    class ApiServiceException : ApplicationException
    {
        /// <summary>
        /// With a single message, the same text serves as both Message and UserMessage.
        /// </summary>
        public ApiServiceException(string message) : base(message)
        {
            this.UserMessage = message;
        }

        public ApiServiceException(string message, Exception innerException) : base(message, innerException)
        {
            this.UserMessage = message;
        }

        public ApiServiceException(string userMessage, string message, Exception innerException) : base(message, innerException)
        {
            this.UserMessage = userMessage;
        }

        public string UserMessage { get; private set; }
    }
}
