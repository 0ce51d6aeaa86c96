/*
 * Runs the update check and install for the mymarket program from one window. On load it fetches
 * mymarketver.json from the configured UpdateUrl, saves it as mymarketverserver.json, and compares
 * its version with the local mymarketver.json read during construction. If the local version is
 * not older, the app exits; otherwise the update button is enabled. A click is refused while a
 * mymarket process runs; otherwise it downloads mymarket.zip, extracts it over the working
 * directory, promotes the saved server version file to the local one and starts mymarket.exe.
 * Status text goes through UpdateStatus, which marshals onto the UI thread and shows the progress
 * bar only while isDownloading is set.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MyMarketUpdater
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Stops a second click from starting a parallel download, and UpdateStatus reads it to
        /// show or hide the progress bar.
        /// </summary>
        private bool isDownloading = false;

        /// <summary>
        /// Parsed server version, null until DownloadVersionFile succeeds; the label and the
        /// comparison substitute empty text or 0.0 for null.
        /// </summary>
        private Info versionInfo;
        /// <summary>
        /// Parsed local version file; stays null when the file is missing or cannot be parsed.
        /// </summary>
        private Info localVersionInfo;

        [DataContract]
        internal class Info
        {
            [DataMember]
            internal string version;
        }

        /// <summary>
        /// Deserializes the whole string as one Info object; malformed JSON throws, and both
        /// callers catch it.
        /// </summary>
        private static Info ReadToObject(string json)
        {
            var ms = new MemoryStream(Encoding.UTF8.GetBytes(json));
            var serializer = new DataContractJsonSerializer(typeof(Info));
            var retVal = serializer.ReadObject(ms) as Info;
            ms.Close();
            return retVal;
        }

        private readonly HttpClient httpClient;
        /// <summary>
        /// Supplies every user-visible string; ResourceIR holds the Persian set that matches the fa
        /// culture set in Main.
        /// </summary>
        Resource resource = new ResourceIR();
        /// <summary>
        /// Base URL for both downloads; file names are appended by plain concatenation, so the
        /// configured value needs a trailing slash.
        /// </summary>
        string updateUrl = ConfigurationManager.AppSettings["UpdateUrl"];
        public MainForm()
        {
            InitializeComponent();


            TopMost = true;
            lblStatus.AutoSize = true;
            // With AutoSize on, MaximumSize makes the status label wrap long error messages
            // instead of growing past 500 pixels.
            lblStatus.MaximumSize = new Size(500, 300);

            this.Text = resource.AppTitle;
            // Both versions are still null here, so the labels show the format text with an empty
            // value.
            UpdateServerVersionLabel();
            UpdateLocalVersionLabel();

            this.RightToLeft = RightToLeft.Yes;
            this.RightToLeftLayout = true;

            btnUpdate.Text = resource.DownloadAndUpdate;
            httpClient = new HttpClient();
            // LoadVersionInfo contains no await, so it completes synchronously here and
            // localVersionInfo is set before Load starts the server check.
            LoadVersionInfo();
        }

        /// <summary>
        /// Runs the server check once the window handle exists, so the status updates and the
        /// queued exit take effect; in the constructor they would be dropped.
        /// </summary>
        private async void MainForm_Load(object sender, EventArgs e)
        {
            await DownloadVersionFile();

        }
        private async Task LoadVersionInfo()
        {
            try
            {
                // Resolved against the current working directory, as is every file this form reads
                // and writes.
                string localVersionPath = Path.Combine(Directory.GetCurrentDirectory(), "mymarketver.json");
                if (File.Exists(localVersionPath))
                {
                    var json = File.ReadAllText(localVersionPath);
                    localVersionInfo = ReadToObject(json);
                    UpdateLocalVersionLabel();
                }
            }
            catch (Exception)
            {
                // Handle the exception if JSON parsing fails
                UpdateLocalVersionLabel();
            }
        }

        private void UpdateLocalVersionLabel()
        {
            // The version, or empty text, fills the {0} slot of the resource format string.
            lblLocalVersion.Text = string.Format(resource.LocalVersion, localVersionInfo?.version ?? "");
        }

        private void UpdateServerVersionLabel()
        {
            lblServerVersion.Text = string.Format(resource.ServerVersion, versionInfo?.version ?? "");
        }


        private async Task DownloadVersionFile()
        {
            try
            {
                UpdateStatus(resource.DownloadingVersionInfo);
                // Any HTTP or network failure throws into the catch below, leaving the update
                // button disabled.
                var response = await httpClient.GetStringAsync(updateUrl + "mymarketver.json");


                // Kept on disk so that a successful install can promote it to the local version
                // file.
                string serverVersionPath = Path.Combine(Directory.GetCurrentDirectory(), "mymarketverserver.json");
                // Save the downloaded file
                File.WriteAllText(serverVersionPath, response);

                versionInfo = ReadToObject(response);

                UpdateServerVersionLabel();
                UpdateStatus(string.Format(resource.VersionAvailable, versionInfo.version));


                // System.Version compares numerically, component by component. For example, local
                // 1.2 against server 1.10 gives -1, so the update is offered, and a missing local
                // file counts as 0.0. A single-component value such as "3" makes the Version
                // constructor throw, and the catch reports it as an error.
                if (new Version(localVersionInfo?.version ?? "0.0").CompareTo(new Version(versionInfo?.version ?? "0.0")) >= 0)
                {
                    UpdateStatus(resource.NoUpdateAvailable);
                    btnUpdate.Enabled = false;

                    if (!this.IsHandleCreated)
                        return; // Ensure the form is fully initialized before invoking


                    // The exit is queued behind the status updates already posted, so they are
                    // processed first.
                    this.BeginInvoke(new Action(() =>
                    {
                        Application.Exit();
                    }));
                }
                else
                {
                    btnUpdate.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                UpdateStatus(string.Format(resource.ErrorDownloadingVersion, ex.Message));
            }
        }
        private bool IsMyMarketRunning()
        {
            // Matches by process name without the .exe extension; any match blocks the update.
            return Process.GetProcessesByName("mymarket").Length > 0;
        }

        private DialogResult ShowProcessRunningDialog()
        {
            return MessageBox.Show(
                resource.CloseMyMarketMessage,
                resource.MyMarketRunning,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }

        private async void btnUpdate_Click(object sender, EventArgs e)
        {
            if (isDownloading)
                return;

            if (IsMyMarketRunning())
            {
                // Either way the click ends here, and the user must close mymarket and click
                // again.
                if (ShowProcessRunningDialog() != DialogResult.OK)
                {
                    UpdateStatus(resource.UpdateCancelled);
                }
                return;
            }
            await DownloadAndExtractZip();
        }

        private async Task DownloadAndExtractZip()
        {
            string zipUrl = updateUrl + "mymarket.zip";
            string downloadPath = Path.Combine(Directory.GetCurrentDirectory(), "mymarket.zip");
            try
            {
                // Set before the first status message so the progress bar appears along with the
                // Downloading text.
                isDownloading = true;

                UpdateStatus(resource.Downloading);
                btnUpdate.Enabled = false;

                // Download the zip file
                var zipData = await httpClient.GetByteArrayAsync(zipUrl);
                // The whole archive is held in memory, then written beside the app, replacing any
                // earlier mymarket.zip.
                File.WriteAllBytes(downloadPath, zipData);

                UpdateStatus(resource.Extracting);

                // Extract the zip file
                using (var fs = new FileStream(downloadPath, FileMode.Open))
                using (var archive = new ZipArchive(fs, ZipArchiveMode.Update, false))
                {
                    // Resolves to the extension overload with overwrite on, which replaces
                    // existing files but skips the updater's own executable.
                    archive.ExtractToDirectory(Directory.GetCurrentDirectory(), true);
                }

                string serverVersionPath = Path.Combine(Directory.GetCurrentDirectory(), "mymarketverserver.json");
                string localVersionPath = Path.Combine(Directory.GetCurrentDirectory(), "mymarketver.json");

                // The server version is promoted only after extraction succeeds, so a failed
                // install keeps the old local version and the next run offers the update again.
                if (File.Exists(serverVersionPath))
                {
                    // Delete the existing file if it exists
                    if (File.Exists(localVersionPath))
                    {
                        File.Delete(localVersionPath);
                    }

                    // Move the file
                    File.Move(serverVersionPath, localVersionPath);
                }

                // Cleared before the final status message so the progress bar is hidden when that
                // message is applied.
                isDownloading = false;

                UpdateStatus(resource.ExtractionComplete);
                Process.Start("mymarket.exe");
            }
            catch (Exception ex)
            {
                UpdateStatus(string.Format(resource.ErrorDownloadingVersion, ex.Message));
                // Re-enabled so the user can retry after a failure.
                btnUpdate.Enabled = true;
            }
            finally
            {
                isDownloading = false;
            }
        }

        private void UpdateStatus(string status)
        {
            // BeginInvoke throws before the handle exists, so messages sent that early are
            // discarded.
            if (!this.IsHandleCreated)
                return; // Ensure the form is fully initialized before invoking
            // Queued to the UI thread; isDownloading is read when the delegate runs, not when it
            // is queued.
            this.BeginInvoke(new Action(() =>
            {
                lblStatus.Text = status;
                progressBar.Visible = isDownloading;
            }));
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Releases the shared client when the window closes, so no request can be sent after
            // this.
            httpClient.Dispose();
            base.OnClosing(e);
        }
    }
}
