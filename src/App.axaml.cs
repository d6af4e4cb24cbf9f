/*
 * Loads the app's XAML when it initializes, then, under a desktop lifetime, opens the main window
 * bound to a new view model before the framework finishes its setup.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using SmartProtocol5.ViewModels;
using SmartProtocol5.Views;

namespace SmartProtocol5;

public partial class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    /// <summary>
    /// Opens the main window with a new view model as its DataContext.
    /// </summary>
    public override void OnFrameworkInitializationCompleted()
    {
        // Under any other lifetime, no main window or view model is created here.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.MainWindow = new MainWindow
            {
                DataContext = new MainWindowViewModel()
            };
        }

        base.OnFrameworkInitializationCompleted();
    }
}
