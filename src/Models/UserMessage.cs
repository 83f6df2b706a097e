namespace dordanix.Models
{
    /// <summary>
    /// isRead tells read messages apart from unread ones in the inbox.
    /// </summary>
    public class UserMessage : StringableModel
    {
        public int id { get; set; }
        public string title { get; set; }
        public string body { get; set; }
        public string sentWhen { get; set; }
        public string sentDate { get; set; }
        public string location_name { get; set; }
        public bool isRead { get; set; }
    }
}
