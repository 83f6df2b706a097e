namespace dordanix.Models
{
    /// <summary>
    /// A housing unit; id is the key sent as idUnitaImmobiliare in service calls.
    /// </summary>
    public class LocationBean : StringableModel
    {
        public int id { get; set; }
        public int id_cond { get; set; }
        public string name { get; set; }
        public string full_name { get; set; }
        public string location_email { get; set; }
        public string doc_pdf_path { get; set; }
        public string updateDate { get; set; }
        /// <summary>
        /// Says whether euro figures are available for this unit.
        /// </summary>
        public bool has_euro_economy { get; set; }
        public string diretta_label { get; set; }
    }
}
