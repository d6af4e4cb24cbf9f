using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Dialogs;
using Avalonia.Headless;
using System.Reflection;
using System.Runtime.Versioning;

[assembly: AvaloniaTestApplication(typeof(SmartProtocol5.Tests.TestApp))]

namespace SmartProtocol5.Tests;

/// <summary>
/// Runs the program's own App on Avalonia's headless platform with the desktop lifetime the
/// program starts with, so that App opens its main window and view model as it does for a user,
/// and with Avalonia's own file dialogs, which the program shows on a Linux desktop.
/// The headless session sets up the app without a lifetime and has no public way to give it one,
/// so the lifetime that SetupWithLifetime would store is put into the builder's field.
/// </summary>
public static class TestApp
{
    [SupportedOSPlatform("linux")]
    public static AppBuilder BuildAvaloniaApp()
    {
        var builder = AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions()).UseManagedSystemDialogs();
        typeof(AppBuilder).GetField("_lifetime", BindingFlags.NonPublic | BindingFlags.Instance)!
            .SetValue(builder, new ClassicDesktopStyleApplicationLifetime());
        return builder;
    }
}
