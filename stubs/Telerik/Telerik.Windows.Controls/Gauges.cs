// Plain stand-in for Telerik UI for WPF: the radial gauge parts the client sets up. They hold
// the scale, ranges and indicator values; no dial is drawn.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Gauges
{
    public enum ScaleObjectLocation
    {
        Inside,
        Outside
    }

    public class RadGauge : ContentControl
    {
    }

    public class RadialGauge : ContentControl
    {
    }

    public class RadialScale : Control
    {
        public RadialScale()
        {
            Ranges = new Collection<RadialRange>();
            Indicators = new Collection<FrameworkElement>();
        }

        public double Min { get; set; }

        public double Max { get; set; } = 100;

        public Collection<RadialRange> Ranges { get; }

        public Collection<FrameworkElement> Indicators { get; }
    }

    public class RadialRange : Control
    {
        public double Min { get; set; }

        public double Max { get; set; }

        public double StartWidth { get; set; }

        public double EndWidth { get; set; }

        public ScaleObjectLocation Location { get; set; }
    }

    public class Needle : Control
    {
        public double Value { get; set; }
    }

    public class Marker : Control
    {
        public double Value { get; set; }

        public string TooltipFormat { get; set; }
    }
}
