using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using dordanix.Models;
using dordanix.Services;
using dordanix.Tools;
using dordanix.Views;

namespace dordanix.ViewModels
{
    /// <summary>
    /// Season analysis of the current flat, or of the room named by
    /// Detail_analisi_stagione_in_corso.remote_navigation_Label when it is not empty.
    /// </summary>
    public class Analisi_stagionale_in_corso : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string LocationName { get; private set; }
        public string Date { get; private set; }
        public string RoomName { get; private set; } = "";
        public bool IsRoom { get; private set; }
        public bool IsFlat => !IsRoom;
        public string[] Headers { get; private set; } = new string[3];
        public List<ChartTripleValue> Rows { get; private set; } = new List<ChartTripleValue>();
        public Microcharts.Chart Chart { get; private set; }

        /// <summary>
        /// Refreshes the data as the background update does, then reads the current flat's (or
        /// room's) rows. Returns whether the refresh worked; the rows already held are shown either way.
        /// </summary>
        public async Task<bool> LoadItems()
        {
            bool ok = await LoadingPleaseWaitPage.backgroundSilentUpdate();

            RoomName = Detail_analisi_stagione_in_corso.remote_navigation_Label ?? "";
            IsRoom = RoomName != "";
            Rows = IsRoom ? DataService.GetAnalysisDataByRooms().FindAll(row => row.sub_header_name == RoomName) : DataService.GetAnalysisData();

            List<DataAnalisysDates> dates = DataService.GetDatesForAnalysis();
            Headers = dates.Count > 0 ? Array.ConvertAll(dates[0].Labels, label => label.Replace("\\/", "-")) : new string[3];

            MultiLineChart chart = (MultiLineChart)ChartService.getChart("mline");
            chart.Rows = Rows;
            chart.ColumnNames = Headers;
            Chart = chart;

            LocationName = App.handleLongTitle(ContextService.current_location_bean.full_name, App.MAX_CHARS_BEFORE_ELLIPSIS);
            Date = ContextService.getFormattedDate();

            foreach (string name in new[] { nameof(LocationName), nameof(Date), nameof(RoomName), nameof(IsRoom), nameof(IsFlat), nameof(Headers), nameof(Rows), nameof(Chart) })
            {
                OnPropertyChanged(name);
            }
            return ok;
        }

        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
