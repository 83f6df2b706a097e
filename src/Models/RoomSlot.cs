using Microcharts;
using SkiaSharp;

namespace dordanix.Models
{

   

    /// <summary>
    /// Compares current and previous readings for a named room.
    /// </summary>
    public class RoomSlot: StringableModel
    {
        public int id { get; set; }
        public string Name { get; set; }
        public int Current { get; set; }
        public int Previous { get; set; }
    }
}
