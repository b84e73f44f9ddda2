// Stand-in for InstrumentStudio's SDK: the host's chart, drawn plainly: the charts of a composite chart view model, one above
// the other, each with its axis label, the range of its Y axis and the lines of its visible plots.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using NationalInstruments.Controls.Data;
using NationalInstruments.Controls.Numerics;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Charting;

namespace NationalInstruments.Controls
{
    /// <summary>
    /// Draws the <see cref="BaseCompositeChartViewModel"/> it is given as data context. Each chart is a strip, its Y axis from the
    /// minimum to the maximum of the Y-axis configuration named by its axis label (widened to the samples where it fits them); the time axis spans the chart length up to the
    /// latest sample, or from the axis start while the samples fill less. The samples change on the polling thread under the
    /// instrument's lock, so the chart reads them under that lock, on the UI thread, and redraws at an interval while it is shown.
    /// </summary>
    public sealed class CompositeChart : FrameworkElement
    {
        private readonly DispatcherTimer _redrawTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };

        public CompositeChart()
        {
            MinHeight = 200;
            _redrawTimer.Tick += (sender, e) => InvalidateVisual();
            Loaded += (sender, e) => _redrawTimer.Start();
            Unloaded += (sender, e) => _redrawTimer.Stop();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!(DataContext is BaseCompositeChartViewModel compositeChart) || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }

            var charts = ReadCharts(compositeChart, out var chartLength, out var axisStart);
            var latest = charts.SelectMany(chart => chart.Plots).SelectMany(plot => plot.Samples).Select(sample => sample.Index).DefaultIfEmpty(axisStart).Max();
            var timeEnd = Math.Max(axisStart + chartLength, latest);
            var height = ActualHeight / Math.Max(charts.Count, 1);
            for (var index = 0; index < charts.Count; index++)
            {
                DrawChart(drawingContext, charts[index], new Rect(0, index * height, ActualWidth, height), timeEnd - chartLength, chartLength);
            }
        }

        /// <summary>Reads what the charts show, under the lock the samples change under.</summary>
        private static List<ChartReading> ReadCharts(BaseCompositeChartViewModel compositeChart, out double chartLength, out double axisStart)
        {
            var memento = compositeChart.Instrument.Memento;
            lock (memento)
            {
                var timeAxis = compositeChart.SynchronizedTimeAxisConfigurationViewModel;
                chartLength = timeAxis.ChartLengthInSeconds.CurrentValue ?? 0;
                axisStart = timeAxis.StartTime;
                var yAxes = memento.AttributeSources.OfType<DoubleAxisConfiguration>().ToList();
                return compositeChart.ChartViewModels.Cast<BaseChartViewModel>().Select(chart => ReadChart(chart, yAxes)).ToList();
            }
        }

        /// <summary>
        /// Reads a chart: its plots pair in order with the sample collections of its ChartData, the property that the host's chart
        /// binds to by name (the plug-in's chart view models define it; a chart without it has no samples).
        /// </summary>
        private static ChartReading ReadChart(BaseChartViewModel chart, IEnumerable<DoubleAxisConfiguration> yAxes)
        {
            var chartData = chart.GetType().GetProperty("ChartData")?.GetValue(chart) as IEnumerable<ChartCollection<double, double>>
                ?? Enumerable.Empty<ChartCollection<double, double>>();
            var yAxis = yAxes.FirstOrDefault(configuration => configuration.Identifier.CurrentValue == chart.AxisLabel);
            var reading = new ChartReading
            {
                AxisLabel = chart.AxisLabel,
                Minimum = yAxis?.Minimum.CurrentValue ?? 0,
                Maximum = yAxis?.Maximum.CurrentValue ?? 0,
                MinimumText = yAxis?.Minimum.FormattedValueWithUnits ?? string.Empty,
                MaximumText = yAxis?.Maximum.FormattedValueWithUnits ?? string.Empty,
                Plots = chart.ChartPlotViewModels.Cast<PlotViewModel>()
                    .Zip(chartData, (plot, samples) => (Plot: plot, Samples: samples.ToArray()))
                    .Where(pair => pair.Plot.Visibility == Visibility.Visible)
                    .Select(pair => new PlotReading { Pen = pair.Plot.Renderer, Samples = pair.Samples })
                    .ToList(),
            };

            // Fitting loosely, the range widens to the visible samples that lie outside it.
            var values = reading.Plots.SelectMany(plot => plot.Samples).Select(sample => sample.Value).Where(double.IsFinite).ToList();
            if (yAxis?.RangeAdjuster == RangeAdjuster.FitVisibleLoosely && values.Any())
            {
                if (values.Min() < reading.Minimum)
                {
                    reading.Minimum = values.Min();
                    reading.MinimumText = reading.Minimum.ToString("G4", CultureInfo.CurrentCulture);
                }

                if (values.Max() > reading.Maximum)
                {
                    reading.Maximum = values.Max();
                    reading.MaximumText = reading.Maximum.ToString("G4", CultureInfo.CurrentCulture);
                }
            }

            return reading;
        }

        private void DrawChart(DrawingContext drawingContext, ChartReading chart, Rect area, double timeStart, double chartLength)
        {
            drawingContext.DrawRectangle(null, new Pen(Brushes.Gray, 1), area);
            drawingContext.DrawText(Text(chart.AxisLabel), area.TopLeft);
            var maximumText = Text(chart.MaximumText);
            drawingContext.DrawText(maximumText, new Point(area.Right - maximumText.Width, area.Top));
            var minimumText = Text(chart.MinimumText);
            drawingContext.DrawText(minimumText, new Point(area.Right - minimumText.Width, area.Bottom - minimumText.Height));
            if (chartLength <= 0)
            {
                return;
            }

            var span = chart.Maximum > chart.Minimum ? chart.Maximum - chart.Minimum : 1;
            Point ToPoint(ChartSample<double, double> sample) =>
                new Point(area.Left + (sample.Index - timeStart) / chartLength * area.Width, area.Bottom - (sample.Value - chart.Minimum) / span * area.Height);

            drawingContext.PushClip(new RectangleGeometry(area));
            foreach (var plot in chart.Plots)
            {
                for (var index = 1; index < plot.Samples.Length; index++)
                {
                    var from = plot.Samples[index - 1];
                    var to = plot.Samples[index];
                    if (!double.IsNaN(from.Value) && !double.IsNaN(to.Value))
                    {
                        drawingContext.DrawLine(plot.Pen, ToPoint(from), ToPoint(to));
                    }
                }
            }

            drawingContext.Pop();
        }

        private FormattedText Text(string text) =>
            new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 12, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);

        private sealed class ChartReading
        {
            public string AxisLabel { get; set; }

            public double Minimum { get; set; }

            public double Maximum { get; set; }

            public string MinimumText { get; set; }

            public string MaximumText { get; set; }

            public List<PlotReading> Plots { get; set; }
        }

        private sealed class PlotReading
        {
            public Pen Pen { get; set; }

            public ChartSample<double, double>[] Samples { get; set; }
        }
    }
}
