namespace dordanix.Models
{
    /// <summary>
    /// Chart point with an integer value plus a text form for display.
    /// </summary>
    public class LabelValue : StringableModel
    {
        public int value { get; set; }
        public string Label { get; set; }
        public string stringValue { get; set; }
    }
}
