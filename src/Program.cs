using Avalonia;
using System;

namespace SmartProtocol5;

class Program
{
    /// <summary>
    /// Starts the Avalonia application with the classic desktop lifetime.
    /// </summary>
    [STAThread]
    public static void Main(string[] args) => BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .LogToTrace();
}
