namespace dordanix.Models
{
    /// <summary>
    /// Address and the people tied to one unit; every field is text.
    /// </summary>
    class LocationInfo : StringableModel
    {
        public int id { get; set; }
        public string condominio { get; set; }
        public string indirizzo { get; set; }
        public string civico { get; set; }
        public string citta { get; set; }
        public string interno { get; set; }
        public string piano { get; set; }
        public string scala { get; set; }
        public string inquilino { get; set; }
        public string proprietario { get; set; }
    }
}
