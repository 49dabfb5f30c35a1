// Plain stand-in for Telerik UI for WPF: RadChart with its series mappings, axes and tooltips.
// It holds the chart's settings and data and raises DataBound; it draws no chart.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Controls.Charting;

namespace Telerik.Windows.Controls
{
    public class RadChart : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(RadChart),
            new PropertyMetadata(null, (d, e) => ((RadChart)d).OnDataChanged(e.NewValue)));

        public RadChart()
        {
            SeriesMappings = new Collection<SeriesMapping>();
            DefaultView = new ChartDefaultView();
            DataContextChanged += (s, e) => OnDataChanged(e.NewValue);
        }

        public event EventHandler<ChartDataBoundEventArgs> DataBound;

        public Collection<SeriesMapping> SeriesMappings { get; }

        public ChartDefaultView DefaultView { get; set; }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Raised as soon as ItemsSource or DataContext becomes an enumerable, even an empty one,
        /// with no series built from it, since this stub lays out no data.
        /// </summary>
        private void OnDataChanged(object data)
        {
            if (data is IEnumerable)
                DataBound?.Invoke(this, new ChartDataBoundEventArgs());
        }
    }
}

namespace Telerik.Windows.Controls.Charting
{
    public class ChartDataBoundEventArgs : EventArgs
    {
    }

    public enum DataPointMember
    {
        XValue,
        YValue
    }

    public enum SeriesVisibility
    {
        Visible,
        Collapsed
    }

    public class ItemMapping
    {
        public DataPointMember DataPointMember { get; set; }

        public string FieldName { get; set; }
    }

    [ContentProperty("ItemMappings")]
    public class SeriesMapping
    {
        public SeriesMapping()
        {
            ItemMappings = new Collection<ItemMapping>();
        }

        public SeriesDefinition SeriesDefinition { get; set; }

        public Collection<ItemMapping> ItemMappings { get; }
    }

    public abstract class SeriesDefinition : DependencyObject
    {
        public bool ShowItemLabels { get; set; }

        public bool ShowItemToolTips { get; set; }

        public string ItemLabelFormat { get; set; }

        public string ItemToolTipFormat { get; set; }

        public Style ItemStyle { get; set; }

        public SeriesVisibility Visibility { get; set; }
    }

    public class StackedBarSeriesDefinition : SeriesDefinition
    {
    }

    public class PieSeriesDefinition : SeriesDefinition
    {
    }

    public class LineSeriesDefinition : SeriesDefinition
    {
    }

    public class BarSeriesDefinition : SeriesDefinition
    {
    }

    public class ChartDefaultView
    {
        public ChartDefaultView()
        {
            ChartArea = new ChartArea();
            ChartLegend = new ChartLegend();
        }

        public ChartArea ChartArea { get; set; }

        public ChartLegend ChartLegend { get; set; }
    }

    /// <summary>
    /// Left empty here; Telerik's legend lists the chart's series.
    /// </summary>
    public class ChartLegend : ItemsControl
    {
    }

    public class SeriesStyles
    {
        public Style LineSeriesStyle { get; set; }
    }

    public class DataPoint
    {
        public object DataItem { get; set; }
    }

    public class ItemToolTipEventArgs : EventArgs
    {
        public DataPoint DataPoint { get; set; }
    }

    public class ItemToolTip2D : ToolTip
    {
    }

    public delegate void ItemToolTipEventHandler(ItemToolTip2D tooltip, ItemToolTipEventArgs e);

    public class ChartArea : Control
    {
        public ChartArea()
        {
            AxisX = new AxisX();
            AxisY = new AxisY();
            SeriesStyles = new SeriesStyles();
        }

        /// <summary>
        /// Nothing in this stub raises this event, as it shows no item tooltips; Telerik's chart
        /// raises it as an item's tooltip opens.
        /// </summary>
        public event ItemToolTipEventHandler ItemToolTipOpening;

        public AxisX AxisX { get; set; }

        public AxisY AxisY { get; set; }

        public string LegendName { get; set; }

        public SeriesStyles SeriesStyles { get; private set; }

        public double ItemWidthPercent { get; set; }
    }

    /// <summary>
    /// An axis over MinValue..MaxValue in steps of Step. With no chart engine to fit the data, the
    /// set range is also the actual range.
    /// </summary>
    public abstract class Axis : Control
    {
        public bool AutoRange { get; set; } = true;

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public double Step { get; set; }

        public string DefaultLabelFormat { get; set; }

        public double ActualMaxValue
        {
            get { return MaxValue; }
        }

        public double ActualStep
        {
            get { return Step; }
        }

        public List<double> TickPoints
        {
            get
            {
                List<double> ticks = new List<double>();
                for (double tick = MinValue; Step > 0 && tick <= MaxValue; tick += Step)
                    ticks.Add(tick);
                return ticks;
            }
        }
    }

    public class AxisX : Axis
    {
        public bool IsDateTime { get; set; }
    }

    public class AxisY : Axis
    {
    }
}
