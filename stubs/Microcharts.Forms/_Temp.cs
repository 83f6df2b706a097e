using System.Collections.Generic;
using SkiaSharp;
namespace Microcharts {
public class Entry { public Entry(float v){Value=v;} public float Value{get;} public string Label{get;set;} public string ValueLabel{get;set;} public SKColor Color{get;set;} public SKColor TextColor{get;set;} }
public abstract class Chart { public IEnumerable<Entry> Entries{get;set;} = new List<Entry>(); public float Margin{get;set;} public float LabelTextSize{get;set;} public SKColor BackgroundColor{get;set;} public abstract void DrawContent(SKCanvas c,int w,int h); }
public class PointChart : Chart { public float PointSize{get;set;} public byte PointAreaAlpha{get;set;}
 protected SKRect[] MeasureValueLabels()=>null; protected float CalculateFooterHeight(SKRect[] r)=>0; protected float CalculateHeaderHeight(SKRect[] r)=>0;
 protected SKSize CalculateItemSize(int w,int h,float f,float hh)=>default; protected float CalculateYOrigin(float a,float b)=>0; protected SKPoint[] CalculatePoints(SKSize s,float o,float h)=>null;
 protected void DrawPoints(SKCanvas c,SKPoint[] p){} protected void DrawFooter(SKCanvas c,SKPoint[] p,SKSize s,int h,float f){} protected void DrawValueLabel(SKCanvas c,SKPoint[] p,SKSize s,float h,SKRect[] r){}
 public override void DrawContent(SKCanvas c,int w,int h){} }
public class BarChart:PointChart{} public class LineChart:PointChart{} public class DonutChart:Chart{public override void DrawContent(SKCanvas c,int w,int h){}}
public class RadialGaugeChart:DonutChart{} public class RadarChart:DonutChart{}
}
namespace Microcharts.Forms { public class ChartView : Xamarin.Forms.View { public static readonly Xamarin.Forms.BindableProperty ChartProperty = Xamarin.Forms.BindableProperty.Create(nameof(Chart), typeof(Chart), typeof(ChartView)); public Chart Chart { get => (Chart)GetValue(ChartProperty); set => SetValue(ChartProperty, value);} } }
