namespace dordanix.Models
{
    /// <summary>
    /// A single labelled historic value.
    /// </summary>
    public class StoricConsumption : StringableModel
    {
        public int id { get; set; }
        public string Label { get; set; }
        public int value { get; set; }  
    }
}
