namespace dordanix.Models
{
    /// <summary>
    /// Values arrive as text, so any arithmetic needs parsing first.
    /// </summary>
    public class DirettaPowerData : StringableModel
    {
        public string button_name { get; set; }
        public string percent { get; set; }
        public string old_value { get; set; }
        public string new_value { get; set; }
        public string name { get; set; }
    }
}
