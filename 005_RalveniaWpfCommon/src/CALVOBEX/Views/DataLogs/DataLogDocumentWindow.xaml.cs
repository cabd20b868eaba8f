/*
 * Zooms the data-log plot's X axis to a range the user drags out with the left button, while Ctrl
 * is held or range-selection mode is on. The three mouse handlers share startX. Mouse down stores
 * the drag start in data coordinates, mouse move stretches the range-selection annotation between
 * that start and the pointer, and mouse up copies the annotation's bounds to the X axis and ends
 * the drag.
 */
#nullable enable
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs;
using System;
using System.Windows.Data;
using System.Windows.Input;
using ActiproSoftware.Windows.Extensions;
using OxyPlot;
using OxyPlot.Annotations;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.DataLogs
{
	public partial class DataLogDocumentWindow
	{
		public DataLogDocumentWindow(DataLogDocumentData data)
			: this()
		{
			Data = data;
			// NaN means no drag is in progress, so the move and up handlers do nothing until mouse
			// down sets it.
			startX = double.NaN;
			data.PlotModel.MouseDown += PlotModel_MouseDown;
			data.PlotModel.MouseMove += PlotModel_MouseMove;
			data.PlotModel.MouseUp += PlotModel_MouseUp;

			Data.DataTypeDisplayChanged = OnDataTypeDisplayChanged;
		}

		private void PlotModel_MouseDown (object? sender, OxyMouseDownEventArgs e)
		{
			if (Data is not null)
			{
				bool isRangeSelect = Keyboard.IsKeyDown(Key.LeftCtrl) ||
									 Keyboard.IsKeyDown(Key.RightCtrl) ||
									 Data.InteractionMode == DataLogInteractionMode.RangeSelection;

				if ((e.ChangedButton == OxyMouseButton.Left) && isRangeSelect)
				{
					var rangeSelect = Data.RangeSelectionAnnotation;
					startX = rangeSelect.InverseTransform(e.Position).X;
					rangeSelect.MinimumX = startX;
					rangeSelect.MaximumX = startX;
					Data.PlotModel.InvalidatePlot(true);
					e.Handled = true;
				}
			}
		}

		private void PlotModel_MouseMove (object? sender, OxyMouseEventArgs e)
		{
			if (!double.IsNaN(startX))
			{
				var rangeSelect = Data!.RangeSelectionAnnotation;
				var x = rangeSelect.InverseTransform(e.Position).X;
				// Min and Max keep the bounds ordered whatever the drag direction: a start of 5
				// and a pointer at 2 give 2 to 5.
				rangeSelect.MinimumX = Math.Min(x, startX);
				rangeSelect.MaximumX = Math.Max(x, startX);
				Data.PlotModel.InvalidatePlot(true);
				e.Handled = true;
			}
		}

		private void PlotModel_MouseUp (object? sender, OxyMouseEventArgs e)
		{
			if (!double.IsNaN(startX))
			{
				startX = double.NaN;
				var rangeSelect = Data!.RangeSelectionAnnotation;
				var xAxis = Data.XAxis;
				xAxis.Minimum = rangeSelect.MinimumX;
				xAxis.Maximum = rangeSelect.MaximumX;
				// Collapsing the annotation to zero width hides it once the zoom is applied.
				rangeSelect.MaximumX = rangeSelect.MinimumX = 0;

				// Resetting the axes makes the new Minimum and Maximum the visible range.
				Data.PlotModel.ResetAllAxes();
				Data.PlotModel.InvalidatePlot(true);
				e.Handled = true;
			}
		}

		public DataLogDocumentWindow() => this.InitializeComponent();

		private DataLogDocumentData? Data
		{
			get => (DataLogDocumentData?)DataContext;
			set
			{
				DataContext = value;
				this.BindToProperty(FileNameProperty, value, nameof(DataLogDocumentData.FileName), BindingMode.OneWay);
				this.BindToProperty(TitleProperty, value, nameof(DataLogDocumentData.Title), BindingMode.OneWay);
			}
		}

		private void OnDataTypeDisplayChanged (DataTypeItem item)
		{
			this.plotView.InvalidatePlot(true);
		}

		private double startX;
	}
}
