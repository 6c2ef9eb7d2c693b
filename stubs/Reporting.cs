// Stand-in for the report engine that DanfeInterop drives (the Telerik.Reporting, .Drawing and
// .Processing namespaces), which cannot be had here. It holds only the members the project calls:
// a report is a document name, page settings and the text lines the DANFE generator stand-in lays
// out, and ReportProcessor.PrintReport prints those lines with System.Drawing.Printing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using Telerik.Reporting.Drawing;

namespace Telerik.Reporting
{
    public class InstanceReportSource
    {
        public Report ReportDocument { get; set; }
    }

    public class Report
    {
        public string DocumentName { get; set; }
        public PageSettings PageSettings { get; } = new PageSettings();
        public List<string> Lines { get; } = new List<string>();
    }

    public class PageSettings
    {
        public SizeU PaperSize { get; set; } = new SizeU(Unit.Mm(80), Unit.Mm(297));
        public MarginsU Margins { get; set; }
    }
}

namespace Telerik.Reporting.Drawing
{
    public struct Unit
    {
        public double Millimeters { get; private set; }

        public static Unit Mm(double value)
        {
            return new Unit { Millimeters = value };
        }

        /// <summary>
        /// The length in hundredths of an inch, the unit of System.Drawing.Printing.
        /// </summary>
        public int Hundredths => (int)System.Math.Round(Millimeters / 25.4 * 100);
    }

    public struct SizeU
    {
        public SizeU(Unit width, Unit height)
        {
            Width = width;
            Height = height;
        }

        public Unit Width { get; }
        public Unit Height { get; }
    }

    public struct MarginsU
    {
        public MarginsU(Unit left, Unit right, Unit top, Unit bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public Unit Left { get; }
        public Unit Right { get; }
        public Unit Top { get; }
        public Unit Bottom { get; }
    }
}

namespace Telerik.Reporting.Processing
{
    public class ReportProcessor
    {
        public PrintController PrintController { get; set; }

        /// <summary>
        /// Draws the report's lines on the given printer, on its paper size and within its
        /// margins, going on to a new page when one is full.
        /// </summary>
        public void PrintReport(InstanceReportSource source, PrinterSettings printerSettings)
        {
            var report = source.ReportDocument;
            var settings = report.PageSettings;
            using (var document = new PrintDocument())
            using (var font = new Font(FontFamily.GenericMonospace, 7))
            {
                document.PrinterSettings = printerSettings;
                document.DocumentName = report.DocumentName;
                if (PrintController != null)
                    document.PrintController = PrintController;
                document.DefaultPageSettings.PaperSize = new PaperSize("Custom", settings.PaperSize.Width.Hundredths, settings.PaperSize.Height.Hundredths);
                document.DefaultPageSettings.Margins = new Margins(settings.Margins.Left.Hundredths, settings.Margins.Right.Hundredths, settings.Margins.Top.Hundredths, settings.Margins.Bottom.Hundredths);

                var next = 0;
                document.PrintPage += (sender, e) =>
                {
                    // Mono's libgdiplus draws text on a printer page 100/72 times too large, its
                    // place included; this scale undoes that.
                    if (Type.GetType("Mono.Runtime") != null)
                        e.Graphics.ScaleTransform(0.72f, 0.72f);
                    var height = font.GetHeight(e.Graphics);
                    float top = e.MarginBounds.Top;
                    // A page holds at least one line, so a page too small for any still ends.
                    while (next < report.Lines.Count && (top == e.MarginBounds.Top || top + height <= e.MarginBounds.Bottom))
                    {
                        e.Graphics.DrawString(report.Lines[next++], font, Brushes.Black, e.MarginBounds.Left, top);
                        top += height;
                    }
                    e.HasMorePages = next < report.Lines.Count;
                };
                document.Print();
            }
        }
    }
}
