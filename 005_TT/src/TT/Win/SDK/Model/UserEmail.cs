namespace TT.Win.SDK.Model
{
    /// <summary>
    /// Represents one of the email addresses in a UserData record
    /// </summary>
    public class UserEmail
    {
        public string address { get; set; }
        /// <summary>
        /// Whether the address has been confirmed.
        /// </summary>
        public bool verified { get; set; }
    }
}
