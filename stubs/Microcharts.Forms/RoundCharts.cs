// Stand-in for Microcharts' DonutChart, RadialGaugeChart and RadarChart: entries drawn round a centre.
using System;
using System.Linq;
using SkiaSharp;

namespace Microcharts
{
    static class Legend
    {
        /// <summary>Layout of the donut and the gauge: the round figure on the left, a legend of the entries on its right.</summary>
        internal static void DrawWithLegend(this Chart chart, SKCanvas canvas, int width, int height, Action<SKPoint, float> drawFigure)
        {
            var entries = chart.Entries;
            var margin = chart.Margin;
            var textSize = chart.LabelTextSize;
            var hasCaptions = entries.Any(e => !string.IsNullOrEmpty(e.Label) || !string.IsNullOrEmpty(e.ValueLabel));
            var radius = Math.Max(0, Math.Min(height, hasCaptions ? width / 2 : width) / 2f - margin);
            var center = new SKPoint(hasCaptions ? margin + radius : width / 2f, height / 2f);
            drawFigure(center, radius);
            if (!hasCaptions)
                return;

            var lineHeight = textSize * 1.5f;
            var x = center.X + radius + margin;
            var y = height / 2f - lineHeight * (entries.Count() - 1) / 2;
            foreach (var entry in entries)
            {
                using (var paint = new SKPaint { Style = SKPaintStyle.Fill, IsAntialias = true, Color = entry.Color })
                    canvas.DrawRect(SKRect.Create(x, y - textSize * 0.7f, textSize * 0.7f, textSize * 0.7f), paint);
                chart.DrawCaption(canvas, entry, x + textSize, y, SKTextAlign.Left);
                y += lineHeight;
            }
        }
    }

    /// <summary>A ring cut into slices proportional to the entries' values, clockwise from the top.</summary>
    public class DonutChart : Chart
    {
        /// <summary>Radius of the hole, as a fraction of the ring's radius.</summary>
        const float HoleRadius = 0.5f;

        public override void DrawContent(SKCanvas canvas, int width, int height)
        {
            this.DrawWithLegend(canvas, width, height, (center, radius) => DrawFigure(canvas, center, radius));
        }

        void DrawFigure(SKCanvas canvas, SKPoint center, float radius)
        {
            var total = Entries.Sum(e => Math.Abs(e.Value));
            if (total == 0 || radius <= 0)
                return;
            var outer = new SKRect(center.X - radius, center.Y - radius, center.X + radius, center.Y + radius);
            var inner = outer;
            inner.Inflate(-radius * (1 - HoleRadius), -radius * (1 - HoleRadius));
            var start = -90f;
            foreach (var entry in Entries)
            {
                var sweep = 360f * Math.Abs(entry.Value) / total;
                using (var path = new SKPath())
                using (var paint = new SKPaint { Style = SKPaintStyle.Fill, IsAntialias = true, Color = entry.Color })
                {
                    path.ArcTo(outer, start, sweep, true);
                    path.ArcTo(inner, start + sweep, -sweep, false);
                    path.Close();
                    canvas.DrawPath(path, paint);
                }
                start += sweep;
            }
        }
    }

    /// <summary>One ring per entry, outermost first, filled clockwise from the top in proportion to the largest value.</summary>
    public class RadialGaugeChart : Chart
    {
        public override void DrawContent(SKCanvas canvas, int width, int height)
        {
            this.DrawWithLegend(canvas, width, height, (center, radius) => DrawFigure(canvas, center, radius));
        }

        void DrawFigure(SKCanvas canvas, SKPoint center, float radius)
        {
            var count = Entries.Count();
            var max = Math.Max(MaxValue, -MinValue);
            if (count == 0 || radius <= 0)
                return;
            var ring = radius / 2 / count;
            var i = 0;
            foreach (var entry in Entries)
            {
                var r = radius - ring * (i++ + 0.5f);
                var rect = new SKRect(center.X - r, center.Y - r, center.X + r, center.Y + r);
                // Ring width and track alpha are fixed in this stub, whereas Microcharts'
                // RadialGaugeChart takes them from LineSize and LineAreaAlpha.
                using (var paint = new SKPaint { Style = SKPaintStyle.Stroke, IsAntialias = true, StrokeWidth = ring * 0.8f, Color = entry.Color.WithAlpha((byte)(entry.Color.Alpha / 5)) })
                {
                    canvas.DrawOval(rect, paint);
                    paint.Color = entry.Color;
                    using (var path = new SKPath())
                    {
                        path.AddArc(rect, -90, max == 0 ? 0 : 360 * Math.Abs(entry.Value) / max);
                        canvas.DrawPath(path, paint);
                    }
                }
            }
        }
    }

    /// <summary>One axis per entry round the centre; the entries' values joined as a polygon over a web of quarter rings.</summary>
    public class RadarChart : Chart
    {
        public override void DrawContent(SKCanvas canvas, int width, int height)
        {
            var count = Entries.Count();
            var radius = Math.Min(width, height) / 2f - Margin - LabelTextSize * 2;
            if (count == 0 || radius <= 0)
                return;
            var center = new SKPoint(width / 2f, height / 2f);
            var range = MaxValue - MinValue;
            SKPoint At(int i, float r)
            {
                var angle = Math.PI * 2 * i / count - Math.PI / 2;
                return new SKPoint(center.X + r * (float)Math.Cos(angle), center.Y + r * (float)Math.Sin(angle));
            }

            using (var web = new SKPaint { Style = SKPaintStyle.Stroke, IsAntialias = true, StrokeWidth = 1, Color = SKColors.LightGray })
            {
                for (var q = 1; q <= 4; q++)
                    canvas.DrawPoints(SKPointMode.Polygon, Enumerable.Range(0, count + 1).Select(i => At(i % count, radius * q / 4)).ToArray(), web);
                for (var i = 0; i < count; i++)
                    canvas.DrawLine(center, At(i, radius), web);
            }

            var points = Entries.Select((e, i) => At(i, range == 0 ? 0 : radius * (e.Value - MinValue) / range)).ToArray();
            using (var path = new SKPath())
            using (var paint = new SKPaint { Style = SKPaintStyle.Fill, IsAntialias = true, Color = Entries.First().Color.WithAlpha(60) })
            {
                path.AddPoly(points, true);
                canvas.DrawPath(path, paint);
            }
            var j = 0;
            foreach (var entry in Entries)
            {
                // Line width 3 and point radius 5 are fixed in this stub, whereas Microcharts'
                // RadarChart takes them from LineSize and PointSize.
                using (var paint = new SKPaint { Style = SKPaintStyle.Stroke, IsAntialias = true, StrokeWidth = 3, Color = entry.Color })
                {
                    canvas.DrawLine(points[j], points[(j + 1) % count], paint);
                    paint.Style = SKPaintStyle.Fill;
                    canvas.DrawCircle(points[j], 5, paint);
                }
                var label = At(j, radius + Margin / 2);
                var align = Math.Abs(label.X - center.X) < 1 ? SKTextAlign.Center : label.X > center.X ? SKTextAlign.Left : SKTextAlign.Right;
                DrawCaption(canvas, entry, label.X, label.Y + (label.Y > center.Y + 1 ? LabelTextSize : label.Y < center.Y - 1 ? 0 : LabelTextSize / 3), align);
                j++;
            }
        }
    }
}
