using System.Collections.Generic;

namespace TT.Win.SDK.Model
{
    /// <summary>
    /// A user's account record; property names match the JSON keys.
    /// </summary>
    public class UserData
    {
        public string token { get; set; }
        public string unique_id { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string status { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string display_name { get; set; }
        public string title { get; set; }
        public string department { get; set; }
        public string distinguished_name { get; set; }
        public bool dnd { get; set; }
        public string dnd_text { get; set; }
        public string push_sound { get; set; }
        public bool? delete_on_read { get; set; }
        public int? time_to_live { get; set; }
        public List<UserEmail> emails { get; set; }
        public List<UserPhone> phones { get; set; }
        /// <summary>
        /// When set, UpdateUser sends the user as multipart form data with this file as the avatar.
        /// </summary>
        public AttachedFile avatarToUpload { get; set; }
    }
}
