using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;

namespace SmartProtocol5.Tests;

/// <summary>
/// Run under stubs/meter/run with stubs/meter/memory-old.txt, whose readings carry the older
/// meter's extra field after the value and which begin with a line of column names.
/// </summary>
public class MeterTests
{
    /// <summary>
    /// Lets the UI thread run the meter threads' callbacks until the condition holds.
    /// </summary>
    private static void WaitUntil(Func<bool> condition)
    {
        var clock = Stopwatch.StartNew();
        while (!condition() && clock.Elapsed < TimeSpan.FromSeconds(10))
        {
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(50);
        }
        Assert.True(condition());
    }

    [AvaloniaFact]
    public void TheChosenPortNamesTheMeterAndDownloadReadsItsMemory()
    {
        // The port list holds the stand-in's port alone, and the window chooses it at start.
        var (window, vm) = User.OpenMainWindow();
        Assert.Equal("/dev/ttyUSB0", window.GetLogicalDescendants().OfType<ComboBox>().Single().SelectedItem);
        WaitUntil(() => vm.DeviceName != "NO DEVICE");
        Assert.Equal("POWER METER STAND-IN", vm.DeviceName);
        Assert.True(vm.DownloadDataEnabled);

        vm.LoadDataCommand(null!);
        Assert.False(vm.DownloadDataEnabled);
        WaitUntil(() => vm.DownloadDataEnabled);
        Assert.Equal(new[] { "1 1 1310 -10.01", "1 1 1550 -10.02", "1 2 1310 -10.03", "2 1 1550 -10.04" },
            vm.UnsortedData.Select(m => $"{m.Cable} {m.Fiber} {m.Wavelength} {m.Value:0.00}"));

        vm.IsOldDeviceChecked = true;
        vm.LoadDataCommand(null!);
        WaitUntil(() => vm.DownloadDataEnabled);
        Assert.Equal(new[] { -0.35, -0.28, -1.05, -0.40 }, vm.UnsortedData.Select(m => m.Value));
    }
}
