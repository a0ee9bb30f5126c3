/*
 * Supplies a solid-gauge series set built once by LiveCharts' GaugeGenerator from the property
 * initializer. There are three valued gauges (30, 50, 70), each named and styled by SetStyle, plus
 * a background item whose inner radius is set to 20.
 */
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Extensions;
using System.Collections.Generic;

namespace AnalyseToolWpf.ViewModels
{
    public class TestPieChartViewModel
    {
        public IEnumerable<ISeries> Series { get; set; } = GaugeGenerator.BuildSolidGauge(
            new GaugeItem(30, series => SetStyle("Vanessa", series)),
            new GaugeItem(50, series => SetStyle("Charles", series)),
            new GaugeItem(70, series => SetStyle("Ana", series)),
            new GaugeItem(
                GaugeItem.Background,
                series =>
                {
                    // You can also edit the background directly to go beyond the GaugeBuilder API
                    series.InnerRadius = 20;
                }
             )
        );

        /// <summary>
        /// Labels sit at the start of each arc and read as the value followed by the series name,
        /// such as "30 " plus the name. Inner radius 20 and relative radii 8 are the same for every
        /// gauge.
        /// </summary>
        public static void SetStyle(string name, PieSeries<ObservableValue> series)
        {
            series.Name = name;
            series.DataLabelsPosition = PolarLabelsPosition.Start;
            series.DataLabelsFormatter =
                point => string.Format("{0} {1}", point.Coordinate.PrimaryValue, point.Context.Series.Name);
            series.InnerRadius = 20;
            series.RelativeOuterRadius = 8;
            series.RelativeInnerRadius = 8;
        }
    }
}
