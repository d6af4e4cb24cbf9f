/*
 * Saves a filled report to a temporary OXM file through the window's save dialog, opens that file
 * into a new view model through the open dialog, and compares every report field and all three
 * reading lists. Each command returns a task that waits on its dialog, so the command is started
 * first, the dialog is answered with User.ChooseFile, and only then is the task awaited.
 */
using Avalonia.Headless.XUnit;
using SmartProtocol5.Models;
using SmartProtocol5.ViewModels;
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace SmartProtocol5.Tests;

public class OxmTests
{
    /// <summary>
    /// Everything an OXM file holds, as the view model shows it.
    /// </summary>
    private static object Report(MainWindowViewModel m) => new
    {
        m.ReportDate, m.ReportOperator, m.ReportCompany, m.ReportNotes, m.RouteTrace, m.RouteRoute, m.RouteFrom, m.RouteTo,
        m.FiberLength, m.FiberSplices, m.FiberConnectors, m.FiberPassive, m.FiberSpliceLoss, m.FiberConnectorLoss, m.FiberPassiveLoss,
        m.Attenuations, m.UnsortedData, m.SortedDataForward, m.SortedDataBack
    };

    [AvaloniaFact]
    public async Task OpeningASavedOxmRestoresTheReport()
    {
        var (window, vm) = User.OpenMainWindow();
        User.FillReport(vm);
        // There is one reading in each list, and a placeholder sits on the back side, so the round
        // trip must also keep IsEmpty.
        vm.UnsortedData.Add(new Measurement { Cable = 3, Fiber = 4, Wavelength = 1625, Value = -0.77 });
        vm.SortedDataForward.Add(new Measurement { Cable = 1, Fiber = 1, Wavelength = 1310, Value = -0.31 });
        vm.SortedDataBack.Add(Measurement.Empty());
        var path = Path.Combine(Path.GetTempPath(), $"report-{Guid.NewGuid()}.oxm");

        var saving = vm.SaveOxmCommand(null!);
        User.ChooseFile(window, path);
        await saving;
        // Every value compared on this view model comes from the file alone.
        var fresh = new MainWindowViewModel();
        var opening = fresh.LoadOxmCommand(null!);
        // The file now exists, so ChooseFile types the path into the location box and presses
        // Enter instead of typing a file name and clicking OK.
        User.ChooseFile(window, path);
        await opening;
        File.Delete(path);

        // With strict set, members found on only one side also fail the comparison.
        Assert.Equivalent(Report(vm), Report(fresh), strict: true);
        Assert.True(fresh.SortedDataBack[0].IsEmpty);
    }
}
