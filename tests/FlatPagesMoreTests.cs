/*
 * Covers the flat pages beyond the basic ones: renaming a flat, sending a service ticket with a
 * photo and the checks that stop one, the reading and period comparisons of the Mansarda Olmi
 * flat, a server failure while it loads, and a walk through every menu entry of both flats. Photo
 * writes a PNG into the data folder and points DORDANIX_PHOTO at it. The explicit Dispose clears
 * that variable before the shared cleanup, so a photo set by one test reaches no other.
 */
using System;
using System.IO;
using System.Linq;
using EtWebServices;
using SkiaSharp;
using Xunit;

namespace dordanix.Tests
{
    public class FlatPagesMoreTests : PhoneTest, IDisposable
    {
        /// <summary>Opens the flat, then the menu row whose caption is the one given.</summary>
        string OpenFromMenu(string caption, string flat = "Casa Rossi")
        {
            string screen = OpenFlat(flat);
            Run("tap " + Numbered(screen, "menu.png"));
            return Run("tap \"" + caption + "\"");
        }

        /// <summary>An image of the size given, of one colour or of random pixels, that the camera and the gallery then give.</summary>
        void Photo(int size, bool noisy)
        {
            // A fixed seed makes the noisy image the same on each run. Random pixels barely
            // compress in PNG, so the 480-pixel one used below comes to roughly 480 × 480 × 3 ≈
            // 690 KB, far over the 45 KB limit, while the one-colour 600-pixel image stays small.
            var random = new Random(7);
            using var bitmap = new SKBitmap(size, size);
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                    bitmap.SetPixel(x, y, noisy ? new SKColor((uint)random.Next() | 0xFF000000) : SKColors.Teal);
            string path = Path.Combine(DataFolder, "photo.png");
            using (SKData png = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100)) File.WriteAllBytes(path, png.ToArray());
            Environment.SetEnvironmentVariable("DORDANIX_PHOTO", path);
        }

        void IDisposable.Dispose()
        {
            Environment.SetEnvironmentVariable("DORDANIX_PHOTO", null);
            Dispose();
        }

        [Fact]
        public void RenamingTheFlatSavesItOnTheServerAndUpdatesTopBarAndMenu()
        {
            string screen = OpenFromMenu("I miei dati");
            Assert.Contains("[entry Nome unità immobiliare] Casa Rossi\n", screen);
            Assert.Contains("Condominio\nCondominio Aurora\nIndirizzo\nVia Roma\nCivico\n12\nCittà\nTorino\n", screen);

            // Nothing follows the quoted field name, so the name is cleared before saving.
            Run("type \"Nome unità immobiliare\" ");
            // The done icon's number is read from the page's first screen; it still applies
            // because the page has not changed.
            screen = Run("tap " + Numbered(screen, "done.png"));
            Assert.Contains("== alert ==\nCampo non valido.\n", screen);
            Run("accept");

            Run("type \"Nome unità immobiliare\" Casa Nuova");
            screen = Run("tap " + Numbered(screen, "done.png"));
            // The new name appears in the top bar, right after the menu icon, as soon as the save
            // completes.
            Assert.Contains("menu.png]\nCasa Nuova\n", screen);
            Assert.Contains("== alert ==\nSalvataggio completato\n", screen);
            screen = Run("accept", "tap " + Numbered(screen, "menu.png"));
            Assert.Contains("== MenuPage ==\nCasa Nuova\n", screen);

            // Home leads back to the overview; after "Aggiorna consumi" the flat listed as #2
            // shows the new name.
            screen = Run("tap " + Numbered(screen, "home.png"), "tap \"Aggiorna consumi\"");
            Assert.Contains("#2 Casa Nuova\n", screen);
        }

        [Fact]
        public void ATicketGoesToTheServerWithItsTypeDescriptionAndPhoto()
        {
            Photo(600, false);
            OpenFromMenu("Richiesta Intervento");
            Run("tap \"Radiatore sostituito/modificato\"", "type Descrizione Sostituito il radiatore del bagno");
            string screen = Run("tap \"Allega foto\"");
            Assert.Contains("[button Allega foto]\n[image stream]\n", screen);
            Assert.Contains("KB (limite 45KB)\n", screen);

            screen = Run("tap Invia");
            // The ticket just sent is the last one the server holds.
            Ticket ticket = Server.Tickets.Last();
            Assert.Equal(("Radiatore sostituito/modificato", "Sostituito il radiatore del bagno"), (ticket.Category, ticket.Description));
            Assert.True(ticket.Photo > 0);
            Assert.Contains("RICHIESTA INVIATA\nGrazie della tua segnalazione.", screen);
            Assert.Contains("è il seguente:\n" + ticket.Number + "\n", screen);
        }

        [Fact]
        public void WithNoTypeOrAPhotoOverTheLimitNoTicketIsSent()
        {
            // Counted first so the end can show that neither attempt added a ticket.
            int tickets = Server.Tickets.Count;
            Photo(480, true);
            OpenFromMenu("Richiesta Intervento");
            string screen = Run("tap Invia");
            // With no type chosen, tapping Invia brings a warning listing the five types, and the
            // send button is not part of the screen printed under it.
            Assert.Contains("ATTENZIONE\nScegliere il tipo di intervento tra i seguenti:\n• Display spento\n• Segnale di errore a display\n"
                + "• Ripartitore distaccato dal radiatore\n• Radiatore sostituito/modificato\n• Altro\n", screen);
            Assert.DoesNotContain("[button Invia]", screen);

            // Once a type is chosen, the camera gives the oversized noisy image, and that blocks
            // the send.
            screen = Run("tap Ok", "tap \"Display spento\"", "tap \"Scatta foto\"", "tap Invia");
            Assert.Contains("== alert ==\nImpossibile procedere\nIl file selezionato è troppo grande: ", screen);
            Assert.Equal(tickets, Server.Tickets.Count);
        }

        [Fact]
        public void TheDirettaFlatListsItsReadingAndComparesEachPeriod()
        {
            string screen = OpenFlat("Mansarda Olmi");
            // The page opens on the reading: Studio 365 + Salotto 440 + Bagno 107 = 912, the
            // season total.
            Assert.Contains("Mansarda Olmi\nLettura al: 28 febbraio 2025\nStudio\n365\nSalotto\n440\nBagno\n107\nTotale stagione\n912\n", screen);

            Run("tap " + Numbered(screen, "menu.png"), "tap \"Analisi Consumi\"");
            // The chosen period is kept (a static) for the next visit: "ultimo mese", the first one, comes last.
            foreach (var (button, studio, salotto) in new[]
            {
                ("ultimi 3 mesi", "-1.79%\nANNO IN CORSO:\n275\nANNO PRECEDENTE:\n280", "+8.33%\nANNO IN CORSO:\n325\nANNO PRECEDENTE:\n300"),
                ("ultimo anno", "-6%\nANNO IN CORSO:\n470\nANNO PRECEDENTE:\n500", "+91.67%\nANNO IN CORSO:\n575\nANNO PRECEDENTE:\n300"),
                ("inizio stagione", "-3.95%\nANNO IN CORSO:\n365\nANNO PRECEDENTE:\n380", "+46.67%\nANNO IN CORSO:\n440\nANNO PRECEDENTE:\n300"),
                ("ultimo mese", "-5.88%\nANNO IN CORSO:\n80\nANNO PRECEDENTE:\n85", "+5.56%\nANNO IN CORSO:\n95\nANNO PRECEDENTE:\n90"),
            })
            {
                // Each percentage is this year's figure against last year's: for "ultimi 3 mesi",
                // Studio (275 − 280) / 280 = −1.79% and Salotto (325 − 300) / 300 = +8.33%. Bagno
                // has no comparison in any period.
                screen = Run("tap \"" + button + "\"");
                Assert.Contains("28 febbraio 2025\nStudio\n[image ", screen);
                Assert.Contains(".png]\n" + studio + "\nSalotto\n[image ", screen);
                Assert.Contains(".png]\n" + salotto + "\nBagno\n[image dordanix.Assets.Images.raimbow.r_inf.png]\nConfronto non disponibile\n", screen);
            }
        }

        [Fact]
        public void WhenTheServerFailsTheDirettaFlatSaysSoAndReturnsHome()
        {
            Phone.Start();
            Login();
            // Failing is set only after the login, so what fails is the flat's own loading.
            Server.Failing = true;
            string screen = Run("tap \"Mansarda Olmi\"");
            Assert.Contains("== DirettaLoadingPage ==", screen);
            Assert.Contains("== alert ==\nCaricamento fallito\n", screen);
            Assert.Contains("== OverviewPage ==", Run("accept"));
        }

        [Fact]
        public void EveryMenuEntryOpensItsPageAndHomeReturnsToOverview()
        {
            // Each row gives a flat, the page it opens on, then pairs of a menu caption and the
            // page that caption must open. Consumo Corrente and Consumi Storici appear twice for
            // Casa Rossi, first for the flat's page and then for the building's.
            var menus = new[]
            {
                ("Casa Rossi", "Detail_contatori", new[] { "Elenco Ripartitori", "Detail_contatori", "Consumo Corrente", "Detail_consumo_corrente_miei",
                    "Analisi Stagione", "Detail_analisi_stagione_in_corso", "Consumi Storici", "Detail_consumi_storici_miei",
                    "Consumo Corrente", "Detail_consumo_corrente_condominio", "Consumi Storici", "Detail_consumi_storici_condominio",
                    "Economy Tools", "Detail_economy", "Archivio Rendiconti", "Detail_archivio_rendiconti", "I miei dati", "Detail_i_miei_dati",
                    "Istruzioni", "Detail_istruzioni", "Richiesta Intervento", "Detail_richiesta_intervento", "Chiamata Diretta", "Detail_chiama" }),
                ("Mansarda Olmi", "Detail_consumo_corrente_diretta", new[] { "Lettura Corrente", "Detail_consumo_corrente_diretta",
                    "Analisi Consumi", "Detail_analisi_consumi_diretta", "Archivio Rendiconti", "Detail_archivio_rendiconti",
                    "I miei dati", "Detail_i_miei_dati", "Istruzioni", "Detail_istruzioni", "Richiesta Intervento", "Detail_richiesta_intervento",
                    "Chiamata Diretta", "Detail_chiama" }),
            };
            Phone.Start();
            Login();
            string screen;
            foreach (var (flat, first, entries) in menus)
            {
                screen = Run("tap \"" + flat + "\"");
                Assert.Contains("== " + first + " ==", screen);
                for (int i = 0; i < entries.Length; i += 2)
                {
                    screen = Run("tap " + Numbered(screen, "menu.png"));
                    // The menu's numbered lines come before the detail page's heading. There is
                    // one more of them than there are entries (13 for Casa Rossi's 12), and entry
                    // k sits at rows[k + 1].
                    string[] rows = screen.Substring(0, screen.IndexOf("\n== Detail")).Split('\n').Where(l => l.StartsWith("#")).ToArray();
                    Assert.Equal(entries.Length / 2 + 1, rows.Length);
                    Assert.EndsWith("  " + entries[i], rows[i / 2 + 1]);
                    // A row begins with its "#N" number, and that number is what gets tapped.
                    screen = Run("tap " + rows[i / 2 + 1].Split(' ')[0]);
                    // The heading may not open the screen, so the check starts at the first "== ".
                    Assert.StartsWith("== " + entries[i + 1] + " ==\n", screen.Substring(screen.IndexOf("== ")));
                }
                // The menu is opened once more to reach its home icon.
                screen = Run("tap " + Numbered(screen, "menu.png"));
                screen = Run("tap " + Numbered(screen, "home.png"));
                Assert.Contains("== OverviewPage ==", screen);
            }
        }
    }
}
