// Stand-in for Syncfusion's charts for Android (Com.Syncfusion.Charts: SfChart, its series, axes,
// legend, behaviours and annotations). The chart is a view that keeps its series with their data
// and settings, its axes, legend and annotations, so the screen holds what the app built. Nothing
// is drawn (there is no screen), so the drawing-time events (axis labels, legend items, tooltips,
// selection) are not raised.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Com.Syncfusion.Charts
{
    public class SfChart : FrameLayout
    {
        public SfChart(Context context) : base(context)
        {
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<TooltipCreatedEventArgs> TooltipCreated;
        public event EventHandler<LegendItemCreatedEventArgs> LegendItemCreated;

        public ChartAxis PrimaryAxis { get; set; }
        public RangeAxisBase SecondaryAxis { get; set; }
        public List<ChartSeries> Series { get; } = new List<ChartSeries>();
        public List<ChartBehavior> Behaviors { get; } = new List<ChartBehavior>();
        public List<ChartAnnotation> Annotations { get; } = new List<ChartAnnotation>();
        public ChartLegend Legend { get; } = new ChartLegend();
        public ChartColorModel ColorModel { get; } = new ChartColorModel();

        public class SelectionChangedEventArgs : EventArgs
        {
            public SfChart P0 { get; set; }
            public ChartSelectionEvent P1 { get; set; }
        }

        public class TooltipCreatedEventArgs : EventArgs
        {
            public TooltipView P1 { get; set; }
        }

        public class LegendItemCreatedEventArgs : EventArgs
        {
            public LegendItem LegendItem { get; set; }
        }
    }

    public class ChartSelectionEvent
    {
        public ChartSeries SelectedSeries { get; set; }
        public int SelectedDataPointIndex { get; set; }
    }

    public class TooltipView
    {
        public object ChartDataPoint { get; set; }
        public string Label { get; set; }
    }

    public class LegendItem
    {
        public string Label { get; set; }
    }

    public enum Visibility { Visible, Collapsed }
    public enum ChartLegendOverflowMode { Scroll, Wrap }
    public enum ChartDock { Bottom, Right }
    public enum ChartOrientation { Horizontal, Vertical }
    public enum ChartColorPalette { Custom }
    public enum ChartLegendIcon { SeriesType, Rectangle, Line, Circle }
    public enum DateTimeIntervalType { Auto, Hours, Days, Months }
    public enum NumericalPadding { Round }
    public enum ZoomMode { X }
    public enum SplineType { Monotonic }
    public enum ChartScatterShapeType { Rectangle }
    public enum PieGroupMode { Value }
    public enum CircularSeriesDataMarkerPosition { Inside }
    public enum LabelContent { Percentage }
    public enum ChartCoordinateUnit { Pixel, Values }

    public class ChartLegend
    {
        public ChartLegendOverflowMode OverflowMode { get; set; }
        public ChartLabelStyle LabelStyle { get; } = new ChartLabelStyle();
        public Visibility Visibility { get; set; }
        public ChartDock DockPosition { get; set; }
        public ChartOrientation Orientation { get; set; }
        public Visibility IconVisibility { get; set; }
    }

    public class ChartLabelStyle
    {
        public float TextSize { get; set; }
        public Color TextColor { get; set; }
        public Color BackgroundColor { get; set; }
        public string LabelFormat { get; set; }
    }

    public class ChartAxisLabelStyle : ChartLabelStyle
    {
    }

    public class ChartLineStyle
    {
        public Color StrokeColor { get; set; }
    }

    public class ChartColorModel
    {
        public ChartColorPalette ColorPalette { get; set; }
        public IList<Color> CustomColors { get; set; }
    }

    public class ChartAxis
    {
        public event EventHandler<LabelCreatedEventArgs> LabelCreated;

        public bool ShowMajorGridLines { get; set; } = true;
        public Visibility Visibility { get; set; }
        public bool OpposedPosition { get; set; }
        public ChartLineStyle LineStyle { get; } = new ChartLineStyle();
        public ChartLineStyle MajorTickStyle { get; } = new ChartLineStyle();
        public ChartAxisLabelStyle LabelStyle { get; } = new ChartAxisLabelStyle();

        public class LabelCreatedEventArgs : EventArgs
        {
            public ChartAxisLabel AxisLabel { get; set; }
        }
    }

    public class ChartAxisLabel
    {
        public double Position { get; set; }
        public object LabelContent { get; set; }
        public ChartAxisLabelStyle LabelStyle { get; set; }
    }

    public class CategoryAxis : ChartAxis
    {
    }

    public class DateTimeCategoryAxis : ChartAxis
    {
        public DateTimeIntervalType IntervalType { get; set; }
        public double Interval { get; set; }
    }

    public class RangeAxisBase : ChartAxis
    {
    }

    public class NumericalAxis : RangeAxisBase
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public double Interval { get; set; }
        public NumericalPadding RangePadding { get; set; }
    }

    public class ChartBehavior
    {
    }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public double MaximumZoomLevel { get; set; }
        public bool ZoomingEnabled { get; set; }
        public ZoomMode ZoomMode { get; set; }
    }

    public class ChartTooltipBehavior : ChartBehavior
    {
        public string LabelFormat { get; set; }
    }

    public class ChartDataMarker
    {
        public bool ShowLabel { get; set; } = true;
        public ChartLabelStyle LabelStyle { get; } = new ChartLabelStyle();
        public LabelContent LabelContent { get; set; }
    }

    public class DataMarkerLabel
    {
        public string Label { get; set; }
        public int Index { get; set; }
    }

    public class ChartSeries
    {
        public IEnumerable ItemsSource { get; set; }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        /// <summary>
        /// The flag is only stored here and nothing watches the items, whereas Syncfusion's series
        /// updates its points when an item in ItemsSource raises PropertyChanged while this is
        /// true.
        /// </summary>
        public bool ListenPropertyChange { get; set; }
        public string Label { get; set; }
        public ChartLegendIcon LegendIcon { get; set; }
        public Color Color { get; set; }
        public float StrokeWidth { get; set; }
        public Color StrokeColor { get; set; }
        public float Alpha { get; set; } = 1;
        public bool TooltipEnabled { get; set; }
        public bool DataPointSelectionEnabled { get; set; }
        public Color SelectedDataPointColor { get; set; }
        public ChartDataMarker DataMarker { get; } = new ChartDataMarker();
        public ChartColorModel ColorModel { get; } = new ChartColorModel();
    }

    public class CartesianSeries : ChartSeries
    {
        public ChartAxis YAxis { get; set; }
    }

    public class FastLineSeries : CartesianSeries
    {
        public PathEffect PathEffect { get; set; }
    }

    public class SplineSeries : CartesianSeries
    {
        public SplineType SplineType { get; set; }
    }

    public class SplineAreaSeries : CartesianSeries
    {
        public SplineType SplineType { get; set; }
    }

    public class ScatterSeries : CartesianSeries
    {
        public float ScatterWidth { get; set; }
        public float ScatterHeight { get; set; }
        public ChartScatterShapeType ShapeType { get; set; }
    }

    public class ColumnSeries : CartesianSeries
    {
    }

    public class DoughnutSeries : ChartSeries
    {
        public PieGroupMode GroupMode { get; set; }
        public double GroupTo { get; set; }
        public float DoughnutCoefficient { get; set; }
        public float CircularCoefficient { get; set; }
        public CircularSeriesDataMarkerPosition DataMarkerPosition { get; set; }
        public View CenterView { get; set; }
    }

    public class ChartAnnotation
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public ChartCoordinateUnit CoordinateUnit { get; set; }
        public ChartLabelStyle LabelStyle { get; } = new ChartLabelStyle();
    }

    public class TextAnnotation : ChartAnnotation
    {
        public string Text { get; set; }
    }

    public class RectangleAnnotation : ChartAnnotation
    {
        public double X2 { get; set; }
        public double Y2 { get; set; }
        public Color FillColor { get; set; }
        public Color StrokeColor { get; set; }
    }
}
