/*
 * Builds Microcharts charts and their entries for the app's views. getChart picks a chart class
 * from a short type key, and convertListFromLabelValueToEntry turns label/value pairs into
 * entries. The set methods then colour those entries in place before the chart draws them.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Xamarin.Forms;
using Microcharts;
using SkiaSharp;

using dordanix.Models;
using dordanix.Tools;

namespace dordanix.Services
{
    public static class ChartService
    {

        /// <summary>
        /// Return a Chart class from Microchart library
        /// </summary>
        public static Microcharts.Chart getChart(string type)
        {
            // An unrecognised key falls through every test and returns null, so callers must check
            // the result.
            Microcharts.Chart chart = null;

            // predefined types
            if (type == "line") { chart = new Microcharts.LineChart(); }
            if (type == "mline") { chart = new MultiLineChart(); }
            if (type == "point") { chart = new Microcharts.PointChart(); }
            if (type == "bar") { chart = new Microcharts.BarChart(); }
            if (type == "cbar") { chart = new CustomBarChart(); }
            if (type == "donut") { chart = new Microcharts.DonutChart(); }
            if (type == "radial") { chart = new Microcharts.RadialGaugeChart(); }

            if (type == "raimbow") { chart = new RaimbowChart(); }
            if (type == "radar") { chart = new Microcharts.RadarChart(); }
            
            return chart;
        }

        public static List<Microcharts.Entry> convertListFromLabelValueToEntry(List<LabelValue> list, bool multicolor = true)
        {
            List<Microcharts.Entry> entries = new List<Microcharts.Entry>();
            foreach (LabelValue lb in list)
            {
                // Each value becomes both the plotted value and its printed label text.
                Microcharts.Entry e = new Microcharts.Entry(lb.value)
                {
                    Label = lb.Label,
                    ValueLabel = lb.value.ToString()
                };

                entries.Add(e);
            }

            return entries;
        }


        public static void setSkiaPlotColorsFromArray(List<Microcharts.Entry> entries, SKColor[] colors)
        {
            foreach(var entry in entries)
            {
                // Entry i takes colors[i]. Once entries outnumber colours, the rest reuse the last
                // one: five entries and three colours give the last two colors[2]. colors must
                // hold at least one colour.
                entry.Color = colors[entries.IndexOf(entry) < colors.Length ? entries.IndexOf(entry) : colors.Length - 1];
            }
        }

        public static void setSkiaPlotColors(List<Microcharts.Entry> entries, SKColor color)
        {
            foreach (var entry in entries)
            {
                entry.Color = color;
            }
        }

        public static void setSkiaFooterColor(List<Microcharts.Entry> entries, SKColor color)
        {
            foreach (var entry in entries)
            {
                entry.TextColor = color;
            }
        }

        /// <summary>
        /// Puts a comma before the last three digits only. With shorten, it keeps the first four
        /// characters, drops a trailing comma and adds K. For 123456 this gives 123,456, then 123,
        /// and then 123K; for 12345 it gives 12,345, then 12,3K. Values under 1000, negatives
        /// included, come back unchanged.
        /// </summary>
        static string formatLabel(int value, bool shorten)
        {
            if (value < 1000) { return value.ToString(); }

            string raw = value.ToString();
            int c = raw.Length;

            string label = raw.Substring(0, c - 3) + "," + raw.Substring(c - 3, 3);
            if (shorten)
            {
                label = label.Substring(0, 4);

                if (label[label.Length - 1] == ',')
                {
                    label = label.Substring(0, label.Length - 1);
                }

                label += "K";
            }

            return label;
        }
    }
}
