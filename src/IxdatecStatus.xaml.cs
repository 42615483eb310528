/*
 * Window that uploads the first file on the clipboard and shows a link to it. The constructor
 * checks the clipboard and starts Upload on a background task. It then attaches UpdateDisplay to
 * run on the UI thread once that task ends. Upload stores the view link in url, which
 * UpdateDisplay and both click handlers read.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;

namespace TrayApp
{
    /// <summary>
    /// Interaction logic for IxdatecStatus.xaml
    /// </summary>
    public partial class IxdatecStatus : Window
    {
        string url;
        public IxdatecStatus()
        {
            if (!Clipboard.ContainsFileDropList())
            {
                MessageBox.Show("לא הועתק קובץ. \n להעלאת קובץ העתיקו אותו קודם ואח\"כ לחצו על שליחה", "העלאת קובץ", MessageBoxButton.OK);
                this.Close();
            }
            else
            {
                // Only the first file of a multi-file copy is uploaded.
                var fileName = Clipboard.GetFileDropList()[0];

                if (!File.Exists(fileName))
                {
                    MessageBox.Show(string.Format("הקובץ {0} איננו זמין.", fileName), "העלאת קובץ", MessageBoxButton.OK);
                    this.Close();
                    return;
                }

                InitializeComponent();
                this.fileName.Text = fileName;
                var task = Task.Factory.StartNew(() => this.Upload(fileName));
                // The continuation runs on the UI synchronization context because it touches
                // controls. It starts only after Upload has finished, so url is already set when
                // the upload succeeded.
                task.ContinueWith(
                   t => this.UpdateDisplay(t),
                   TaskScheduler.FromCurrentSynchronizationContext());
                this.Show();
            }
        }

        void Upload(string file)
        {
            var upload = new FileIxdatec(new System.IO.FileInfo(file));
            // A refused upload faults the task too.
            if (!upload.UploadChunk())
                throw new IOException("The site refused the upload.");
            // The site setting is joined directly to file/, so it needs its trailing slash. Site S
            // and keyFile K give S followed by file/K/view.
            url = string.Format("{0}file/{1}/view", Properties.Settings.Default.UploadSite, upload.keyFile);
        }


        void UpdateDisplay(Task t)
        {
            // An exception from either request, or a refused upload, lands here as one generic
            // message, and the window closes.
            if (t.IsCanceled || t.IsFaulted)
            {
                MessageBox.Show("אירעה שגיאה.");
                this.Close();
            }
            else
            {
                progress.Visibility = System.Windows.Visibility.Collapsed;
                linkToView.Text = url;
                result.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void hyper_Click(object sender, RoutedEventArgs e)
        {
            // Opens the link with the system's default handler for it.
            System.Diagnostics.Process.Start(url);
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(url);
        }
    }
}
