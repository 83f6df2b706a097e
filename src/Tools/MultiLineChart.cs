using Microcharts;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

using dordanix.Models;

namespace dordanix.Tools
{
    /// <summary>
    /// Chart of several lines, one per value column of Rows (the seasons of the season analysis),
    /// over the rows (the months, written rotated in the footer). Each value gets a ring marker.
    /// Line and point sizes come from static fields, so they apply to every instance; the text
    /// size is the line size. The base Entries are not used.
    /// </summary>
    public class MultiLineChart : Chart
    {

        private static float lineSize;
        private static float pointSize;

        SKColor footer_color = SKColor.Parse("#4473c4");

        /// <summary>
        /// One row per month: header_name is written in the footer, triple_values[i] is the value
        /// of column i. Every row has as many values as the first one.
        /// </summary>
        public List<ChartTripleValue> Rows { get; set; } = new List<ChartTripleValue>();

        /// <summary>
        /// Optional heading of each column (e.g. the season), drawn as a legend above the plot
        /// in the column's colour. Null draws no legend.
        /// </summary>
        public string[] ColumnNames { get; set; }

        /// <summary>
        /// Colour of column i is Colors[i]; columns beyond the array reuse its last colour.
        /// </summary>
        public SKColor[] Colors { get; set; } = { SKColor.Parse("#004785"), SKColor.Parse("#0066c0"), SKColor.Parse("#2998ff") };

        /// <summary>
        /// Call this before the first draw; until then both sizes are 0.
        /// </summary>
        public static void setParameters(float linesize, float pointsize)
        {
            lineSize = linesize;
            pointSize = pointsize;
        }

        public override void DrawContent(SKCanvas canvas, int width, int height)
        {
            LabelTextSize = lineSize;
            Margin = LabelTextSize * 0.6f;

            if (Rows == null || Rows.Count == 0)
            {
                return;
            }
            int columns = Rows[0].triple_values?.Length ?? 0;
            var values = Rows.SelectMany(r => r.triple_values.Take(columns)).DefaultIfEmpty(0);
            float min = Math.Min(0, values.Min());
            float max = Math.Max(0, values.Max());
            float range = max > min ? max - min : 1;

            using (var text = new SKPaint { TextSize = LabelTextSize, IsAntialias = true, Color = footer_color })
            {
                // The footer holds the month names rotated, so its height is the longest name.
                float footerHeight = Rows.Select(r => text.MeasureText(r.header_name ?? "")).Max() + Margin * 2;
                float legendHeight = ColumnNames == null ? 0 : LabelTextSize * 1.5f;
                float pad = (lineSize + pointSize) / 2;
                float top = Margin + legendHeight + pad;
                float bottom = height - footerHeight - pad;
                float slot = (width - 2 * Margin) / Rows.Count;

                Func<int, float> x = i => Margin + slot * (i + 0.5f);
                Func<float, float> y = v => top + (bottom - top) * (max - v) / range;

                drawPlotSeparators(canvas, width, y, min, max);
                drawMonths(canvas, text, x, height - footerHeight + Margin);
                drawLegend(canvas, text, width);

                // Column 0 is drawn last, so it lies on top.
                for (int c = columns - 1; c >= 0; c--)
                {
                    var points = Rows.Select((r, i) => new SKPoint(x(i), y(r.triple_values[c]))).ToArray();
                    drawLine(canvas, points, colorOf(c));
                }
            }
        }

        SKColor colorOf(int column)
        {
            return Colors[Math.Min(column, Colors.Length - 1)];
        }

        /// <summary>
        /// The line through the points, then at each point a disc of lineSize + pointSize in the
        /// line's colour with a white centre of pointSize.
        /// </summary>
        private void drawLine(SKCanvas canvas, SKPoint[] points, SKColor color)
        {
            using (var paint = new SKPaint { IsAntialias = true, Color = color, Style = SKPaintStyle.Stroke, StrokeWidth = lineSize, StrokeCap = SKStrokeCap.Round, StrokeJoin = SKStrokeJoin.Round })
            {
                canvas.DrawPoints(SKPointMode.Polygon, points, paint);

                paint.Style = SKPaintStyle.Fill;
                foreach (var p in points)
                {
                    paint.Color = color;
                    canvas.DrawCircle(p, (lineSize + pointSize) / 2, paint);
                    paint.Color = SKColors.White;
                    canvas.DrawCircle(p, pointSize / 2, paint);
                }
            }
        }

        /// <summary>
        /// A line at 0 (the baseline, lineSize / 6 thick) and fainter ones at each quarter of the
        /// highest value, inset by Margin on both sides.
        /// </summary>
        private void drawPlotSeparators(SKCanvas canvas, int width, Func<float, float> y, float min, float max)
        {
            using (var paint = new SKPaint { IsAntialias = true, Color = footer_color, Style = SKPaintStyle.Fill })
            {
                float separatorSize = Math.Max(1, lineSize / 6);
                canvas.DrawRect(SKRect.Create(Margin, y(0) - separatorSize / 2, width - Margin * 2, separatorSize), paint);

                paint.Color = footer_color.WithAlpha(70);
                for (int k = 1; k <= 4 && max > 0; k++)
                {
                    canvas.DrawRect(SKRect.Create(Margin, y(max * k / 4) - separatorSize / 4, width - Margin * 2, separatorSize / 2), paint);
                }
            }
        }

        /// <summary>
        /// Each month name rotated -90 degrees, reading upwards, its end at top and centred on its
        /// column.
        /// </summary>
        private void drawMonths(SKCanvas canvas, SKPaint text, Func<int, float> x, float top)
        {
            text.TextAlign = SKTextAlign.Right;
            for (int i = 0; i < Rows.Count; i++)
            {
                using (new SKAutoCanvasRestore(canvas))
                {
                    canvas.Translate(x(i), top);
                    canvas.RotateDegrees(-90);
                    canvas.DrawText(Rows[i].header_name ?? "", 0, LabelTextSize * 0.35f, text);
                }
            }
            text.TextAlign = SKTextAlign.Left;
        }

        /// <summary>
        /// One box per column name, side by side over the width: a short bar of the column's
        /// colour and its name.
        /// </summary>
        private void drawLegend(SKCanvas canvas, SKPaint text, int width)
        {
            if (ColumnNames == null)
            {
                return;
            }
            float box = (width - Margin * 2) / Math.Max(1, ColumnNames.Length);
            float baseline = Margin + LabelTextSize;
            for (int c = 0; c < ColumnNames.Length; c++)
            {
                float left = Margin + box * c;
                using (var paint = new SKPaint { IsAntialias = true, Color = colorOf(c) })
                {
                    canvas.DrawRect(SKRect.Create(left, baseline - LabelTextSize * 0.35f - lineSize / 2, LabelTextSize, lineSize), paint);
                    paint.TextSize = LabelTextSize;
                    canvas.DrawText(ColumnNames[c] ?? "", left + LabelTextSize * 1.4f, baseline, paint);
                }
            }
        }
    }
}
