namespace dordanix.Models
{
    /// <summary>
    /// triple_values holds three numbers per chart entry.
    /// </summary>
    public class ChartTripleValue : StringableModel
    {
        public int id { get; set; }
        public string header_name { get; set; }
        public string sub_header_name { get; set; }
        public int[] triple_values { get; set; }
    }
}
