/*
 * Drives the updater's MainForm through the version check, update download, extraction and refusal
 * paths, with UpdateServer answering HTTP. Each test gets a fresh temporary folder as current
 * directory, so the updater's relative file names land there. Window messages are processed by
 * hand through Pump, and controls are read by name. Expected texts come from ResourceIR, so
 * assertions follow the resource strings rather than literal text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MyMarketUpdater;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class UpdaterTests : IDisposable
{
    private readonly Resource resource = new ResourceIR();
    private readonly string previousDirectory = Environment.CurrentDirectory;
    /// <summary>
    /// A random name under the temp path gives each test its own empty folder, which Dispose
    /// deletes with its contents.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public UpdaterTests()
    {
        Directory.CreateDirectory(folder);
        Environment.CurrentDirectory = folder;
    }

    public void Dispose()
    {
        Environment.CurrentDirectory = previousDirectory;
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Processes pending window messages every 10 ms until the condition holds or the limit passes,
    /// then returns the condition's final value. With the default 10000 ms, a condition that never
    /// holds costs ten seconds and yields false.
    /// </summary>
    private static bool Pump(Func<bool> until, int milliseconds = 10000)
    {
        var watch = Stopwatch.StartNew();
        while (!until() && watch.ElapsedMilliseconds < milliseconds)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return until();
    }

    private MainForm Open(string localVersion)
    {
        // The form reads mymarketver.json from the current directory, so the file must be written
        // before the form is created.
        File.WriteAllText("mymarketver.json", localVersion);
        var form = new MainForm();
        form.Show();
        // Waits until the first check has left its downloading state, showing either a result or
        // an error. Pump's result is ignored here, so a test needing a later state pumps again.
        Pump(() => Status(form) != "" && Status(form) != resource.DownloadingVersionInfo);
        return form;
    }

    private static string Status(Form form)
    {
        return form.Controls["lblStatus"].Text;
    }

    [Fact]
    public void StartShowsInstalledVersion()
    {
        using (var form = Open("{\"version\":\"1.0.0\"}"))
        {
            Assert.Equal(string.Format(resource.LocalVersion, "1.0.0"), form.Controls["lblLocalVersion"].Text);
        }
        // Unparseable version file content shows as an empty version instead of failing the start.
        using (var form = Open("not json"))
        {
            Assert.Equal(string.Format(resource.LocalVersion, ""), form.Controls["lblLocalVersion"].Text);
        }
    }

    [Fact]
    public void CheckShowsNewerServerVersion()
    {
        using (new UpdateServer())
        using (var form = Open("{\"version\":\"1.0.0\"}"))
        {
            Assert.True(Pump(() => form.Controls["btnUpdate"].Enabled));
            Assert.Equal(string.Format(resource.ServerVersion, "2.0.0"), form.Controls["lblServerVersion"].Text);
            Assert.Equal(string.Format(resource.VersionAvailable, "2.0.0"), Status(form));
            // The downloaded server version is kept in mymarketverserver.json beside the local
            // file.
            Assert.Equal(UpdateServer.VersionJson, File.ReadAllText("mymarketverserver.json"));
        }
    }

    [Fact]
    public void UpToDateClosesByItself()
    {
        // Both an equal and a higher local version count as up to date.
        foreach (var localVersion in new[] { UpdateServer.VersionJson, "{\"version\":\"10.0.0\"}" })
        {
            File.WriteAllText("mymarketver.json", localVersion);
            using (new UpdateServer())
            using (var form = new MainForm())
            {
                // Controls are fetched before Show because the form closes and disposes itself
                // once it finds no update.
                var status = form.Controls["lblStatus"];
                var button = form.Controls["btnUpdate"];
                form.Show();
                Assert.True(Pump(() => form.IsDisposed));
                Assert.Equal(resource.NoUpdateAvailable, status.Text);
                Assert.False(button.Enabled);
            }
        }
    }

    [Fact]
    public void UpdateExtractsZipAndStartsMyMarket()
    {
        File.WriteAllText("readme.txt", "old");
        // The mymarket.exe packed into the zip is the one built next to the test assembly, so the
        // updater has a real program to start after extraction.
        string stubFolder = AppDomain.CurrentDomain.BaseDirectory;
        // Covers a bare directory entry, files in subfolders, overwriting the existing readme.txt,
        // and an updater executable that the assertions expect not to be extracted.
        var zip = Zip(
            Tuple.Create("mymarket.exe", File.ReadAllBytes(Path.Combine(stubFolder, "mymarket.exe"))),
            Tuple.Create("data/", (byte[])null),
            Tuple.Create("data/items.txt", new byte[] { 1, 2, 3 }),
            Tuple.Create("lib/tools.txt", new byte[] { 5 }),
            Tuple.Create("readme.txt", Encoding.ASCII.GetBytes("new")),
            Tuple.Create("MyMarketUpdater.exe", new byte[] { 4 }));
        using (new UpdateServer(zip))
        using (var form = Open("{\"version\":\"1.0.0\"}"))
        {
            Assert.True(Pump(() => form.Controls["btnUpdate"].Enabled));
            ((Button)form.Controls["btnUpdate"]).PerformClick();
            Assert.True(Pump(() => Status(form) == resource.ExtractionComplete));
            // Half a second more of message processing checks that the status does not move on
            // from ExtractionComplete.
            Pump(() => false, 500);
            Assert.Equal(resource.ExtractionComplete, Status(form));
            Assert.True(File.Exists("mymarket.exe"));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes("data/items.txt"));
            Assert.Equal(new byte[] { 5 }, File.ReadAllBytes("lib/tools.txt"));
            Assert.Equal("new", File.ReadAllText("readme.txt"));
            Assert.False(File.Exists("MyMarketUpdater.exe"));
            // After a successful update, the server version file replaces the local one and the
            // downloaded copy is gone.
            Assert.Equal(UpdateServer.VersionJson, File.ReadAllText("mymarketver.json"));
            Assert.False(File.Exists("mymarketverserver.json"));
        }
    }

    [Fact]
    public void UpdateRefusedWhileMyMarketRuns()
    {
        // A copy of the sleep binary named mymarket, run with argument 30, gives a process of that
        // name for about thirty seconds while the update is tried.
        File.Copy("/bin/sleep", "mymarket");
        using (var server = new UpdateServer())
        using (var form = Open("{\"version\":\"1.0.0\"}"))
        using (var myMarket = Process.Start(new ProcessStartInfo(Path.Combine(folder, "mymarket"), "30") { UseShellExecute = false }))
        using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
        {
            try
            {
                Assert.True(Pump(() => form.Controls["btnUpdate"].Enabled));
                string dialogTitle = null;
                // The timer ticks inside the message loop of the dialog opened by the click. It
                // records the title of whichever open form is not the main form, then closes it so
                // the click can return and the next assertion can read the title.
                timer.Tick += (sender, e) =>
                {
                    var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                    if (dialog != null)
                    {
                        timer.Stop();
                        dialogTitle = dialog.Text;
                        dialog.Close();
                    }
                };
                timer.Start();
                ((Button)form.Controls["btnUpdate"]).PerformClick();
                Assert.Equal(resource.MyMarketRunning, dialogTitle);
                Assert.True(Pump(() => Status(form) == resource.UpdateCancelled));
                // The refusal must come before any download, so the zip is never requested.
                Assert.DoesNotContain("mymarket.zip", server.Requests);
            }
            finally
            {
                // Kills the sleeping process so it does not outlive the test.
                myMarket.Kill();
            }
        }
    }

    [Fact]
    public void DownloadErrorsShowInStatus()
    {
        // Formatting the message with an empty argument gives the text expected before the error
        // detail.
        string errorPrefix = string.Format(resource.ErrorDownloadingVersion, "");
        // With no server listening, the first version check fails, and the status must carry some
        // detail after the prefix.
        using (var form = Open("{\"version\":\"1.0.0\"}"))
        {
            Assert.StartsWith(errorPrefix, Status(form));
            Assert.True(Status(form).Length > errorPrefix.Length);
        }
        // This server has no zip, so the version check succeeds but the download gets 404. The
        // status must then show the error, and the button must be enabled again.
        using (new UpdateServer())
        using (var form = Open("{\"version\":\"1.0.0\"}"))
        {
            Assert.True(Pump(() => form.Controls["btnUpdate"].Enabled));
            ((Button)form.Controls["btnUpdate"]).PerformClick();
            Assert.True(Pump(() => Status(form).StartsWith(errorPrefix) && form.Controls["btnUpdate"].Enabled));
        }
    }

    [Fact]
    public void ExtractRefusesEntryOutsideFolder()
    {
        Directory.CreateDirectory("install");
        // An entry named ../outside.txt would resolve one level above install, into the test
        // folder itself, so extraction must throw.
        using (var archive = new ZipArchive(new MemoryStream(Zip(Tuple.Create("../outside.txt", new byte[] { 1 })))))
        {
            Assert.Throws<IOException>(() => archive.ExtractToDirectory(Path.Combine(folder, "install"), true));
        }
        // The parent of install is the current directory, so this confirms nothing was written
        // there.
        Assert.False(File.Exists("outside.txt"));
    }

    /// <summary>
    /// Builds a zip in memory from name and content pairs. A null content creates an empty entry,
    /// which is used for directory names ending in a slash.
    /// </summary>
    private static byte[] Zip(params Tuple<string, byte[]>[] entries)
    {
        var stream = new MemoryStream();
        using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            foreach (var entry in entries)
            {
                using (var entryStream = archive.CreateEntry(entry.Item1).Open())
                {
                    if (entry.Item2 != null)
                    {
                        entryStream.Write(entry.Item2, 0, entry.Item2.Length);
                    }
                }
            }
        }
        // ToArray runs after the archive is disposed, because disposing writes the central
        // directory; a closed MemoryStream still returns its bytes.
        return stream.ToArray();
    }
}
