namespace TT.Win.SDK.Model
{
    /// <summary>
    /// Reply to a request to join or leave a group; no field of it is read yet.
    /// </summary>
    public class GroupEventData
    {
    }
}
