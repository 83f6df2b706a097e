namespace dordanix.Models
{
    /// <summary>
    /// Entry of an archive list.
    /// </summary>
    public class Archive : StringableModel
    {
        public int arch_id { get; set; }
        public int id { get; set; }
        public string name { get; set; }
        public string subname { get; set; }
        public string path { get; set; }
    }
}
