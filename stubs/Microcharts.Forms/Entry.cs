// Stand-in for Microcharts' Entry: one value of a chart, with its labels and colours.
using SkiaSharp;

namespace Microcharts
{
    public class Entry
    {
        public Entry(float value)
        {
            Value = value;
        }

        public float Value { get; }

        /// <summary>Caption written under the entry (in the footer).</summary>
        public string Label { get; set; }

        /// <summary>Value text written by the entry's point, bar or slice.</summary>
        public string ValueLabel { get; set; }

        public SKColor Color { get; set; } = SKColors.Black;

        /// <summary>Colour of the Label text.</summary>
        public SKColor TextColor { get; set; } = SKColors.Gray;
    }
}
