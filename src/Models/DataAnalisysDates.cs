namespace dordanix.Models
{
    /// <summary>
    /// Holds chart labels and an update date.
    /// </summary>
    public class DataAnalisysDates : StringableModel
    {
        public int id { get; set; }
        public string[] Labels { get; set; }
        public string updateDate { get; set; }

    }
}
