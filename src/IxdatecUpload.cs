/*
 * A WPF window whose constructor loads its markup-defined layout; its Pause, Cancel and Close
 * event handlers have empty bodies.
 */
using System.Windows;
using System.Windows.Controls;

namespace TrayApp
{
    public partial class IxdatecUpload : Window
    {
        public IxdatecUpload()
        {
            // Builds the markup's controls and attaches their events, so it must run before any
            // control is used.
            InitializeComponent();
        }

        private void Pause(object sender, RoutedEventArgs e) { }
        private void Cancel(object sender, RoutedEventArgs e) { }
        private void Close(object sender, RoutedEventArgs e) { }
    }
}
