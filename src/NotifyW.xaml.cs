/*
 * Shows a short notice window with a message and a status symbol coloured by message type, placed
 * at the bottom of the screen's work area. The constructor is private, so ShowMessage is the only
 * way to open one, and the window closes itself when its storyboard completes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Globalization;
using System.Windows.Controls;

namespace TrayApp
{
    /// <summary>
    /// Логика взаимодействия для NotifyW.xaml
    /// </summary>
    public partial class NotifyW : Window
    {
        public static void ShowMessage(String text, MessageBoxImage type)
        {
            var notice = new NotifyW(text, type);
            notice.Show();
        }

        private NotifyW(String message, MessageBoxImage type)
        {
            this.InitializeComponent();
            this.mess.Text = message;
            // Types other than Error and Information leave the symbol's colour unchanged.
            switch (type)
            {
                case MessageBoxImage.Error:
                    this.statusSymbole.Foreground = Brushes.Red;
                    break;
                case MessageBoxImage.Information:
                    this.statusSymbole.Foreground = Brushes.Green;
                    break;
            }
            var screen = SystemParameters.WorkArea;
            // Uses the Width and Height set by InitializeComponent. When the installed UI
            // culture's LCID is 1037 the notice goes at the left edge; otherwise it sits flush
            // with the right edge.
            Left = (CultureInfo.InstalledUICulture.LCID == 1037) ? 0 : (screen.Right - this.Width);
            Top = screen.Bottom - this.Height;
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
