// Stand-in for Microcharts' Chart: the base of every chart, drawn onto a SkiaSharp canvas.
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace Microcharts
{
    public abstract class Chart
    {
        IEnumerable<Entry> entries = new Entry[0];

        public IEnumerable<Entry> Entries
        {
            get => entries;
            set => entries = value ?? new Entry[0];
        }

        public float Margin { get; set; } = 20;

        public float LabelTextSize { get; set; } = 16;

        public SKColor BackgroundColor { get; set; } = SKColors.White;

        /// <summary>Lowest value of the scale: the smallest entry, or 0 when none is negative.</summary>
        public float MinValue => Math.Min(0, Entries.Select(e => e.Value).DefaultIfEmpty(0).Min());

        /// <summary>Highest value of the scale: the largest entry, or 0 when none is positive.</summary>
        public float MaxValue => Math.Max(0, Entries.Select(e => e.Value).DefaultIfEmpty(0).Max());

        /// <summary>Clears the canvas with BackgroundColor, then draws the chart over width x height.</summary>
        public void Draw(SKCanvas canvas, int width, int height)
        {
            canvas.Clear(BackgroundColor);
            DrawContent(canvas, width, height);
        }

        public abstract void DrawContent(SKCanvas canvas, int width, int height);

        /// <summary>Paint for text of LabelTextSize in the given colour.</summary>
        internal SKPaint TextPaint(SKColor color, SKTextAlign align = SKTextAlign.Center)
        {
            return new SKPaint { TextSize = LabelTextSize, IsAntialias = true, Color = color, TextAlign = align };
        }

        /// <summary>Writes "Label ValueLabel" (whichever is set) at x, y.</summary>
        internal void DrawCaption(SKCanvas canvas, Entry entry, float x, float y, SKTextAlign align)
        {
            var text = string.Join(" ", new[] { entry.Label, entry.ValueLabel }.Where(s => !string.IsNullOrEmpty(s)));
            if (text.Length == 0)
                return;
            using (var paint = TextPaint(entry.TextColor, align))
                canvas.DrawText(text, x, y, paint);
        }
    }
}
