/*
 * Renders trace views to PNG in two ways. ExportChartPngAsync builds a chart exporter from a trace
 * window or a time graph host, sizes it from the content width and the first time-graph view's
 * height, and writes the canvas the exporter requests to the caller's stream.
 * ExportWindowImageAsync instead snapshots the live trace-grid and time-graph layers into a
 * bitmap, adds a version watermark band, and saves the PNG to a path chosen in a save dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using AppKit;
using CoreGraphics;
using CoreText;

using App.Text;
using App.Windows;
using GridRows;
using GridTables;
using GridCells;
using Charts;
using TraceTargets;
using Watermarks;

using NGraphics;

namespace Desktop
{

	public static class ImageExportHelper
	{
		public async static Task ExportChartPngAsync(ChartController source, Stream outputStream)
		{
			ChartExporter exporter = null;
			ColumnSource columns = null;

			// The source's concrete type decides how the render state is made: a trace window
			// supplies its own, while a time graph host gets one built from its grid rows and its
			// time range.
			var traceWindow = source as TraceWindowController;
			if (traceWindow != null)
			{
				exporter = new ChartExporter(traceWindow.ViewModel, traceWindow.ViewModel.CreateRenderState());
				columns = traceWindow.ViewModel.GetColumns();
			}
			else
			{
				var timeGraph = source as TimeGraphHost;
				if (timeGraph != null)
				{
					var rows = timeGraph.TraceGridTable.Rows.Select(row => row.TraceRow);

					var renderState = new ChartRenderState(
						timeGraph.ViewModel,
						timeGraph.ViewModel.GetColumns(),
						rows,
						await timeGraph.ViewModel.GetTimeRangeAsync());

					exporter = new ChartExporter(timeGraph.ViewModel, renderState);
					columns = timeGraph.ViewModel.GetColumns();
				}
			}

			var width = source.Window.ContentView.Frame.Width;
			var timeGraphController = source.Window.ContentViewController.SplitView.GetTimeGraphControllers().FirstOrDefault();

			// Stays 0 when the split view holds no time-graph controller.
			double height = 0d;
			if (timeGraphController != null)
			{
				height = timeGraphController.View.Frame.Height;
			}

			var columnDisplayStates = source.TraceGridTable.GetColumnDisplayStates();

			IImageCanvas canvas = null;

			await exporter.DrawAsync(
				width,
				height,
				columns,
				columnDisplayStates,
				(canvasWidth, canvasHeight) =>
				{
					// The canvas is made at twice the requested size and scaled by 2, so the
					// exporter draws in logical units at double resolution; a 400×300 request
					// gives an 800×600 image.
					int scale = 2;
					canvas = Platforms.Current.CreateImageCanvas(new Size(canvasWidth * scale, canvasHeight * scale), 1d, true);
					canvas.Scale(scale);
					return canvas;
				},
				null);

			// Write the image to the destination stream
			canvas.GetImage().SaveAsPng(outputStream);
		}

		public async static Task ExportWindowImageAsync(TraceWindowController source)
		{
			var window = source.Window;
			var windowFrame = window.ContentView.Bounds;

			var watermarkRenderer = new WatermarkRenderer(new CTFont(StringTable.fB(), 11));

			var watermarkFormat = LocalizationResources.Strings.ImageExportWatermark;
			var version = AccountProvider.GetCurrent().GetVersion().ToString();

			var watermarkText = string.Format(watermarkFormat, version);
			var watermarkTextSize = watermarkRenderer.MeasureText(watermarkText);

			// A single-line watermark wider than the content view gets a newline after the version
			// and is measured again.
			if (watermarkTextSize.Width > window.ContentView.Bounds.Width)
			{
				watermarkText = string.Format(
					watermarkFormat,
					version + Environment.NewLine);
				watermarkTextSize = watermarkRenderer.MeasureText(watermarkText);
			}

			watermarkTextSize.Height += 6;

			// Inflate grows the frame by that height at both top and bottom, so a 500-high view
			// with a 14-high text (20 after padding) gives a 540-high bitmap.
			windowFrame.Inflate(0, watermarkTextSize.Height);

			// The global state is saved before the bitmap context becomes current and restored
			// afterwards, which puts the previous current context back.
			NSGraphicsContext.GlobalSaveGraphicsState();
			WatermarkRenderer.SetRendering(true);

			var bitmapRep = new NSBitmapImageRep(
				IntPtr.Zero,
				(int)windowFrame.Width,
				(int)windowFrame.Height,
				8,
				4,
				true,
				false,
				NSColorSpace.DeviceRGB,
				NSBitmapFormat.AlphaFirst,
				0,
				0);

			var ctx = NSGraphicsContext.FromBitmap(bitmapRep);

			NSGraphicsContext.CurrentContext = ctx;

			var gfx = ctx.GraphicsPort;

			gfx.SetFillColor(NSColor.FromHsba(0, 0, 0.94f, 1).CGColor);
			gfx.FillRect(windowFrame);

			// Flips the y axis, mapping y to (view height + band height) − y, which is 520 − y in
			// the example above.
			gfx.ConcatCTM(new CGAffineTransform(1, 0, 0, -1, 0,  window.ContentView.Bounds.Height + watermarkTextSize.Height));
			// Layer rendering needs a backing layer, so WantsLayer is set first.
			window.ContentView.TraceGrid.WantsLayer = true;
			window.ContentView.TraceGrid.Layer.RenderInContext(gfx);

			// RestoreState undoes the shift that places the time graph below the grid, so the
			// watermark is drawn in the unshifted flipped space.
			gfx.SaveState();
			gfx.TranslateCTM(0, window.ContentView.TraceGrid.Frame.Bottom);
			window.ContentView.TimeGraphHolder.WantsLayer = true;
			window.ContentView.TimeGraphHolder.Layer.RenderInContext(gfx);
			gfx.RestoreState();

			// Render watermark with version number
			watermarkRenderer.DrawText(
				gfx,
				watermarkText,
				windowFrame.Width / 2 - watermarkTextSize.Width / 2,
				windowFrame.Height - watermarkTextSize.Height * 2,
				watermarkTextSize.Height / 2 + 3,
				WatermarkColor.ToCGColor(ColorPalette.GetWatermarkColor()));

			WatermarkRenderer.SetRendering(false);
			NSGraphicsContext.GlobalRestoreGraphicsState();

			// The PNG is encoded before the dialog opens, so cancelling simply discards it.
			var imageData = bitmapRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.Png, null);

			try
			{
				var fileToSavePath = await new SaveFileDialog(
					LocalizationResources.Strings.ImageExportDialogTitle,
					source.ViewModel.TargetHost.PreferredName,
					new[] { StringTable.Fz() }).GetFilePathAsync();

				imageData.Save(fileToSavePath, true);
			}
			catch (OperationCanceledException) // User clicked Cancel
			{
			}
		}
	}
}
