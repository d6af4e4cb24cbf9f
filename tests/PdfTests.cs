/*
 * Checks the report output in two ways. The first test fills the report through the view model,
 * saves the PDF through the save dialog to a temporary path containing spaces, extracts the words
 * of every page with PdfPig, and looks for each expected phrase in the joined text. The second
 * test builds a MeasurementDataAggregate directly and checks ResultValidator's verdict for each
 * pair against budgets set right at the boundary.
 */
using Avalonia.Headless.XUnit;
using SmartProtocol5.Models;
using SmartProtocol5.Utils;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UglyToad.PdfPig;
using Xunit;

namespace SmartProtocol5.Tests;

public class PdfTests
{
    [AvaloniaFact]
    public async Task TheReportHoldsTheFieldsReadingsAndVerdicts()
    {
        var (window, vm) = User.OpenMainWindow();
        User.FillReport(vm);
        // Budget at 1310 nm: 1.2345 km x 0.35 dB/km + 2 x 0.1 + 3 x 0.2 + 4 x 0.3 dB = 2.432 dB.
        vm.SortedDataForward.Add(new Measurement { Cable = 1, Fiber = 1, Wavelength = 1310, Value = -2.41 });
        vm.SortedDataBack.Add(new Measurement { Cable = 1, Fiber = 1, Wavelength = 1310, Value = -2.43 });
        vm.SortedDataForward.Add(new Measurement { Cable = 1, Fiber = 2, Wavelength = 1310, Value = -2.44 });
        // Pair 2 is judged on its forward reading alone: 2.44 is over the 2.432 dB budget and
        // fails, while 2.41 and 2.43 pass.
        vm.SortedDataBack.Add(Measurement.Empty());
        var path = Path.Combine(Path.GetTempPath(), $"route report {Guid.NewGuid()}.pdf");

        var saving = vm.SavePdfReportCommand(null!);
        User.ChooseFile(window, path);
        await saving;
        string text;
        using (var pdf = PdfDocument.Open(path))
        {
            // Words are joined by single spaces, so each phrase only has to appear as consecutive
            // words, whatever the layout's spacing.
            text = string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
        }
        File.Delete(path);

        // "2 1310 -2.44 FAIL" is found only if the placeholder's cells add no words between the
        // value and the verdict.
        foreach (var expected in new[] { "Operator", "Company", "2026-11-30", "Trace", "Route", "Place A", "Place B", "1234.5 meters",
            "0.1 dB/splice", "0.2 dB/connector", "0.3 dB/device",
            "3.5 dB/km 1.5 dB/km 0.35 dB/km 0.3 dB/km 0.25 dB/km 0.28 dB/km",
            "1 1310 -2.41 1310 -2.43 PASS", "2 1310 -2.44 FAIL", "Notes: Notes text" })
        {
            Assert.Contains(expected, text);
        }
    }

    [Fact]
    public void EachPairIsJudgedAgainstTheLossBudget()
    {
        // Cable and fiber are left at zero because the verdict depends only on wavelength and
        // value.
        static Measurement At(int wavelength, double value) => new Measurement { Wavelength = wavelength, Value = value };
        var report = new MeasurementDataAggregate
        {
            FiberLength = 1000,
            FiberSplices = 1,
            FiberSpliceLoss = 0.1,
            FiberConnectors = 2,
            FiberConnectorLoss = 0.2,
            FiberPassive = 3,
            FiberPassiveLoss = 0.3,
            Attenuations = new AttenuationPerWavelength
            {
                Wavelength850 = 3, Wavelength1300 = 1.3, Wavelength1310 = 0.5, Wavelength1490 = 0.4, Wavelength1550 = 0.25, Wavelength1625 = 0.35
            }
        };
        // Budget: 1 km x coefficient + 0.1 + 0.4 + 0.9 = coefficient + 1.4 dB; with no coefficient, 1.4 dB.
        var pairs = new (Measurement Forward, Measurement Back, string Verdict)[]
        {
            (At(850, -4.4), At(850, -4.4), "PASS"),
            (At(1300, -2.7), At(1300, -2.71), "FAIL"),
            (At(1310, -1.9), Measurement.Empty(), "PASS"),
            (Measurement.Empty(), At(1490, -1.81), "FAIL"),
            (At(1550, -1.65), At(1550, 1.66), "FAIL"),
            (At(1625, -1.75), At(1625, -1.75), "PASS"),
            (At(1383, -1.4), At(1383, -1.41), "FAIL"),
        };
        // For 850 nm the budget is 3 + 1.4 = 4.4, so -4.4 passes only because of the tolerance.
        // For 1300 nm the budget is 2.7, so -2.71 fails. For 1550 nm the budget is 1.65, and +1.66
        // fails because |Value| is used. 1383 nm has no coefficient, so its budget is 1.4 and
        // -1.41 fails.
        report.SortedDataForward.AddRange(pairs.Select(p => p.Forward));
        report.SortedDataBack.AddRange(pairs.Select(p => p.Back));

        // The verdicts come back in pair order.
        Assert.Equal(pairs.Select(p => p.Verdict), ResultValidator.ValidateMeasurementResults(report));
    }
}
