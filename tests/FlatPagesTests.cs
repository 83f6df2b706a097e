/*
 * Checks the pages of Casa Rossi's menu against the seeded server: the room list, current and
 * historic consumption for the flat and its building, the season analysis charts and the Economy
 * Tools estimates, plus another user's flat with no euro figures. Menu taps #1, which opens the
 * menu on these pages, and then a caption. After picks a numbered control that follows a given
 * heading, which tells apart the same button in different rooms. AssertChartDrawn decodes a
 * printed chart and rejects a blank one. Some tests reseed the server from an edited copy of
 * data.json before opening the flat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using dordanix.Models;
using dordanix.Services;
using SkiaSharp;
using Xunit;

namespace dordanix.Tests
{
    /// <summary>The pages of a flat reached from its menu (Casa Rossi unless told otherwise).</summary>
    public class FlatPagesTests : PhoneTest
    {
        string Menu(string caption) => Run("tap #1", "tap \"" + caption + "\"");

        /// <summary>The "#N" of the first numbered line holding part after the text after.</summary>
        static string After(string screen, string after, string part) => Numbered(screen.Substring(screen.IndexOf(after)), part);

        /// <summary>Asserts the screen prints a chart whose PNG exists and holds more than one colour; returns its path.</summary>
        static string AssertChartDrawn(string screen)
        {
            // The capture is the chart's file path, printed after "chart".
            Match chart = Regex.Match(screen, @"\[chart (.+\.png)\]");
            Assert.True(chart.Success, "no chart on:\n" + screen);
            using SKBitmap bitmap = SKBitmap.Decode(chart.Groups[1].Value);
            // A chart of a single colour has only one distinct pixel value, so it fails here.
            Assert.True(bitmap.Pixels.Distinct().Count() > 1, "blank chart " + chart.Groups[1].Value);
            return chart.Groups[1].Value;
        }

        [Fact]
        public void ElencoRipartitoriShowsEachRoomWithItsBandReloadsAndOpensTheRoom()
        {
            string screen = OpenFlat();
            Assert.Contains("== Detail_contatori ==", screen);
            Assert.Contains("Soggiorno  [image dordanix.Assets.Images.signal_icon.r2.png]  420  [image dordanix.Assets.Images.blue_icons.search.png]  STAG. PREC.: 380", screen);
            Assert.Contains("Camera  [image dordanix.Assets.Images.signal_icon.g2.png]  250", screen);
            Assert.Contains("Bagno  [image dordanix.Assets.Images.signal_icon.equal.png]  120", screen);

            // With the stored data deleted, the refresh must fetch it from the server again.
            // Afterwards the file exists anew and holds the room names.
            File.Delete(Path.Combine(DataFolder, "all_user_data.txt"));
            screen = Run("tap " + Numbered(screen, "blue_icons.refresh.png"));
            Assert.Contains("== Detail_contatori ==", screen);
            Assert.Contains("STAG. PREC.: 290", screen);
            Assert.Contains("Soggiorno", Stored("all_user_data"));

            screen = Run("tap Camera");
            Assert.Contains("== Detail_analisi_stagione_in_corso ==", screen);
            Assert.Contains("\nCamera\n", screen);
        }

        [Fact]
        public void ConsumoCorrenteComparesTheFlatAndTheBuildingWithLastSeason()
        {
            OpenFlat();
            string screen = Menu("Consumo Corrente");
            Assert.Contains("== Detail_consumo_corrente_miei ==", screen);
            // This season's 790 against last season's 790 gives 0%.
            Assert.Contains("raimbow.r5.png]\n0%\nSTAGIONE IN CORSO:\n790\nSTAGIONE PRECEDENTE:\n790", screen);

            screen = Run("tap #1");
            screen = Run("tap " + After(screen, "Il mio condominio", "Consumo Corrente"));
            Assert.Contains("== Detail_consumo_corrente_condominio ==", screen);
            Assert.Contains("IL TUO CONDOMINIO", screen);
            // (1940 − 1910) / 1910 = 1.57%, shown with its sign.
            Assert.Contains("raimbow.r5.png]\n+1.57%\nSTAGIONE IN CORSO:\n1940\nSTAGIONE PRECEDENTE:\n1910", screen);
        }

        [Fact]
        public void ConsumoCorrenteWithNoPreviousFigureHasNoComparison()
        {
            string file = Path.Combine(DataFolder, "seed-previous-0.json");
            string seed = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"));
            // Every "previous" figure in a copy of the seed becomes 0, and the server is reset
            // with that copy, so no percentage against last season can be worked out.
            File.WriteAllText(file, Regex.Replace(seed, "\"previous\": \\d+", "\"previous\": 0"));
            Server.Reset(file);

            OpenFlat();
            string screen = Menu("Consumo Corrente");
            Assert.Contains("raimbow.r_inf.png", screen);
            Assert.Contains("Confronto non disponibile", screen);
            Assert.DoesNotContain("STAGIONE PRECEDENTE", screen);

            screen = Run("tap #1");
            screen = Run("tap " + After(screen, "Il mio condominio", "Consumo Corrente"));
            Assert.Contains("== Detail_consumo_corrente_condominio ==", screen);
            Assert.Contains("Confronto non disponibile", screen);
        }

        [Fact]
        public void AnalisiStagioneDrawsTheFlatAndARoomReloadsAndGoesBack()
        {
            OpenFlat();
            string screen = Menu("Analisi Stagione");
            Assert.Contains("== Detail_analisi_stagione_in_corso ==", screen);
            Assert.Contains("aggiornato al:\n28 febbraio 2025", screen);
            AssertChartDrawn(screen);
            // The three season headings are followed by a row per month, with one figure per
            // season.
            Assert.Contains("2024-25\n2023-24\n2022-23\nOttobre\n110\n113\n112\n", screen);
            Assert.Contains("Febbraio\n115\n111\n111", screen);

            File.Delete(Path.Combine(DataFolder, "all_user_data.txt"));
            screen = Run("tap " + Numbered(screen, "blue_icons.refresh.png"));
            Assert.Contains("Ottobre\n110\n113\n112\n", screen);
            Assert.Contains("Soggiorno", Stored("all_user_data"));

            screen = Run("tap #1", "tap \"Elenco Ripartitori\"", "tap Soggiorno");
            // A room's page keeps the flat in the top bar and its own refresh button, #2, above
            // the room name.
            Assert.Contains("Casa Rossi\n#2 [image-button dordanix.Assets.Images.blue_icons.refresh.png]\nSoggiorno\n", screen);
            AssertChartDrawn(screen);
            Assert.Contains("2024-25\n2023-24\n2022-23\nOttobre\n60\n55\n58\n", screen);

            Assert.Contains("== Detail_contatori ==", Run("back"));
        }

        [Fact]
        public void ConsumiStoriciDrawTheSeasonsOfTheFlatAndOfTheBuilding()
        {
            OpenFlat();
            string screen = Menu("Consumi Storici");
            Assert.Contains("== Detail_consumi_storici_miei ==", screen);
            string flatChart = AssertChartDrawn(screen);

            screen = Run("tap #1");
            screen = Run("tap " + After(screen, "Il mio condominio", "Consumi Storici"));
            Assert.Contains("== Detail_consumi_storici_condominio ==", screen);
            // The building's chart must differ in bytes from the flat's.
            Assert.NotEqual(File.ReadAllBytes(flatChart), File.ReadAllBytes(AssertChartDrawn(screen)));

            string file = Path.Combine(DataFolder, "seed-six-seasons.json");
            string seed = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"));
            // Three older seasons are put in ahead of 2021/22, so the historic chart must still
            // draw when there are more seasons.
            File.WriteAllText(file, seed.Replace("\"2021/22\": 1150", "\"2018/19\": 1300, \"2019/20\": 1250, \"2020/21\": 1200, \"2021/22\": 1150"));
            Server.Reset(file);
            OpenFlat();
            AssertChartDrawn(Menu("Consumi Storici"));
        }

        [Fact]
        public void EconomyToolsStepEachRoomAndTheTotalsFollow()
        {
            OpenFlat();
            string screen = Menu("Economy Tools");
            Assert.Contains("Stima di fine stagione 2024-25", screen);
            Assert.Contains("SOGGIORNO\nRegolazione", screen);
            // A room's euros are 0.85 per UC: 672,0 UC gives 571,20 €. The flat's 1.264 UC give
            // 1.074,4 € of consumption, and adding the 42,5 € share makes 1.116,9 €.
            Assert.Contains("Abituale\nStima fine stagione\n672,0 UC\n571,20 €\nVariazione\n--", screen);
            Assert.Contains("UC 1.264\nQuota millesimi\n€ 42,5\nQuota consumo\n€ 1.074,4\nTotale\n€ 1.116,9\nVariazione\n--", screen);
            // Showing the page again must neither repeat the rooms nor change the totals.
            screen = ShowAgain(() => ((Xamarin.Forms.FlyoutPage)Phone.App.MainPage).Detail);
            Assert.Single(Regex.Matches(screen, "SOGGIORNO"));
            Assert.Contains("UC 1.264\nQuota millesimi", screen);

            screen = Run("tap " + After(screen, "SOGGIORNO", "plus.png"));
            // One degree more adds a tenth to Soggiorno: 672 × 1,1 = 739,2 UC, or 628,32 €, which
            // is 57,12 € more. The flat total rises by 67,2 UC to 1.331,2.
            Assert.Contains("+1C°\nStima fine stagione\n739,2 UC\n628,32 €\nVariazione\n+€ 57,12", screen);
            Assert.Contains("UC 1.331,2\nQuota millesimi\n€ 42,5\nQuota consumo\n€ 1.131,52\nTotale\n€ 1.174,02\nVariazione\n+€ 57,12", screen);

            string minus = After(screen, "CAMERA", "minus.png");
            screen = Run("tap " + minus);
            // One degree less takes a tenth off Camera: 360 UC instead of the usual 400, or 34 €
            // less, so the flat's variation falls to 57,12 − 34 = 23,12 €.
            Assert.Contains("-1C°\nStima fine stagione\n360,0 UC\n306,00 €\nVariazione\n-€ 34", screen);
            Assert.Contains("Totale\n€ 1.140,02\nVariazione\n+€ 23,12", screen);
            screen = Run("tap " + minus, "tap " + minus, "tap " + minus, "tap " + minus);
            Assert.Contains("CAMERA\nRegolazione", screen);
            // Four more steps close Camera's radiator, which leaves no estimate and saves its
            // whole 340 €.
            Assert.Contains("Radiatore chiuso\nStima fine stagione\n--\n--\nVariazione\n-€ 340", screen);

            screen = Run("tap " + After(screen, "BAGNO", "plus.png"));
            Assert.Contains("BAGNO\nRegolazione", screen);
            Assert.Contains("Abituale\nStima fine stagione\n192,0 UC\n163,20 €\nVariazione\n--", screen);
        }

        [Fact]
        public void EconomyToolsOfAFlatWithoutEuroShowOnlyUnits()
        {
            Phone.Start();
            Login("laura.bianchi@example.it", "laura123");
            Run("tap \"Interno 7\"");
            string screen = Menu("Economy Tools");
            Assert.Contains("CUCINA\nRegolazione", screen);
            screen = Run("tap " + After(screen, "CUCINA", "plus.png"));
            Assert.Contains("+1C°\nStima fine stagione\n528,0 UC\nSALA", screen);
            // The flat total is shown only in units, with no shares or euros.
            Assert.Contains("Unità contabilizzate\nUC 1.328", screen);
            Assert.DoesNotContain("€", screen);
            Assert.DoesNotContain("Quota", screen);
        }

        [Fact]
        public void EconomyToolsWarnUntilTheEcoDataArriveAndReloadShowsThem()
        {
            OpenFlat();
            // the reply of the fetch started on opening the flat, held back as if still on its way
            List<EcoData> arrived = Phone.Main.Invoke(() =>
            {
                // The list is swapped on the main thread, where the app reads it. The empty list
                // makes the page report that the data has not arrived.
                List<EcoData> data = ContextService.eco_data;
                ContextService.eco_data = new List<EcoData>();
                return data;
            });
            string screen = Menu("Economy Tools");
            Assert.Contains("Gli Economy Tools non sono ancora stati scaricati", screen);
            Assert.DoesNotContain("SOGGIORNO", screen);
            Assert.DoesNotContain("DISCLAIMER", screen);

            Phone.Main.Invoke(() => ContextService.eco_data = arrived);
            // With the list put back, the page's big refresh button shows the tools with the same
            // totals as when the data was there from the start.
            screen = Run("tap " + Numbered(screen, "refresh_big.png"));
            Assert.DoesNotContain("non sono ancora stati scaricati", screen);
            Assert.Contains("DISCLAIMER", screen);
            Assert.Contains("SOGGIORNO", screen);
            Assert.Contains("Totale\n€ 1.116,9", screen);
        }
    }
}
