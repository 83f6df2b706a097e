/*
 * Draws a bell-shaped point chart that shifts from green to red across its middle, hides its
 * points past the position given by percent, and prints that percentage over the centre.
 * DrawContent replaces Entries with its own generated curve and places the points with the
 * inherited Microcharts layout helpers. It then draws fading area bars, the points in
 * master_color, the footer, the value labels and the percentage badge.
 */
using System;
using System.Collections.Generic;
using Microcharts;
using SkiaSharp;

using dordanix.Tools;
using System.Linq;

namespace dordanix.Tools
{
    internal class RaimbowChart : PointChart
    {
        /// <summary>
        /// Sets the sampling step: 2 × 10 / 50 gives 0.4, so the curve has about 52 samples from
        /// -10 to 10.4.
        /// </summary>
        int bar_count = 50;
        public SKColor master_color { get; set; } = SKColor.Parse("#1b5179");
        /// <summary>
        /// A fraction, 0.1 meaning 10 %, compared with sample positions running from -1 to about 1.
        /// </summary>
        public double percent { get; set; }

        public override void DrawContent(SKCanvas canvas, int width, int height)
        {
            height = height + 30;

            byte r = 0;
            byte g = 255;
            byte b = 0;
            byte a = 255;

            int action_range = 10;
            int pointsize = 10;

            double part = (double)action_range * 2 / bar_count;

            List<Microcharts.Entry> entries = new List<Entry>();

            // For 0.12345, 12.345 is cut to 12.34 and then becomes +12.34%; negatives keep their
            // own minus sign. The decimal separator follows the current culture.
            string labvalue = (100 * percent).ToString();
            labvalue = labvalue.Substring(0, Math.Min(5, labvalue.Length)) + "%";
            if (percent > 0) { labvalue = "+" + labvalue; }
            SKColor footer_color = new SKColor(0, 0, 0);
            for (double i = action_range*-1; i <= action_range + part; i = i + part)
            {
                // The first sample past percent records the current colour for the percentage
                // text, and every sample from then on is fully transparent.
                if(i/action_range>this.percent && a==255)
                {
                    a = 0;
                    footer_color = new SKColor(r, g, b);
                }

                SKColor c = new SKColor(r, g, b, a);
                // Value 100 - i², e.g. 0 at i = -10, about 75 at i = 5 and about 100 at the
                // centre.
                entries.Add(new Microcharts.Entry((int)(100-i*i))
                {
                    Color = c
                });

                // Only the few samples with |i| below 1 shift the colour, each adding 50 red and
                // removing 50 green, so the colour is fixed on either side of the centre.
                if (Math.Abs(i / action_range) < 0.1)
                {
                    if (r < 255 - 30)
                    {
                        r = (byte)(r + 50);
                    }

                    if (g > 25)
                    {
                        g = (byte)(g - 50);
                    }
                }
                
            }

            this.Entries = entries;
            this.PointSize = 20;

            var labelSizes = MeasureValueLabels();
            var footerHeight = CalculateFooterHeight(labelSizes);
            var headerHeight = CalculateHeaderHeight(labelSizes);

            var itemSize = CalculateItemSize(width, height, footerHeight, headerHeight);

            var origin = CalculateYOrigin(itemSize.Height, headerHeight);
            var points = CalculatePoints(itemSize, origin, headerHeight);

            // Order matters: the area bars read the gradient colours before DrawPointsv2
            // overwrites them with master_color.
            DrawPointAreasV2(canvas, points, origin);
            DrawPointsv2(canvas, points);
            DrawFooter(canvas, points, itemSize, height, footerHeight);
            DrawValueLabel(canvas, points, itemSize, height, labelSizes);

            drawPercentage(canvas, width, height, labvalue, footer_color);
        }

        protected void DrawPointAreasV2(SKCanvas canvas, SKPoint[] points, float origin)
        {
            if (points.Length == 0) { return; }
            if (PointAreaAlpha <= 0) { return; }

            for (var i = 0; i < points.Length; i++)
            {
                // Opacity falls from 230 at the ends to 40 at the centre: with 52 points, point 13
                // gets 230 - 190 × 0.5 = 135. WithAlpha replaces the entry's own alpha, so bars
                // are drawn even for samples hidden by percent.
                byte base_alpha = (byte)(255 - 25 - (int)(190 * getPercent(i, points.Length)));
               
                
                var entry = Entries.ElementAt(i);
                var p = points[i];
                
                var o = Math.Min(origin, p.Y);

                using (var paint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = entry.Color.WithAlpha(base_alpha)
                })
                {
                    var height = Math.Max(2, Math.Abs(origin - p.Y));
                    
                    
                    canvas.DrawRect(SKRect.Create(
                        p.X - (PointSize / 2), 
                        o, 
                        PointSize, 
                        height),
                        paint);
                }
            }

        }

        private double getPercent(int i, int len)
        {
            var mid = len / 2.0;
            return 1 - Math.Abs(((mid - i) / (mid)));
        }

        protected void DrawPointsv2(SKCanvas canvas, SKPoint[] points)
        {
            foreach(var e in Entries)
            {
                byte r = master_color.Red;
                byte g = master_color.Green;
                byte b = master_color.Blue;
                byte a = e.Color.Alpha;

                // Keeps each entry's alpha, so samples hidden past percent stay invisible.
                e.Color = new SKColor(r, g, b, a);
            }
            DrawPoints(canvas, points);
        }

        void drawPercentage(SKCanvas canvas, int width, int height, string Label, SKColor color)
        {
            using (var paint = new SKPaint())
            {
                paint.TextSize = this.LabelTextSize*1.5f;
                paint.IsAntialias = true;
                paint.IsStroke = false;

                int halo_radius = (int)(paint.TextSize * 2.1);

                paint.Color = new SKColor(255, 255, 255, 200);
                canvas.DrawCircle(width / 2, height / 2, halo_radius, paint);

                paint.Color = color;
                // The x offset approximates centring by taking each character as half the text
                // size wide.
                canvas.DrawText(Label, width/2-Label.Length*paint.TextSize/4, height/2+30, paint);
            }
        }
    }
}
