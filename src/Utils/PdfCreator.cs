/*
 * Builds a PDF measurement report from a MeasurementDataAggregate using iText. The constructor
 * stores the data and computes the validation verdicts once. CreatePdfReport then writes a title,
 * four parameter tables, a results table and the notes to the given path. Verdicts are matched to
 * forward and backward result rows by position, so ResultValidator must return them in the same
 * order as the sorted data. Any existing file at the path is deleted first, and the whole document
 * is written when the using block disposes it.
 */
using iText.IO.Font.Constants;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using SmartProtocol5.Models;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SmartProtocol5.Utils
{
    class PdfCreator
    {
        /// <summary>
        /// Source of every value printed in the report; it is only assigned in the constructor.
        /// </summary>
        public MeasurementDataAggregate ReportData { get; private set; }
        /// <summary>
        /// One verdict string per results row, computed at construction. If ReportData's contents
        /// change afterwards, these verdicts are not recomputed.
        /// </summary>
        public List<string> Validation { get; private set; }

        public PdfCreator(MeasurementDataAggregate reportData)
        {
            ReportData = reportData;
            Validation = ResultValidator.ValidateMeasurementResults(reportData);
        }

        public void CreatePdfReport(string filePath)
        {
            // Check if the file exists and delete it
            if (File.Exists(filePath))
            {
                // Deleting first means PdfWriter always starts from an empty file. If the file is
                // locked, File.Delete throws before any PDF work begins.
                File.Delete(filePath);
            }

            // The Document wraps a PdfDocument, which wraps the PdfWriter. Disposing the Document
            // at the end of the block closes all three and finishes the file on disk.
            using (Document document = new Document(new PdfDocument(new PdfWriter(filePath))))
            {
                // All elements without their own font use this one. The title and the verdict
                // cells override it with bold Helvetica.
                document.SetFont(PdfFontFactory.CreateFont(StandardFonts.HELVETICA)); // Set a default professional font

                document.Add(new Paragraph("Trace Measurement Report").SetFontSize(16).SetTextAlignment(TextAlignment.CENTER).SetFont(PdfFontFactory.CreateFont(StandardFonts.HELVETICA_BOLD)));

                // Report information
                document.Add(new Paragraph("Report information:"));

                Table reportTable = new Table(2);
                // The width is the default page size minus the document margins, so the table
                // spans the full text width. Every table below repeats this expression.
                reportTable.SetWidth(document.GetPageEffectiveArea(document.GetPdfDocument().GetDefaultPageSize()).GetWidth());

                // Cells fill a two-column table left to right and wrap every second cell, so each
                // label must be followed directly by its value.
                reportTable.AddCell(new Cell(1, 1).Add(new Paragraph("Operator")));
                reportTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.ReportOperator)));
                reportTable.AddCell(new Cell(1, 1).Add(new Paragraph("Company")));
                reportTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.ReportCompany)));
                reportTable.AddCell(new Cell(1, 1).Add(new Paragraph("Date")));
                // A null ReportDate prints N/A. Otherwise only the date part is printed, as
                // year-month-day.
                reportTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.ReportDate?.DateTime.ToString("yyyy-MM-dd") ?? "N/A")));

                document.Add(reportTable);

                // Trace information
                document.Add(new Paragraph("Trace information:"));

                Table traceTable = new Table(2);
                traceTable.SetWidth(document.GetPageEffectiveArea(document.GetPdfDocument().GetDefaultPageSize()).GetWidth());

                traceTable.AddCell(new Cell(1, 1).Add(new Paragraph("Trace")));
                traceTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.RouteTrace)));
                traceTable.AddCell(new Cell(1, 1).Add(new Paragraph("Route")));
                traceTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.RouteRoute)));
                traceTable.AddCell(new Cell(1, 1).Add(new Paragraph("From place A")));
                traceTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.RouteFrom)));
                traceTable.AddCell(new Cell(1, 1).Add(new Paragraph("To place B")));
                traceTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.RouteTo)));

                document.Add(traceTable);

                // Fiber parameters
                document.Add(new Paragraph("Fiber parameters:"));

                // The first row uses all four columns: the length label plus a value cell spanning
                // three. Each later row holds two label/value pairs.
                Table fiberTable = new Table(4);
                fiberTable.SetWidth(document.GetPageEffectiveArea(document.GetPdfDocument().GetDefaultPageSize()).GetWidth());

                fiberTable.AddCell(new Cell(1, 1).Add(new Paragraph("Fiber length")));
                // Numbers use ToString with the current culture, so the decimal separator follows
                // the machine's settings.
                fiberTable.AddCell(new Cell(1, 3).Add(new Paragraph(ReportData.FiberLength.ToString() + " meters")));

                fiberTable.AddCell(new Cell(1, 1).Add(new Paragraph("Fiber splices")));
                fiberTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.FiberSplices.ToString())));
                fiberTable.AddCell(new Cell(1, 1).Add(new Paragraph("Fiber splice loss")));
                fiberTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.FiberSpliceLoss.ToString() + " dB/splice")));

                fiberTable.AddCell(new Cell(1, 1).Add(new Paragraph("Fiber connectors")));
                fiberTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.FiberConnectors.ToString())));
                fiberTable.AddCell(new Cell(1, 1).Add(new Paragraph("Fiber connector loss")));
                fiberTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.FiberConnectorLoss.ToString() + " dB/connector")));

                fiberTable.AddCell(new Cell(1, 1).Add(new Paragraph("Fiber passive devices")));
                fiberTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.FiberPassive.ToString())));
                fiberTable.AddCell(new Cell(1, 1).Add(new Paragraph("Fiber passive device loss")));
                fiberTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.FiberPassiveLoss.ToString() + " dB/device")));

                document.Add(fiberTable);

                // Fiber attenuation coefficients
                document.Add(new Paragraph("Fiber attenuation:"));

                // The six header cells fill the first row, and the six values fill the second in
                // the same wavelength order.
                Table attenuationTable = new Table(6);
                attenuationTable.SetWidth(document.GetPageEffectiveArea(document.GetPdfDocument().GetDefaultPageSize()).GetWidth());

                attenuationTable.AddCell(new Cell(1, 1).Add(new Paragraph("850 nm")));
                attenuationTable.AddCell(new Cell(1, 1).Add(new Paragraph("1300 nm")));
                attenuationTable.AddCell(new Cell(1, 1).Add(new Paragraph("1310 nm")));
                attenuationTable.AddCell(new Cell(1, 1).Add(new Paragraph("1490 nm")));
                attenuationTable.AddCell(new Cell(1, 1).Add(new Paragraph("1550 nm")));
                attenuationTable.AddCell(new Cell(1, 1).Add(new Paragraph("1625 nm")));
                // A coefficient of zero is treated as unset and printed as an empty cell instead
                // of "0 dB/km".
                attenuationTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.Attenuations.Wavelength850 != 0 ? ReportData.Attenuations.Wavelength850.ToString() + " dB/km" : "")));
                attenuationTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.Attenuations.Wavelength1300 != 0 ? ReportData.Attenuations.Wavelength1300.ToString() + " dB/km" : "")));
                attenuationTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.Attenuations.Wavelength1310 != 0 ? ReportData.Attenuations.Wavelength1310.ToString() + " dB/km" : "")));
                attenuationTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.Attenuations.Wavelength1490 != 0 ? ReportData.Attenuations.Wavelength1490.ToString() + " dB/km" : "")));
                attenuationTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.Attenuations.Wavelength1550 != 0 ? ReportData.Attenuations.Wavelength1550.ToString() + " dB/km" : "")));
                attenuationTable.AddCell(new Cell(1, 1).Add(new Paragraph(ReportData.Attenuations.Wavelength1625 != 0 ? ReportData.Attenuations.Wavelength1625.ToString() + " dB/km" : "")));

                document.Add(attenuationTable);

                // Add results table
                document.Add(new Paragraph("Results:"));

                // The first header row is also six cells wide: 1 blank + 2 spanned + 2 spanned + 1
                // blank.
                Table resultTable = new Table(6);
                resultTable.SetWidth(document.GetPageEffectiveArea(document.GetPdfDocument().GetDefaultPageSize()).GetWidth());

                resultTable.AddCell(new Cell(1, 1).Add(new Paragraph("")));
                resultTable.AddCell(new Cell(1, 2).Add(new Paragraph("A > B")));
                resultTable.AddCell(new Cell(1, 2).Add(new Paragraph("B > A")));
                resultTable.AddCell(new Cell(1, 1).Add(new Paragraph("")));

                resultTable.AddCell(new Cell(1, 1).Add(new Paragraph("Fiber")));
                resultTable.AddCell(new Cell(1, 1).Add(new Paragraph("Wavelength")));
                resultTable.AddCell(new Cell(1, 1).Add(new Paragraph("Value")));
                resultTable.AddCell(new Cell(1, 1).Add(new Paragraph("Wavelength")));
                resultTable.AddCell(new Cell(1, 1).Add(new Paragraph("Value")));
                resultTable.AddCell(new Cell(1, 1).Add(new Paragraph("Validation")));

                int i = 0;
                // Zip stops at the shortest of the three sequences. For example, 8 forward
                // results, 7 backward results and 8 verdicts produce 7 rows, and the extra items
                // are silently dropped.
                foreach (var (dataF, dataB, verdict) in ReportData.SortedDataForward.Zip(ReportData.SortedDataBack, (a, b) => (a, b)).Zip(Validation, (a, b) => (a.a, a.b, b)))
                {
                    // The pre-increment numbers the rows from 1.
                    resultTable.AddCell(new Cell(1, 1).Add(new Paragraph((++i).ToString())));
                    resultTable.AddCell(new Cell(1, 1).Add(new Paragraph(dataF.Wavelength != 0 ? dataF.Wavelength.ToString() : "")));
                    // Values are shown with two decimals, so 0.4567 prints as "0.46". An exact
                    // zero is shown blank, just like a missing reading.
                    resultTable.AddCell(new Cell(1, 1).Add(new Paragraph(dataF.Value != 0 ? dataF.Value.ToString("0.00") : "")));
                    resultTable.AddCell(new Cell(1, 1).Add(new Paragraph(dataB.Wavelength != 0 ? dataB.Wavelength.ToString() : "")));
                    resultTable.AddCell(new Cell(1, 1).Add(new Paragraph(dataB.Value != 0 ? dataB.Value.ToString("0.00") : "")));

                    // Only the exact, case-sensitive string "PASS" gets the light green
                    // background. Every other verdict, including an empty one, is shaded light
                    // red.
                    resultTable.AddCell(new Cell(1, 1).Add(new Paragraph(verdict)).SetBackgroundColor(verdict == "PASS" ? WebColors.GetRGBColor("#F0FFF0") : WebColors.GetRGBColor("#FFE0E0")).SetFont(PdfFontFactory.CreateFont(StandardFonts.HELVETICA_BOLD)));
                }
                document.Add(resultTable);

                // The notes start on a new line after the heading. A null ReportNotes concatenates
                // as an empty string, leaving just the heading.
                document.Add(new Paragraph("Notes:\n" + ReportData.ReportNotes));
            }
        }
    }
}
