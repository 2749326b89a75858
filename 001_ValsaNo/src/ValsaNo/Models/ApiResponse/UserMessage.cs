namespace ValsaNo.Models.ApiResponse
{
    /// <summary>
    /// User message Title and body. Allows for localized strings
    /// </summary>
    public struct UserMessage
    {
        /// <summary>
        /// Public fields with no defaults; an unset struct has a null title and body.
        /// </summary>
        public string messageTitle;
        public string messageBody;
    }
}
