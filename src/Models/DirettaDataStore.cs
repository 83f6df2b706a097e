using System.Collections.Generic;

namespace dordanix.Models
{
    /// <summary>
    /// Both lists start empty rather than null, so callers can add to them at once.
    /// </summary>
    public class DirettaDataStore : StringableModel
    {
        /// <summary>
        /// Starts as an empty string, never null.
        /// </summary>
        public string data_analisys { get; set; } = "";
        public List<LabelValue> FirstPageData { get; set; }
        public List<DirettaPowerData> SecondPageData { get; set; }

        public DirettaDataStore()
        {
            this.FirstPageData = new List<LabelValue>();
            this.SecondPageData = new List<DirettaPowerData>();
        }
    }
}
