namespace ValsaNo.Models
{
    /// <summary>
    /// Outcome of a profile save or registration, as shown to the member
    /// </summary>
    public class ProfileSaveResponse
    {
        public bool success { get; set; }
        public string message { get; set; }
        public string errorField { get; set; }
    }
}
