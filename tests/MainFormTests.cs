using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using MyMarketUpdater;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MainFormTests : IDisposable
{
    private readonly Resource resource = new ResourceIR();
    private readonly string previousDirectory = Environment.CurrentDirectory;
    private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public MainFormTests()
    {
        Directory.CreateDirectory(folder);
        Environment.CurrentDirectory = folder;
    }

    public void Dispose()
    {
        Environment.CurrentDirectory = previousDirectory;
        Directory.Delete(folder, true);
    }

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
        File.WriteAllText("mymarketver.json", localVersion);
        var form = new MainForm();
        form.Show();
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
        using (var form = Open("not json"))
        {
            Assert.Equal(string.Format(resource.LocalVersion, ""), form.Controls["lblLocalVersion"].Text);
        }
    }
}
