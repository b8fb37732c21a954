namespace TT.Win.SDK.Model
{
    /// <summary>
    /// Holds error information as a JSON object.
    /// </summary>
    public class ErrorData
    {
        /// <summary>
        /// Property names are lowercase to match the service's JSON keys.
        /// </summary>
        public  string message { get; set; }
        public string type { get; set; }
    }
}
