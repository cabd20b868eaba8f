using System;
using System.Linq;
using OxyPlot;
using OxyPlot.Series;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs
{
    /// <summary>
    /// Mouse manipulator for the "all values" mode of the data log plot: while the button is
    /// held it reads, for every visible line series, the sample nearest the mouse position and
    /// reports it with the series' group name (the data type description). The tracker shows the
    /// sample of the series closest to the mouse.
    /// </summary>
    public class GraphTrackerManipulator : MouseManipulator
    {
        private readonly ILanguageService languageService;
        private readonly Action<string, double> updateSelectedValue;

        public GraphTrackerManipulator(ILanguageService languageService, IPlotView plotView, Action<string, double> updateSelectedValue)
            : base(plotView)
        {
            this.languageService = languageService;
            this.updateSelectedValue = updateSelectedValue;
        }

        public override void Started(OxyMouseEventArgs e)
        {
            base.Started(e);
            Delta(e);
        }

        public override void Delta(OxyMouseEventArgs e)
        {
            base.Delta(e);
            e.Handled = true;

            var model = PlotView.ActualModel;
            if (model == null)
                return;

            TrackerHitResult closest = null;
            foreach (var series in model.Series.OfType<LineSeries>().Where(s => s.IsVisible))
            {
                var hit = series.GetNearestPoint(e.Position, false);
                if (hit == null)
                    continue;

                updateSelectedValue(series.SeriesGroupName, hit.DataPoint.Y);
                if (closest == null || hit.Position.DistanceTo(e.Position) < closest.Position.DistanceTo(e.Position))
                    closest = hit;
            }

            if (closest != null)
                PlotView.ShowTracker(closest);
        }

        public override void Completed(OxyMouseEventArgs e)
        {
            base.Completed(e);
            e.Handled = true;
            PlotView.HideTracker();
        }
    }
}
