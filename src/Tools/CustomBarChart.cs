/*
 * A Microcharts bar chart that draws its own bars, rotated footer labels, value labels and
 * horizontal separators. Its sizes come from three static fields set through setParameters and
 * shared by every instance, so until that call the label size and separator thickness are zero.
 * DrawContent sorts the entries by label, gives them palette colours and works out the layout with
 * the base class helpers. It then draws bars, points, footer labels, value labels and separators
 * in that order, so each later layer sits on top of the earlier ones.
 */
using Microcharts;
using SkiaSharp;
using System;
using System.Linq;

namespace dordanix.Tools
{
    class CustomBarChart : BarChart
    {

        private static float labelSize;
        private static float separatorSize;
        private static float barSep;

        /// <summary>
        /// This colour is used for the footer text and for every separator.
        /// </summary>
        SKColor footer_color = SKColor.Parse("#4473c4");
        /// <summary>
        /// The loop in DrawContent picks from these five colours; index 0 goes to the last entry in
        /// label order.
        /// </summary>
        SKColor[] colors = { SKColor.Parse("#004785"), SKColor.Parse("#0054a2"), SKColor.Parse("#0066c0"), SKColor.Parse("#007dea"), SKColor.Parse("#2998ff") };

        /// <summary>
        /// The values are static, so one call changes every bar chart, and they are stored without
        /// range checks.
        /// </summary>
        public static void setParameters(float labeltextsize, float separatorsize, float barsep)
        {
            labelSize = labeltextsize;
            separatorSize = separatorsize;
            CustomBarChart.barSep = barsep;
        }

        public override void DrawContent(SKCanvas canvas, int width, int height)
        {

            LabelTextSize = labelSize;
            // Margin follows the label size: a size of 43 gives 47.3, and the value labels and
            // both kinds of separator are placed from it.
            Margin = LabelTextSize * 1.1f;

            //ajust colors
            // entryList ordered by label
            Entries = Entries.OrderBy(o => o.Label).ToList();
            // After sorting, the palette index counts down from Count - 1, so with three entries
            // the labels get colors[2], colors[1] and colors[0] in label order. Past five entries,
            // the first ones all get the last colour.
            for (int i = 0; i < Entries.Count(); i++)
            {
                Entry e = Entries.ElementAt(i);
                int index = Math.Min(Entries.Count() - i - 1, colors.Length - 1);
                if (index < 0)
                {
                    index = 0;
                }
                e.Color = colors[index];
            }
            //calcullare punti
            var callculatedCaptionSizes = MeasureValueLabels();
            var footerHeight = CalculateFooterHeight(callculatedCaptionSizes);
            var headerHeight = CalculateHeaderHeight(callculatedCaptionSizes);
            var itemSize = CalculateItemSize(width, height, footerHeight, headerHeight);
            var origin = CalculateYOrigin(itemSize.Height, headerHeight);
            var points = CalculatePoints(itemSize, origin, headerHeight);

            DrawBarsV2(canvas, points, itemSize, origin, headerHeight);
            DrawPoints(canvas, points);

            // draw footer
            DrawFooterV2(canvas, points, itemSize, height, footerHeight);

            // draw labels
            DrawValueLabelV2(canvas, points, itemSize, height, callculatedCaptionSizes);

            //draw separators
            drawPlotSeparators(canvas, width,height);
            drawSeparator(canvas, width, height);
        }

        /// <summary>
        /// Each label is drawn rotated -90 degrees around its own anchor, so it reads bottom to top
        /// under its bar. Entries with a null or empty label are skipped.
        /// </summary>
        protected void DrawFooterV2(SKCanvas canvas, SKPoint[] points, SKSize itemSize, int height, float footerHeight)
        {
            for (int i = 0;i < Entries.Count();i++)
            {
                var entry = Entries.ElementAt(i);
                var point = points[i];

                if (!string.IsNullOrEmpty(entry.Label))
                {
                    using (var paint = new SKPaint())
                    {
                        paint.TextSize = LabelTextSize*0.9f;
                        paint.IsAntialias = true;
                        paint.Color = footer_color;
                        paint.IsStroke = false;

                        SKRect receiver = new SKRect();
                        string footerText = entry.Label;
                        paint.MeasureText(footerText, ref receiver);

                        // The x position is moved by half the text height so the rotated text sits
                        // centred on the bar. The y position is moved up by half the text width: a
                        // 100-pixel label at size 43 on a height of 600 starts at 600 - 50 + 68.8
                        // = 618.8.
                        float footer_x = point.X+ receiver.Height / 2f;
                        float footer_y = height - receiver.Width / 2f+LabelTextSize*1.6f;

                        canvas.RotateDegrees(-90, footer_x, footer_y  );

                        canvas.DrawText(footerText,
                            footer_x,
                            footer_y  ,
                            paint);
                        
                        // Rotating back around the same point restores the canvas; without this,
                        // later labels and all other drawing would use the rotated frame.
                        canvas.RotateDegrees(90, footer_x, footer_y);

                    }
                }
            }
        }

        /// <summary>
        /// Draws five horizontal bars of thickness separatorSize, inset by barSep on each side.
        /// They sit at counter * (height / 7) + Margin / 2: with a height of 700 and Margin 47.3
        /// they fall at 123.65, 223.65 and so on up to 523.65.
        /// </summary>
        private void drawPlotSeparators(SKCanvas canvas, int width, int height) {
            var counter = 0;
            var total = 5;
            var barsep = CustomBarChart.barSep;
            while (counter < total)
            {
                counter += 1;
                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Color = footer_color;
                    paint.IsStroke = false;
                    
                    // This is integer division, so the row height is truncated: a height of 600
                    // gives 85.
                    var row_height = height / (total+2);
                    SKRect separatorRect = SKRect.Create(barsep, row_height * counter + Margin / 2, width - (barsep * 2), separatorSize);
                    canvas.DrawRect(separatorRect, paint);
                    
                }
            }
        }


        private void drawSeparator(SKCanvas canvas, int width, int height)
        {
            using (var paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Color = footer_color;
                paint.IsStroke = false;
                // The line is inset 10 pixels on each side and placed 3.5 margins above the
                // bottom: a height of 600 with Margin 47.3 puts it at 434.45.
                SKRect separatorRect = SKRect.Create(10, height - Margin*3.5f, width-20, separatorSize);
                canvas.DrawRect(separatorRect, paint);
            }
        }


        /// <summary>
        /// Each bar is centred on its point and spans from the origin to the point's Y, starting
        /// from whichever is higher. Entries with a negative value get no bar, but their footer and
        /// value labels are still drawn.
        /// </summary>
        protected void DrawBarsV2(SKCanvas canvas, SKPoint[] points, SKSize itemSize, float origin, float headerHeight)
        {
            if (points.Length == 0)
                return;

            for (int i = 0; i < Entries.Count(); i++)
            {
                var entry = Entries.ElementAt(i);

                // cant display negative numbers
                if (entry.Value < 0)
                    continue;

                var point = points[i];

                using (var paint = new SKPaint { Style = SKPaintStyle.Fill, Color = entry.Color })
                {
                    var left = point.X - itemSize.Width / 2;
                    var top = Math.Min(origin, point.Y);
                    // Math.Max keeps every bar at least 4 pixels tall, so a value that sits at the
                    // origin still shows a thin bar.
                    var itemHeight = Math.Max(4, Math.Abs(origin - point.Y));
                    // height cant be less than 4 (will not draw)
                    if (itemHeight < 4)
                    {
                        itemHeight = 4;
                        if (top + itemHeight > Margin + itemSize.Height)
                        {
                            top = headerHeight + itemSize.Height - itemHeight;
                        }
                    }

                    var rect = SKRect.Create(left,top, itemSize.Width, itemHeight);
                    canvas.DrawRect(rect, paint);

                }
            }
        }

        /// <summary>
        /// Value labels share one row near the top, at Margin plus the text height plus
        /// LabelTextSize. Each is centred over its point, bold, 0.8 times the label size and in the
        /// entry's colour. The loop runs over points.Length and reads Entries by the same index,
        /// and SKAutoCanvasRestore restores the canvas state after each label.
        /// </summary>
        protected void DrawValueLabelV2(SKCanvas canvas, SKPoint[] points, SKSize itemSize, float height, SKRect[] valueLabelSizes)
        {
            if (points.Length == 0)
                return;
            for (int i = 0; i < points.Length; i++)
            {
                var entry = Entries.ElementAt(i);
                var point = points[i];

                if (!string.IsNullOrEmpty(entry.ValueLabel))
                {
                    using (new SKAutoCanvasRestore(canvas))
                    {
                        using (var paint = new SKPaint())
                        {
                            paint.TextSize = LabelTextSize*0.8f;
                            paint.FakeBoldText = true;
                            paint.IsAntialias = true;
                            paint.Color = entry.Color;
                            paint.IsStroke = false;
                            SKRect receiver = new SKRect();
                            string valText = entry.ValueLabel;
                            paint.MeasureText(valText, ref receiver);
                            canvas.DrawText(valText,
                                point.X - receiver.Width/2,
                                Margin + receiver.Height + LabelTextSize,
                                paint);
                        }
                    }
                }
            }
        }

    }
}
