/*
 * Collects the main window's controls that are not parts of a template, sets each editable kind in
 * window order, and checks that the matching view model field changes. It then checks which lists
 * and states the window shows. The asserts fix the order of the text boxes and number boxes in the
 * window, so moving one changes which field the test expects it to edit.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using System.Linq;
using Xunit;

namespace SmartProtocol5.Tests;

public class StartTests
{
    [AvaloniaFact]
    public void MainWindowEditsTheViewModel()
    {
        var (window, vm) = User.OpenMainWindow();
        // Template parts, such as the text box inside a NumericUpDown, have a TemplatedParent and
        // are left out, so only the window's own inputs are counted.
        var controls = window.GetLogicalDescendants().Where(c => c is Control { TemplatedParent: null }).Distinct().ToList();

        var textBoxes = controls.OfType<TextBox>().ToList();
        for (int i = 0; i < textBoxes.Count; i++)
        {
            textBoxes[i].Text = "text " + i;
        }
        Assert.Equal(new[] { "text 0", "text 1", "text 2", "text 3", "text 4", "text 5", "text 6" },
            new[] { vm.ReportOperator, vm.ReportCompany, vm.RouteTrace, vm.RouteRoute, vm.RouteFrom, vm.RouteTo, vm.ReportNotes });

        var numbers = controls.OfType<NumericUpDown>().ToList();
        for (int i = 0; i < numbers.Count; i++)
        {
            // The values 1 to 13 go in window order, and the integer counts are widened to double
            // in the expected array.
            numbers[i].Value = i + 1;
        }
        var a = vm.Attenuations;
        Assert.Equal(Enumerable.Range(1, 13).Select(i => (double)i),
            new[] { vm.FiberLength, vm.FiberSplices, vm.FiberConnectors, vm.FiberPassive, vm.FiberSpliceLoss, vm.FiberConnectorLoss, vm.FiberPassiveLoss,
                a.Wavelength850, a.Wavelength1300, a.Wavelength1310, a.Wavelength1490, a.Wavelength1550, a.Wavelength1625 });

        var date = new System.DateTimeOffset(2026, 12, 1, 0, 0, 0, System.TimeSpan.Zero);
        // The window holds exactly one DatePicker and one CheckBox, so Single finds them.
        controls.OfType<DatePicker>().Single().SelectedDate = date;
        Assert.Equal(date, vm.ReportDate);
        controls.OfType<CheckBox>().Single().IsChecked = true;
        Assert.True(vm.IsOldDeviceChecked);

        // The three DataGrids, in window order, show the same list instances as the view model.
        var grids = controls.OfType<DataGrid>().ToList();
        Assert.Same(vm.UnsortedData, grids[0].ItemsSource);
        Assert.Same(vm.SortedDataForward, grids[1].ItemsSource);
        Assert.Same(vm.SortedDataBack, grids[2].ItemsSource);
        Assert.Same(vm.ComPorts, controls.OfType<ComboBox>().Single().ItemsSource);
        Assert.Contains(controls.OfType<TextBlock>(), t => t.Text == vm.DeviceName);
        // The download button's enabled state follows DownloadDataEnabled.
        Assert.Equal(vm.DownloadDataEnabled, controls.OfType<Button>().First(b => (string?)b.Content == "Download measurements").IsEnabled);
        Assert.Equal(4, controls.OfType<TabItem>().Count());
    }
}
