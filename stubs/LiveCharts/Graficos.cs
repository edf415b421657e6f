// Stand-in for the LiveCharts.Wpf package (not served here): the members SportService calls. A chart
// renderer is not rebuilt: CartesianChart is a plain control that holds the axes and series it is given.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace LiveCharts
{
    public class ChartValues<T> : ObservableCollection<T>
    {
    }

    public class SeriesCollection : List<Wpf.LineSeries>
    {
    }

    public class ChartPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}

namespace LiveCharts.Events
{
    public delegate void DataClickHandler(object sender, ChartPoint chartPoint);
}

namespace LiveCharts.Wpf
{
    /// <summary>
    /// This control draws nothing and never raises DataClick, unlike LiveCharts, whose
    /// CartesianChart plots its series and raises DataClick when a point is clicked.
    /// </summary>
    public class CartesianChart : Control
    {
        public AxesCollection AxisX { get; set; }
        public AxesCollection AxisY { get; set; }
        public SeriesCollection Series { get; set; }

        public event Events.DataClickHandler DataClick;
    }

    public class AxesCollection : List<Axis>
    {
    }

    public class Axis
    {
        public string Title { get; set; }
        public IList<string> Labels { get; set; }
        public Separator Separator { get; set; }
        public double MinValue { get; set; }
        public Func<double, string> LabelFormatter { get; set; }
    }

    public class Separator
    {
        public bool IsEnabled { get; set; }
        public double Step { get; set; }
    }

    public class LineSeries
    {
        public IList Values { get; set; }
        public string Title { get; set; }
        public bool DataLabels { get; set; }
        public Func<ChartPoint, string> LabelPoint { get; set; }
        public double LineSmoothness { get; set; }
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
    }
}
