/*
 * Holds the count of pending messages reported in a login reply.
 */
namespace TT.Win.SDK.Model
{
    public class PendingData
    {
        public int messages { get; set; }
    }
}
