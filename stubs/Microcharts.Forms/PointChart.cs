// Stand-in for Microcharts' PointChart, LineChart and BarChart: entries side by side, each a point (a line
// through them, or a bar) at its value's height, value labels above, labels in the footer.
using System;
using System.Linq;
using SkiaSharp;

namespace Microcharts
{
    public class PointChart : Chart
    {
        /// <summary>Diameter of each point; 0 draws none.</summary>
        public float PointSize { get; set; } = 14;

        /// <summary>Opacity of the column drawn under each point, from its value to 0; 0 draws none.</summary>
        public byte PointAreaAlpha { get; set; } = 100;

        public override void DrawContent(SKCanvas canvas, int width, int height)
        {
            var labelSizes = MeasureValueLabels();
            var footerHeight = CalculateFooterHeight(labelSizes);
            var headerHeight = CalculateHeaderHeight(labelSizes);
            var itemSize = CalculateItemSize(width, height, footerHeight, headerHeight);
            var origin = CalculateYOrigin(itemSize.Height, headerHeight);
            var points = CalculatePoints(itemSize, origin, headerHeight);

            DrawUnderPoints(canvas, points, itemSize, origin);
            DrawPoints(canvas, points);
            DrawFooter(canvas, points, itemSize, height, footerHeight);
            DrawValueLabel(canvas, points, itemSize, height, labelSizes);
        }

        /// <summary>What lies under the points: here the column of each point, a line or bars in the subclasses.</summary>
        protected virtual void DrawUnderPoints(SKCanvas canvas, SKPoint[] points, SKSize itemSize, float origin)
        {
            DrawPointAreas(canvas, points, origin);
        }

        /// <summary>Bounds of each entry's ValueLabel at LabelTextSize (empty when it has none).</summary>
        protected SKRect[] MeasureValueLabels()
        {
            using (var paint = TextPaint(SKColors.Black))
            {
                return Entries.Select(e =>
                {
                    var bounds = new SKRect();
                    if (!string.IsNullOrEmpty(e.ValueLabel))
                        paint.MeasureText(e.ValueLabel, ref bounds);
                    return bounds;
                }).ToArray();
            }
        }

        /// <summary>
        /// Room under the items: a margin, plus a line of labels and a margin when any entry has a Label,
        /// plus room for value labels when some value is negative (their labels go under their points).
        /// </summary>
        protected float CalculateFooterHeight(SKRect[] valueLabelSizes)
        {
            var hasLabels = Entries.Any(e => !string.IsNullOrEmpty(e.Label));
            return Margin + (hasLabels ? LabelTextSize + Margin : 0) + (MinValue < 0 ? ValueLabelRoom(valueLabelSizes) : 0);
        }

        /// <summary>Room above the items: a margin, plus room for the value labels.</summary>
        protected float CalculateHeaderHeight(SKRect[] valueLabelSizes)
        {
            return Margin + ValueLabelRoom(valueLabelSizes);
        }

        float ValueLabelRoom(SKRect[] valueLabelSizes)
        {
            var tallest = valueLabelSizes.Select(r => r.Height).DefaultIfEmpty(0).Max();
            return tallest > 0 ? tallest + Margin : 0;
        }

        /// <summary>
        /// Width of one item (its slot of the width between the side margins, less the gap to the next)
        /// and the height left between header and footer.
        /// </summary>
        protected SKSize CalculateItemSize(int width, int height, float footerHeight, float headerHeight)
        {
            var slot = Math.Max(0, width - 2 * Margin) / Math.Max(1, Entries.Count());
            return new SKSize(slot - Math.Min(Margin, slot / 2), Math.Max(0, height - footerHeight - headerHeight));
        }

        /// <summary>The y of value 0.</summary>
        protected float CalculateYOrigin(float itemHeight, float headerHeight)
        {
            return headerHeight + ScaleY(0, itemHeight);
        }

        /// <summary>Offset from the top of the item area of a value, MaxValue at 0 and MinValue at itemHeight.</summary>
        float ScaleY(float value, float itemHeight)
        {
            var range = MaxValue - MinValue;
            return range == 0 ? itemHeight : itemHeight * (MaxValue - value) / range;
        }

        /// <summary>One point per entry: centred in its slot, at its value's height.</summary>
        protected SKPoint[] CalculatePoints(SKSize itemSize, float origin, float headerHeight)
        {
            var gap = Math.Min(Margin, itemSize.Width);
            var slot = itemSize.Width + gap;
            return Entries.Select((e, i) => new SKPoint(
                Margin + slot * (i + 0.5f),
                headerHeight + ScaleY(e.Value, itemSize.Height))).ToArray();
        }

        /// <summary>A disc of PointSize in each entry's colour.</summary>
        protected void DrawPoints(SKCanvas canvas, SKPoint[] points)
        {
            if (PointSize <= 0)
                return;
            for (int i = 0; i < points.Length; i++)
            {
                using (var paint = new SKPaint { Style = SKPaintStyle.Fill, IsAntialias = true, Color = Entries.ElementAt(i).Color })
                    canvas.DrawCircle(points[i], PointSize / 2, paint);
            }
        }

        /// <summary>Under each point a column PointSize wide down (or up) to origin, in the entry's colour at PointAreaAlpha.</summary>
        protected void DrawPointAreas(SKCanvas canvas, SKPoint[] points, float origin)
        {
            if (PointAreaAlpha == 0 || PointSize <= 0)
                return;
            for (int i = 0; i < points.Length; i++)
            {
                var color = Entries.ElementAt(i).Color;
                var p = points[i];
                using (var paint = new SKPaint { Style = SKPaintStyle.Fill, Color = color.WithAlpha((byte)(color.Alpha * PointAreaAlpha / 255)) })
                    canvas.DrawRect(SKRect.Create(p.X - PointSize / 2, Math.Min(p.Y, origin), PointSize, Math.Abs(origin - p.Y)), paint);
            }
        }

        /// <summary>Each entry's Label, in its TextColor, centred under its point, a margin above the bottom.</summary>
        protected void DrawFooter(SKCanvas canvas, SKPoint[] points, SKSize itemSize, int height, float footerHeight)
        {
            var baseline = height - Margin - LabelTextSize * 0.2f;
            for (int i = 0; i < points.Length; i++)
            {
                var entry = Entries.ElementAt(i);
                if (string.IsNullOrEmpty(entry.Label))
                    continue;
                using (var paint = TextPaint(entry.TextColor))
                    canvas.DrawText(entry.Label, points[i].X, baseline, paint);
            }
        }

        /// <summary>Each entry's ValueLabel, in its Color, centred just above its point (below it when negative).</summary>
        protected void DrawValueLabel(SKCanvas canvas, SKPoint[] points, SKSize itemSize, float height, SKRect[] valueLabelSizes)
        {
            for (int i = 0; i < points.Length; i++)
            {
                var entry = Entries.ElementAt(i);
                if (string.IsNullOrEmpty(entry.ValueLabel))
                    continue;
                var gap = PointSize / 2 + Margin / 4;
                var y = entry.Value < 0 ? points[i].Y + gap - valueLabelSizes[i].Top : points[i].Y - gap - valueLabelSizes[i].Bottom;
                using (var paint = TextPaint(entry.Color))
                    canvas.DrawText(entry.ValueLabel, points[i].X, y, paint);
            }
        }
    }

    public class LineChart : PointChart
    {
        /// <summary>Stroke width of the line joining the points.</summary>
        public float LineSize { get; set; } = 3;

        public LineChart()
        {
            PointAreaAlpha = 0;
        }

        protected override void DrawUnderPoints(SKCanvas canvas, SKPoint[] points, SKSize itemSize, float origin)
        {
            DrawPointAreas(canvas, points, origin);
            DrawLine(canvas, points);
        }

        /// <summary>Joins consecutive points; each segment takes the colour of the entry it starts from.</summary>
        protected void DrawLine(SKCanvas canvas, SKPoint[] points)
        {
            if (LineSize <= 0)
                return;
            for (int i = 0; i + 1 < points.Length; i++)
            {
                using (var paint = new SKPaint { Style = SKPaintStyle.Stroke, IsAntialias = true, StrokeWidth = LineSize, StrokeCap = SKStrokeCap.Round, Color = Entries.ElementAt(i).Color })
                    canvas.DrawLine(points[i], points[i + 1], paint);
            }
        }
    }

    public class BarChart : PointChart
    {
        public BarChart()
        {
            PointSize = 0;
        }

        protected override void DrawUnderPoints(SKCanvas canvas, SKPoint[] points, SKSize itemSize, float origin)
        {
            DrawBars(canvas, points, itemSize, origin);
        }

        /// <summary>A bar of the item's width from each point to origin, in the entry's colour.</summary>
        protected void DrawBars(SKCanvas canvas, SKPoint[] points, SKSize itemSize, float origin)
        {
            for (int i = 0; i < points.Length; i++)
            {
                var p = points[i];
                using (var paint = new SKPaint { Style = SKPaintStyle.Fill, Color = Entries.ElementAt(i).Color })
                    canvas.DrawRect(SKRect.Create(p.X - itemSize.Width / 2, Math.Min(p.Y, origin), itemSize.Width, Math.Abs(origin - p.Y)), paint);
            }
        }
    }
}
