namespace dordanix.Models
{
    /// <summary>
    /// Series of integer readings for one id.
    /// </summary>
    public class PowerConsumption : StringableModel
    {
        public int id { get; set; }
        public int[] values { get; set; }
    }
}
