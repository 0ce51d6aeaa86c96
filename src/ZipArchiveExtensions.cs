/*
 * Adds an ExtractToDirectory overload with an overwrite switch. When it is false, the library
 * method is used, and it fails on existing files. When it is true, each entry is written here,
 * replacing existing files, creating folders as needed and skipping any entry named
 * mymarketupdater.exe in any folder, case-insensitively.
 */
using System;
using System.IO;
using System.IO.Compression;

public static class ZipArchiveExtensions
{
    public static void ExtractToDirectory(this ZipArchive archive, string destinationDirectoryName, bool overwrite)
    {
        if (!overwrite)
        {
            archive.ExtractToDirectory(destinationDirectoryName);
            return;
        }

        DirectoryInfo di = Directory.CreateDirectory(destinationDirectoryName);
        string destinationDirectoryFullPath = di.FullName;

        foreach (ZipArchiveEntry file in archive.Entries)
        {
            string completeFileName = Path.GetFullPath(Path.Combine(destinationDirectoryFullPath, file.FullName));

            // Rejects entries that resolve outside the target. For example, with target C:\app,
            // the entry ..\x.dll resolves to C:\x.dll, fails this test and aborts the loop,
            // leaving earlier entries already written.
            if (!completeFileName.StartsWith(destinationDirectoryFullPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Trying to extract file outside of destination directory. See this link for more info: https://snyk.io/research/zip-slip-vulnerability");
            }

            if (file.Name == "")
            {// Assuming Empty for Directory
                Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
            }
            else if (file.Name.ToLower() != "mymarketupdater.exe")
            {
                Console.WriteLine(file.Name.ToLower());
                Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
                file.ExtractToFile(completeFileName, true);
            }
        }
    }
}
