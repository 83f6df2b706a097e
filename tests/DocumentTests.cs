/*
 * Opens a flat's menu entry and checks the documents it offers: archive statements and
 * instructions are downloaded and compared byte for byte with the server's files, a flat without
 * statements says so, and the help-line entry shows the number and places the call.
 */
using System.IO;
using System.Net.Http;
using Xunit;

namespace dordanix.Tests
{
    public class DocumentTests : PhoneTest
    {
        /// <summary>Opens the flat, then the menu entry captioned entry.</summary>
        string FromMenu(string flat, string entry)
        {
            string screen = OpenFlat(flat);
            Run("tap " + Numbered(screen, "menu.png"));
            return Run("tap \"" + entry + "\"");
        }

        /// <summary>Taps the document's download button; once the phone has settled, checks the file against the server's.</summary>
        void Downloads(string screen, string file)
        {
            string alert = Run("tap " + Numbered(screen, "search.png"));
            Assert.Contains("viene scaricato nella cartella Download.", alert);
            // The download is expected under Download/dordanix_data in the phone's data folder, by
            // the same name as on the server.
            byte[] saved = File.ReadAllBytes(Path.Combine(DataFolder, "Download", "dordanix_data", file));
            // The server's copy is fetched at its files address, made by putting files/ plus the
            // name in place of the ETWebServices.svc/ part of the base URL.
            Assert.Equal(new HttpClient().GetByteArrayAsync(Server.BaseUrl.Replace("ETWebServices.svc/", "files/" + file)).Result, saved);
        }

        [Fact]
        public void AnArchiveDocumentIsDownloaded()
        {
            string screen = FromMenu("Casa Rossi", "Archivio Rendiconti");
            Assert.Contains("== Detail_archivio_rendiconti ==", screen);
            Assert.Contains("Rendiconto 2023-24\nRiscaldamento\n", screen);
            Assert.Contains("Rendiconto 2022-23\nRiscaldamento\n", screen);
            Downloads(screen, "rendiconto-11-2024.pdf");
        }

        [Fact]
        public void TheInstructionsAreDownloaded()
        {
            string screen = FromMenu("Mansarda Olmi", "Istruzioni");
            Assert.Contains("== Detail_istruzioni ==", screen);
            Downloads(screen, "istruzioni.pdf");
        }

        [Fact]
        public void AFlatWithoutArchivesSaysSo()
        {
            string screen = FromMenu("Mansarda Olmi", "Archivio Rendiconti");
            Assert.Contains("Archivio Rendiconti\nNessun rendiconto disponibile.\n", screen);
        }

        [Fact]
        public void ChiamataDirettaCallsTheHelpLine()
        {
            string screen = FromMenu("Casa Rossi", "Chiamata Diretta");
            Assert.Contains("+39 011 5550123", screen);
            // The call is reported as a printed line, which comes back in the output of Run.
            Assert.Contains("[phone] call +39 011 5550123", Run("tap Chiama"));
        }
    }
}
