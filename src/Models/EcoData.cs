namespace dordanix.Models
{
    /// <summary>
    /// Euro and uc amounts come in pairs; the pairs are close, 0, and steps 1 to 3 up or down
    /// (_neg). Every amount is kept as text.
    /// </summary>
    public class EcoData : StringableModel
    {
        public int id { get; set; }
        public bool show_buttons { get; set; }
        public string room_name { get; set; }

        public string eco_euro_close { get; set; }
        public string eco_uc_close { get; set; }

        public string eco_euro_0 { get; set; }
        public string eco_uc_0 { get; set; }

        public string eco_euro_1_neg { get; set; }
        public string eco_uc_1_neg { get; set; }

        public string eco_euro_2_neg { get; set; }
        public string eco_uc_2_neg { get; set; }

        public string eco_euro_3_neg { get; set; }
        public string eco_uc_3_neg { get; set; }

        public string eco_euro_1 { get; set; }
        public string eco_uc_1 { get; set; }

        public string eco_euro_2 { get; set; }
        public string eco_uc_2 { get; set; }

        public string eco_euro_3 { get; set; }
        public string eco_uc_3 { get; set; }

        public string quota_mill { get; set; }
        /// <summary>
        /// Stored as text; the code shown does not use it.
        /// </summary>
        public string rotond { get; set; }
       

    }
}
