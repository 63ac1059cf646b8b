// Stand-in for Microcharts and Microcharts.Forms: chart entries, the line chart's settings and
// ChartView, which the text screen shows as its entries. Nothing is drawn.
using System.Collections.Generic;
using SkiaSharp;

namespace Microcharts
{
    public enum LineMode
    {
        None,
        Straight
    }

    public enum Orientation
    {
        Default,
        Horizontal
    }

    public class ChartEntry
    {
        /// <summary>
        /// The value is dropped here, while Microcharts keeps it as the entry's Value; the text
        /// screen shows only Label and ValueLabel.
        /// </summary>
        public ChartEntry(float value)
        {
        }

        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public SKColor Color { get; set; }
        public SKColor TextColor { get; set; }
    }

    public abstract class Chart
    {
        public IEnumerable<ChartEntry> Entries { get; set; }
        public SKColor BackgroundColor { get; set; }
        public SKColor LabelColor { get; set; }
        public float LabelTextSize { get; set; }
    }

    public class LineChart : Chart
    {
        public LineMode LineMode { get; set; }
        public Orientation LabelOrientation { get; set; }
        public Orientation ValueLabelOrientation { get; set; }
        public byte LineAreaAlpha { get; set; }
    }
}

namespace Microcharts.Forms
{
    public class ChartView : global::Xamarin.Forms.View
    {
        public Chart Chart { get => Get<Chart>(); set => Set(value); }
    }
}
