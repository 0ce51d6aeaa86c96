/*
 * Serves the tests' update URL over HTTP on a background thread, so the updater can fetch files
 * during a test. Each request's file name is recorded in Requests. mymarketver.json gets
 * VersionJson, mymarket.zip gets the constructor's bytes, and any other name gets 404. So does the
 * zip when none was given. Dispose closes the listener, which ends the serving loop.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

// Answers on the tests' UpdateUrl: mymarketver.json with version 2.0.0, mymarket.zip when given, else 404.
internal sealed class UpdateServer : IDisposable
{
    public const string VersionJson = "{\"version\":\"2.0.0\"}";
    public readonly List<string> Requests = new List<string>();
    private readonly HttpListener listener = new HttpListener();
    private readonly byte[] zip;

    public UpdateServer(byte[] zip = null)
    {
        this.zip = zip;
        listener.Prefixes.Add(ConfigurationManager.AppSettings["UpdateUrl"]);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    private void Serve()
    {
        try
        {
            while (true)
            {
                // GetContext blocks until a request arrives. Once Dispose closes the listener it
                // throws, and the filter below swallows that only after listening has stopped.
                var context = listener.GetContext();
                string name = Path.GetFileName(context.Request.Url.AbsolutePath);
                lock (Requests)
                {
                    Requests.Add(name);
                }
                byte[] data = name == "mymarketver.json" ? Encoding.UTF8.GetBytes(VersionJson) : name == "mymarket.zip" ? zip : null;
                if (data == null)
                {
                    context.Response.StatusCode = 404;
                }
                else
                {
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                context.Response.Close();
            }
        }
        catch (Exception) when (!listener.IsListening)
        {
        }
    }

    public void Dispose()
    {
        listener.Close();
    }
}
