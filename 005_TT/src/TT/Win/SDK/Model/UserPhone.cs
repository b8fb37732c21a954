namespace TT.Win.SDK.Model
{
    /// <summary>
    /// Represents one of the phone numbers in a UserData record
    /// </summary>
    public class UserPhone
    {
        public string phone { get; set; }
        /// <summary>
        /// Whether the number has been confirmed.
        /// </summary>
        public bool verified { get; set; }
    }
}
