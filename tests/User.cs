using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using SmartProtocol5.Models;
using SmartProtocol5.ViewModels;
using SmartProtocol5.Views;
using System;
using System.IO;
using System.Linq;

namespace SmartProtocol5.Tests;

/// <summary>
/// What a user does in the headless program: its main window, the file dialogs and error boxes.
/// </summary>
public static class User
{
    /// <summary>
    /// The main window that App opened at start, shown, with its view model.
    /// </summary>
    public static (MainWindow, MainWindowViewModel) OpenMainWindow()
    {
        var window = (MainWindow)((ClassicDesktopStyleApplicationLifetime)Application.Current!.ApplicationLifetime!).MainWindow!;
        window.Show();
        return (window, (MainWindowViewModel)window.DataContext!);
    }

    /// <summary>
    /// Enters every report field, as the four report tabs do.
    /// </summary>
    public static void FillReport(MainWindowViewModel vm)
    {
        vm.ReportDate = new DateTimeOffset(2026, 11, 30, 0, 0, 0, TimeSpan.FromHours(1));
        vm.ReportOperator = "Operator";
        vm.ReportCompany = "Company";
        vm.ReportNotes = "Notes text";
        vm.RouteTrace = "Trace";
        vm.RouteRoute = "Route";
        vm.RouteFrom = "Place A";
        vm.RouteTo = "Place B";
        vm.FiberLength = 1234.5;
        vm.FiberSplices = 2;
        vm.FiberConnectors = 3;
        vm.FiberPassive = 4;
        vm.FiberSpliceLoss = 0.1;
        vm.FiberConnectorLoss = 0.2;
        vm.FiberPassiveLoss = 0.3;
        vm.Attenuations = new AttenuationPerWavelength
        {
            Wavelength850 = 3.5, Wavelength1300 = 1.5, Wavelength1310 = 0.35, Wavelength1490 = 0.3, Wavelength1550 = 0.25, Wavelength1625 = 0.28
        };
    }

    /// <summary>
    /// Answers the file dialog that the window shows: to save, types the path as the file name and
    /// presses OK; to open, types the path as the location and presses Enter.
    /// </summary>
    public static void ChooseFile(Window window, string path)
    {
        Dispatcher.UIThread.RunJobs();
        var dialog = window.OwnedWindows.Single();
        var textBoxes = dialog.GetVisualDescendants().OfType<TextBox>().ToList();
        if (File.Exists(path))
        {
            var location = textBoxes.Single(t => t.Name == "Location");
            location.Text = path;
            location.Focus();
            dialog.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, null);
            Dispatcher.UIThread.RunJobs();
        }
        else
        {
            textBoxes.Single(t => string.IsNullOrEmpty(t.Name)).Text = path;
            Click(dialog, "OK");
        }
    }

    /// <summary>
    /// The message of the error box shown over the window.
    /// </summary>
    public static string? ErrorBoxMessage(Window window)
    {
        Dispatcher.UIThread.RunJobs();
        return window.GetVisualDescendants().OfType<TextBox>().Select(t => t.Text).LastOrDefault(text => !string.IsNullOrEmpty(text));
    }

    /// <summary>
    /// Clicks with the mouse the button that shows the text.
    /// </summary>
    public static void Click(Window window, string text)
    {
        window.UpdateLayout();
        var button = window.GetVisualDescendants().OfType<Button>().Single(b => b.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text?.Trim() == text));
        var center = button.TranslatePoint(new Point(button.Bounds.Width / 2, button.Bounds.Height / 2), window)!.Value;
        window.MouseDown(center, MouseButton.Left);
        window.MouseUp(center, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();
    }
}
