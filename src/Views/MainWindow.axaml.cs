/*
 * Loads the window's markup, then asks its view model to check the serial port whenever the port
 * selection changes.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using SmartProtocol5.ViewModels;

namespace SmartProtocol5.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // If DataContext is not that view model, the check is skipped.
            ComPortComboBox.SelectionChanged += (s, e) =>
            {
                (DataContext as MainWindowViewModel)?.CheckSerialPortCommand();
            };
        }
    }
}
