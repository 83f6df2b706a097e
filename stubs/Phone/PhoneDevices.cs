// Stand-in for the phone's device implementations of the app's IMetrics, IPermissions and IAudio: each prints what
// the phone would do as one "[phone] ..." line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using dordanix.Tools;

namespace Phone
{
    sealed class PhoneMetrics : IMetrics
    {
        /// <summary>The data of the last local notification shown, for the "open" command.</summary>
        public IDictionary<string, object> LastNotification;

        public double getXdpi() => 320;

        public double getYdpi() => 320;

        public void acquirePushNotification(IDictionary<string, object> parameters)
        {
            LastNotification = parameters;
            string get(string key) => parameters.TryGetValue(key, out object v) ? v?.ToString() : "";
            Console.WriteLine($"[phone] notification id={get("id")} title={get("title")} body={get("body")}");
        }
    }

    sealed class PhonePermissions : IPermissions
    {
        static readonly HttpClient http = new HttpClient();

        /// <summary>Downloads under way; the host waits for them before the app counts as settled.</summary>
        public static int Downloads;

        public void askPermissions() => Console.WriteLine("[phone] permissions granted");

        public void askPermissionsCamera() => Console.WriteLine("[phone] camera permission granted");

        public bool hasCameraPermissions() => true;

        public void resetBadges() => Console.WriteLine("[phone] badge reset");

        public string getDownloadFolder()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Download");
            Directory.CreateDirectory(folder);
            return folder;
        }

        public async void nativeDownload(string uri, string fname)
        {
            string path = Path.Combine(getDownloadFolder(), fname);
            Interlocked.Increment(ref Downloads);
            try
            {
                byte[] data = await http.GetByteArrayAsync(uri);
                File.WriteAllBytes(path, data);
                Console.WriteLine($"[phone] downloaded {uri} to {path} ({data.Length} bytes)");
            }
            catch (Exception e)
            {
                Console.WriteLine($"[phone] download of {uri} failed: {e.Message}");
            }
            finally
            {
                Interlocked.Decrement(ref Downloads);
            }
        }
    }

    sealed class PhoneAudio : IAudio
    {
        public void PlayAudioFile(string fileName) => Console.WriteLine("[phone] play " + fileName);
    }
}
