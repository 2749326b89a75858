using System;
using ValsaNo.Models.ApiResponse;

namespace ValsaNo.Models
{
    /// <summary>
    /// In-store check-in code; expirationTime is DateTime.MinValue when the server gives none
    /// </summary>
    public class CheckIn
    {
        public string shortCode { get; set; }
        public DateTime expirationTime { get; set; }
        public bool validExpiration { get; set; } = true;
        public UserMessage? userMessage { get; set; }
    }
}
