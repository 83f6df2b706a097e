/*
 * Downloads a file either through a WebClient into a "dordanix_data" folder or through the
 * platform's own downloader. It also reads and writes text files in the local application-data
 * folder. The downloader comes from DependencyService as IPermissions, which also supplies the
 * download folder and asks for permissions first. Every file name given to Write, Read and
 * replaceInFile gets ".txt" added, so the same name always maps to the same file.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;

using dordanix.Tools;


using Xamarin.Forms;

namespace dordanix.Services
{
    public static class FileIoService
    {
        public const int USE_FORMS_DOWNLOADER = 0;
        public const int USE_NATIVE_DOWNLOADER = 1;

        public static string listFileSeparator = "_#####_";
        /// <summary>
        /// Only exceptions thrown while the download is being set up are caught and logged here.
        /// WebClient reports failures of the transfer itself later, through the completion event.
        /// </summary>
        public static void downloadAndSave(string uri, string fname, int download_type)
        {
            try
            {
                downloadRoutinePicker(uri, fname, download_type);
            }
            catch (Exception e)
            {
                DebugService.log(e.Message + ": " + e.InnerException?.ToString());
            }
        }

        static void downloadRoutinePicker(string uri, string fname, int download_type) 
        {
            IPermissions permissions = DependencyService.Get<IPermissions>();
            permissions.askPermissions();
            // Any download_type other than the two constants does nothing after the permission
            // request.
            switch (download_type)
            {
                case USE_FORMS_DOWNLOADER:
                    String download_dir = Path.Combine(permissions.getDownloadFolder(), "dordanix_data");
                    System.IO.Directory.CreateDirectory(download_dir);
                    WebClient client = new WebClient();
                    // The completion handler disposes the client, which ends its lifetime whether
                    // the download succeeds or fails.
                    client.DownloadFileCompleted += (sender, e) => client.Dispose();
                    String path = Path.Combine(download_dir, fname);
                    client.DownloadFileAsync(new Uri(uri), path);
                    break;
                case USE_NATIVE_DOWNLOADER:
                    permissions.nativeDownload(uri, fname);
                    break;
            }
        }

        /// <summary>
        /// A missing file reads as empty text, and the result is then written back as a new file.
        /// String.Replace throws when old is empty.
        /// </summary>
        public static void replaceInFile(string fname, string old, string newval) 
        {
            string content = Read(fname);
            content = content.Replace(old, newval);
            Write(fname, content);
        }
        public static void Write(string fname, string fcontent)
        {
            String fullpath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), fname + ".txt");
            File.WriteAllText(fullpath, fcontent);
        }

        public static void Write(string fname, List<String> fcontent)
        {
            String fullpath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), fname + ".txt");
            String listval = "";
            foreach (String el in fcontent)
            {
                // Every element, including the last, is followed by the separator, so ["a","b"]
                // becomes "a_#####_b_#####_".
                listval = listval + el + listFileSeparator;
            }
            File.WriteAllText(fullpath, listval);
        }

        public static String Read(String fname)
        {
            String fullpath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), fname + ".txt");
            // A missing file and an empty file both give "", so callers cannot tell the two apart.
            if (File.Exists(fullpath))
                return File.ReadAllText(fullpath);
            else
                return "";
        }
    }
}
