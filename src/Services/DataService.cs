/*
 * Turns server responses into model objects and keeps them in static lists or on ContextService.
 * json_response_as_lists cuts a response into one text body per "Value" entry, and
 * stringToListArray cuts a body into rows of comma-separated fields. Each init method then maps
 * those fields by position. initDataEngineInner expects at least thirteen bodies in a fixed order
 * and has to run before the Get methods, which filter the stored lists by
 * ContextService.current_location_bean. The diretta methods fill the DirettaDataStore held in
 * ContextService.diretta_data, while getEcoData and initMessages rebuild their ContextService
 * lists only when the response is valid.
 */
using dordanix.Models;
using dordanix.Models.ResponseModels;
using dordanix.Tools;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace dordanix.Services
{
    static class DataService
    {
        public static object CharUnicodxeInfo { get; private set; }

        /// <summary>
        /// Loads the whole "diretta" response but reads only bodies from index 2 onward, which hold
        /// the second-page rows, into the store that was current when it was called. Returns false
        /// when the response was valid and true when it was not.
        /// </summary>
        public static async Task<bool> initDirettaStep_2(int target_id)
        {
            DirettaDataStore store = ContextService.diretta_data;
            WebResponseContent result = await RemoteWebService.getDataDirettaAll(target_id);
            if (result.valid_response)
            {
                List<string> simple_bodies = json_response_as_lists(result.content);
                for (int i = 2; i < simple_bodies.Count; i++)
                {
                    DebugService.log(simple_bodies[i]);

                    initDirettaSecondPage(simple_bodies[i], store);
                }
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Resets the store before either request, so both fill the same fresh DirettaDataStore.
        /// The second-page load runs beside the first page's and is awaited before this method
        /// returns. Returns false when both responses were valid and true when one was not.
        /// </summary>
        public static async Task<bool> initDirettaSteps(int target_id) 
        {
            DirettaDataStore store = ContextService.diretta_data = new DirettaDataStore();
            // Started before the first page is awaited, so both requests are in flight at once,
            // and both write to the store created on the line above.
            Task<bool> second_page = initDirettaStep_2(target_id);
            WebResponseContent result = await RemoteWebService.getDataDiretta(target_id, "First Page");
            // The second page is awaited before the first result is checked, so it finishes even
            // when the first-page response is invalid.
            bool second_page_failed = await second_page;
            if (result.valid_response)
            {
                List<string> simple_bodies = json_response_as_lists(result.content);
                DebugService.log(simple_bodies[0]);

                initDirettaDate(simple_bodies[0], store);
                DebugService.log(simple_bodies[1]);

                initDirettaFirstPage(simple_bodies[1], store);
                return second_page_failed;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Keeps only the first field of the first row and turns each "\/" into "-", so "01\/02"
        /// becomes "01-02". An empty body yields no rows, and list_ar[0] then throws.
        /// </summary>
        static void initDirettaDate(String data, DirettaDataStore store) 
        {
            List<String[]> list_ar = stringToListArray(data);
            store.data_analisys = list_ar[0][0].Replace("\\/", "-");
        }
        /// <summary>
        /// Field 0 becomes the label and field 1 the value. Any fields after these are ignored.
        /// </summary>
        static void initDirettaFirstPage(String data, DirettaDataStore store) 
        {
            List<String[]> list_ar = stringToListArray(data);
            foreach (var item in list_ar)
            {
                var diretta_data = new LabelValue
                {
                    Label = item[0],
                    stringValue = item[1]
                };
                store.FirstPageData.Add(diretta_data);
            }
        }
        static void initDirettaSecondPage(String data, DirettaDataStore store)
        {
            List<String[]> list_ar = stringToListArray(data);

            foreach (var item in list_ar)
            {
                var diretta_data = new DirettaPowerData()
                {
                    button_name = item[0],
                    name = item[1],
                    new_value = item[2],
                    old_value = item[3],
                    percent = item[4]
                };
                // Rows are keyed by button_name joined to name, and the first row seen with a key
                // wins. Because the two are joined without a separator, ("ab","c") and ("a","bc")
                // count as the same key.
                bool exists = false;
                foreach (var existing in store.SecondPageData)
                {
                    if (existing.button_name + existing.name == diretta_data.button_name + diretta_data.name)
                    {
                        exists = true; break;
                    }
                }
                if (!exists)
                {
                    store.SecondPageData.Add(diretta_data);
                }
            }
        }

        /// <summary>
        /// Does in one request and in order what initDirettaSteps does with two. Body 0 is the
        /// date, body 1 is the first page and bodies 2 onward are second-page rows, all written
        /// into a new store. Like the other diretta methods, it returns false on a valid response.
        /// </summary>
        public static async Task<bool> initDirettaAll(int target_id)
        {
            DirettaDataStore store = ContextService.diretta_data = new DirettaDataStore();
            WebResponseContent result = await RemoteWebService.getDataDirettaAll(target_id);
            if (result.valid_response)
            {
                List<string> simple_bodies = json_response_as_lists(result.content);
                DebugService.log(simple_bodies[0]);

                initDirettaDate(simple_bodies[0], store);
                DebugService.log(simple_bodies[1]);

                initDirettaFirstPage(simple_bodies[1], store);
                for (int i=2; i<simple_bodies.Count; i++)
                {
                    DebugService.log(simple_bodies[i]);

                    initDirettaSecondPage(simple_bodies[i], store);
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        public static async void getEcoData() 
        {
            // Reads the id of the current location, so that location must already be set.
            WebResponseContent result = await RemoteWebService.getEcoData(ContextService.current_location_bean.id);
            if (result.valid_response)
            {
                List<string> sr = new SimpleResponse().load(result.content);

                var all_data = JsonHandler.jsonRawListToListListString(sr[0]);

                // The list is replaced only after a valid response. After an invalid one the
                // earlier list stays in place.
                ContextService.eco_data = new List<EcoData>();
                for (int i = 0; i < all_data.Count; i++)
                {
                    var el = all_data[i];
                    // Each row needs at least 27 fields. Fields 4 and 5 go to uc_0 and euro_0 in
                    // that order, while later pairs are uc then euro. Decimal points become
                    // commas, so "1.50" is stored as "1,50". show_buttons is true only for the
                    // exact text "true".
                    var eco = new EcoData()
                    {
                        id = int.Parse(el[0]),
                        room_name = el[3].Replace("\"", ""),
                        eco_euro_0 = el[5].Replace(".", ","),
                        eco_uc_0 = el[4].Replace(".", ","),
                        eco_uc_1 = el[6].Replace(".", ","),
                        eco_euro_1 = el[7].Replace(".", ","),
                        eco_uc_2 = el[8].Replace(".", ","),
                        eco_euro_2 = el[9].Replace(".", ","),
                        eco_uc_3 = el[10].Replace(".", ","),
                        eco_euro_3 = el[11].Replace(".", ","),

                        eco_uc_1_neg = el[12].Replace(".", ","),
                        eco_euro_1_neg = el[13].Replace(".", ","),
                        eco_uc_2_neg = el[14].Replace(".", ","),
                        eco_euro_2_neg = el[15].Replace(".", ","),
                        eco_uc_3_neg = el[16].Replace(".", ","),
                        eco_euro_3_neg = el[17].Replace(".", ","),

                        eco_uc_close = el[18].Replace(".", ","),
                        eco_euro_close = el[19].Replace(".", ","),
                        quota_mill = el[20].Replace(".", ","),
                        rotond = el[21].Replace(".", ","),

                        show_buttons = el[26]  == "true",
                    };
                    ContextService.eco_data.Add(eco);
                }
            }
        }

        /// <summary>
        /// Unlike the diretta methods, this returns true on success. On failure
        /// ContextService.messages keeps its earlier list. Field 6 of each row is not read, and
        /// field 3 counts as read only when it is exactly "true".
        /// </summary>
        public static async Task<bool> initMessages()
        {
            WebResponseContent response = await RemoteWebService.getMessages();
            if (response.valid_response)
            {
                List<string> sr = new SimpleResponse().load(response.content);
                ContextService.messages = new List<UserMessage>();

                var all_data = JsonHandler.jsonRawListToListListString(sr[0]);
                foreach (var row in all_data)
                {
                    var el = new UserMessage()
                    {
                        id = int.Parse(row[0]),
                        title = fixEscapeChars(row[1]),
                        body = fixEscapeChars(row[2]),
                        isRead = row[3] == "true",
                        sentWhen = fixEscapeChars(row[4]),
                        sentDate = fixEscapeChars(row[5]),
                        location_name = fixEscapeChars(row[7])
                    };

                    ContextService.messages.Add(el);
                }
            }
            return response.valid_response;
        }

        /// <summary>
        /// Keeps the text before the first "." and parses it, so the value is truncated rather than
        /// rounded: "12.9" gives 12 and "0.7" gives 0. Empty pieces are dropped, so ".5" gives 5.
        /// </summary>
        static int stringToInt(String str) 
        {
            return int.Parse(str.Split(new String[]{"."}, 10000, StringSplitOptions.RemoveEmptyEntries)[0]);
        }
        static string fixEscapeChars(String s) 
        {
            s = s.Replace("\"", "");
            s = s.Replace("\\/", " - ");
            s = s.Replace("\\u000a", "\n");
            s = s.Replace("\\u0009", "    ");
            return s;
        }

        /// <summary>
        /// Rows are split on "],[" and fields on ",". A comma inside a value therefore yields an
        /// extra field and shifts every later index. An empty input gives an empty list, because
        /// the empty row entries are removed.
        /// </summary>
        static List<String[]> stringToListArray(String input)
        {
             List<string[]> list_ar = new List<String[]>();
            var temparr = input.Split(new String[] { "],[" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in temparr)
            {
                list_ar.Add(item.Split(new String[] { "," }, StringSplitOptions.None));
            }
            return list_ar;
        }


        /// <summary>
        /// Example: {"A":{"Value":[[1,"x"],[2,"y"]]}} splits on "Value". The piece after it is cut
        /// at the first "]]", ":[[" and the quotes are removed, leaving 1,x],[2,y.
        /// stringToListArray then turns this into rows [1,x] and [2,y]. A value that contains
        /// "Value" or "]]" breaks this cutting.
        /// </summary>
        static List<String> json_response_as_lists(String input) 
        {
            input = input.Replace("\t", "");
            input = input.Replace("\n", "");
            input = input.Replace("[]", "[[]]");
            string[] str = input.Split(new String[] { "Value" }, StringSplitOptions.RemoveEmptyEntries);

            List<String> simple_bodies = new List<string>();
            // Index 0 is the text before the first "Value" and holds no body.
            for (int i = 1; i <str.Length; i++)
            {
                var temp = str[i].Split(new string[] { "]]" }, StringSplitOptions.RemoveEmptyEntries)[0];

                temp = temp.Replace(":[[", "");
                temp = temp.Replace("\"", "");


                simple_bodies.Add(temp);
            }
            return simple_bodies;
        }

        static string data_protect_commas(String raw)
        {
            int i = 0;
            String res = "";
            bool outside_quotes = true;
            for (; i < raw.Length; i++)
            {
                if (raw[i] == '\"')
                    outside_quotes = !outside_quotes;
                if (outside_quotes && raw[i] == ',')
                {
                    res = res + ";";
                }
                else
                {
                    res = res + raw[i];
                }
            }
            return res;
        }

        /// <summary>
        /// Any exception from the steps below, such as too few bodies or a field that is not a
        /// number, is logged and reported as false. Lists that were already replaced before the
        /// exception keep their new contents.
        /// </summary>
        public static Boolean initDataEngine(String all_data_json_response) 
        {
            try
            {
                initDataEngineInner(all_data_json_response);
            }
            catch (Exception e)
            {
                DebugService.log(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each body index is tied to one init method, so the server's order of "Value" entries has
        /// to match this sequence.
        /// </summary>
        public static void initDataEngineInner(String all_data_json_response) 
        {

            List<String> simple_bodies = json_response_as_lists(all_data_json_response);
            DebugService.log(simple_bodies[0]);
            initUserInfo(simple_bodies[0]);
            DebugService.log(simple_bodies[1]);

            initArchive(simple_bodies[1]);

            DebugService.log(simple_bodies[2]);
            initUserGeneralData(simple_bodies[2]);

            DebugService.log(simple_bodies[3]);
            initContatori(simple_bodies[3]);

            DebugService.log(simple_bodies[4]);
            initAnalysysData(simple_bodies[4]);

            DebugService.log(simple_bodies[5]);
            initAnalysysDataRooms(simple_bodies[5]);

            DebugService.log(simple_bodies[6]);
            initPowerConsumptionsMiei(simple_bodies[6]);

            DebugService.log(simple_bodies[7]);
            initPowerConsumptionsCond(simple_bodies[7]);

            DebugService.log(simple_bodies[8]);
            initStoricConsumptionsMiei(simple_bodies[8]);

            DebugService.log(simple_bodies[9]);
            initStoricConsumptionsCond(simple_bodies[9]);

            DebugService.log(simple_bodies[10]);
            initDateForAnalysis(simple_bodies[10]);

            DebugService.log(simple_bodies[11]);
            initCustomerInfo(simple_bodies[11]);

            DebugService.log(simple_bodies[12]);
            initPushNotificationsOption(simple_bodies[12]);

            // Runs last because it reads both locations (body 0) and dates_for_analysis (body 10).
            initLocationUpdateDate();
        }

        /// <summary>
        /// Field 4 is the location id that GetArchives filters on, and field 0 is the archive's own
        /// id.
        /// </summary>
        static void initArchive(String data) 
        {
            archives = new List<Archive>();
            List<String[]> list_ar = stringToListArray(data);

            foreach (var item in list_ar)
            {
                var archive = new Archive
                {
                    arch_id = int.Parse(item[0]),
                    id = int.Parse(item[4]),
                    name = item[1].Replace("\"", ""),
                    subname = item[2].Replace("\"", ""),
                    path = item[3].Replace("\"", ""),

                };
                archives.Add(archive);
            }
        }


        /// <summary>
        /// Rows need at least 14 fields. Fields 3, 5, 7 and 11 are not read, and the location id is
        /// field 6.
        /// </summary>
        static void initUserGeneralData(String data)
        {

            locationInfos = new List<LocationInfo>();
            List<string[]> list_ar = stringToListArray(data);

            foreach (var item in list_ar)
            {
                var locationInfo = new LocationInfo
                {
                    id = int.Parse(item[6]),
                    condominio = item[0].Replace("\"", ""),
                    indirizzo = item[1].Replace("\"", ""),
                    civico = item[2].Replace("\"", ""),
                    citta = item[4].Replace("\"", ""),
                    interno = item[8].Replace("\"", ""),
                    piano = item[9].Replace("\"", ""),
                    scala = item[10].Replace("\"", ""),
                    inquilino = item[12].Replace("\"", ""),
                    proprietario = item[13].Replace("\"", ""),

                };
                locationInfos.Add(locationInfo);
            }
        }

        static void initCustomerInfo(String data)
        {
            List<string[]> list_ar = stringToListArray(data);

            // Only the first row is read. Removing backslashes turns an escaped "ab\/cd" in the
            // image text back into "ab/cd".
            ContextService.base64Image = list_ar[0][0].Replace("\"", "").Replace("\\", "");
            ContextService.HelpPhone = list_ar[0][1].Replace("\"", "");
            ContextService.InstructionsPdfPath = list_ar[0][2].Replace("\"", "");
        }

        static void initPushNotificationsOption(String data)
        {
            List<string[]> list_ar = stringToListArray(data);

            // Only the exact text "true" enables the option, and any other value disables it. An
            // empty body throws.
            ContextService.push_notification_opt = list_ar[0][0] == "true";
        }
        static void initDateForAnalysis(String data) 
        {
            dates_for_analysis = new List<DataAnalisysDates>();
            List<string[]> list_ar = stringToListArray(data);

            foreach (var item in list_ar)
            {
                // The id ties each entry to a location. initLocationUpdateDate copies updateDate
                // onto the location with the same id.
                var dates = new DataAnalisysDates()
                {
                    id = int.Parse(item[0]),
                    updateDate = item[1].Replace("\"", ""),
                    Labels = new string[]{
                        item[2].Replace("\"", ""),
                        item[3].Replace("\"", ""),
                        item[4].Replace("\"", ""),
                    }
                };
                
                dates_for_analysis.Add(dates);
            }
        }

        /// <summary>
        /// Field 1 is not read. The value is truncated to a whole number by stringToInt, and
        /// GetStoricCond matches the id against id_cond rather than id.
        /// </summary>
        static void initStoricConsumptionsCond(String data)
        {
            storic_consumptions_list_cond = new List<StoricConsumption>();
            List<String[]> list_ar = stringToListArray(data);

            foreach (var item in list_ar)
            {
                var storic = new StoricConsumption() 
                {
                    id = int.Parse(item[0]),
                    Label = item[2].Replace("\"", ""),
                    value = stringToInt(item[3]),
                };
                storic_consumptions_list_cond.Add(storic);
            }
        }

        /// <summary>
        /// Same layout as the condominium list, but GetStoricMiei matches the id against the
        /// location id.
        /// </summary>
        static void initStoricConsumptionsMiei(String data)
        {
            storic_consumptions_list_miei = new List<StoricConsumption>();
            List<string[]> list_ar = stringToListArray(data);

            foreach (var item in list_ar)
            {
                var storic = new StoricConsumption()
                {
                    id = int.Parse(item[0]),
                    Label = item[2].Replace("\"", ""),
                    value = stringToInt(item[3]),
                };
                storic_consumptions_list_miei.Add(storic);
            }
        }


        /// <summary>
        /// The id is field 0 and the two values are fields 1 and 2. These must be whole numbers,
        /// because int.Parse throws on "3.5".
        /// </summary>
        static void initPowerConsumptionsCond(String data)
        {
            power_consumptions_list_cond = new List<PowerConsumption>();
            List<String[]> list_ar = stringToListArray(data);

            foreach (var item in list_ar)
            {
                var power = new PowerConsumption() 
                {
                    id = int.Parse(item[0]),
                    values = new int[] {int.Parse(item[1]), int.Parse(item[2])}
                };
                power_consumptions_list_cond.Add(power);
            }
        }

        /// <summary>
        /// The columns sit one place later than in the condominium list: the id is field 1 and the
        /// values are fields 2 and 3.
        /// </summary>
        static void initPowerConsumptionsMiei(String data)
        {
            power_consumptions_list_miei = new List<PowerConsumption>();
            List<string[]> list_ar = stringToListArray(data);

            foreach (var item in list_ar)
            {
                var power = new PowerConsumption
                {
                    id = int.Parse(item[1]),
                    values = new int[] { int.Parse(item[2]), int.Parse(item[3]) }
                };
                power_consumptions_list_miei.Add(power);
            }
        }

        /// <summary>
        /// The header is field 2 and the three integer values are fields 3 to 5. Unlike the
        /// historic lists, a decimal value here throws instead of being truncated.
        /// </summary>
        static void initAnalysysData(String data) 
        {
            chart_triple_values = new List<ChartTripleValue>();
            List<string[]> list_ar = stringToListArray(data);

            foreach (var item in list_ar)
            {
                var entry = new ChartTripleValue() 
                {
                    id = int.Parse(item[0]),
                    header_name = item[2].Replace("\"", ""),
                    triple_values = new int[] {
                        int.Parse(item[3]),
                        int.Parse(item[4]),
                        int.Parse(item[5]) 
                    }
                };
                chart_triple_values.Add(entry);
            }
        }

        /// <summary>
        /// The rooms layout adds a sub-header at field 3, which moves the three values to fields 4
        /// to 6.
        /// </summary>
        static void initAnalysysDataRooms(String data)
        {
            chart_triple_values_rooms = new List<ChartTripleValue>();
            List<string[]> list_ar = stringToListArray(data);

            foreach (var item in list_ar)
            {
                var entry = new ChartTripleValue()
                {
                    id = int.Parse(item[0]),
                    header_name = item[2].Replace("\"", ""),
                    sub_header_name = item[3].Replace("\"", ""),

                    triple_values = new int[] {
                        int.Parse(item[4]),
                        int.Parse(item[5]),
                        int.Parse(item[6])
                    }
                };
                chart_triple_values_rooms.Add(entry);
            }
        }

        /// <summary>
        /// UserName and Useremail come from the first row only, so an empty body throws. Every row,
        /// including the first, also becomes a LocationBean. has_euro_economy is true only when
        /// field 13 parses to 1.
        /// </summary>
        static void initUserInfo(String data) 
        {
            locations = new List<LocationBean>();
            List<string[]> list_ar = stringToListArray(data);

            ContextService.UserName = list_ar[0][6].Replace("\"", "");
            ContextService.Useremail = list_ar[0][7].Replace("\"", "");

            foreach (var item in list_ar)
            {
                var entry = new LocationBean()
                {
                    id_cond = int.Parse(item[0]),
                    name = item[1].Replace("\"", ""),
                    id = int.Parse(item[2]),
                    full_name = item[4].Replace("\"", ""),
                    location_email = item[7].Replace("\"", ""),
                    doc_pdf_path = item[9].Replace("\"", ""),

                    has_euro_economy = int.Parse(item[13]) == 1,
                    diretta_label = item[14].Replace("\"", ""),
                };
                locations.Add(entry);
            }
        }

        /// <summary>
        /// For each location the last date entry with the same id wins. A location with no matching
        /// entry keeps whatever updateDate it already had.
        /// </summary>
        static void initLocationUpdateDate() 
        {
            foreach (var user_location in locations)
            {
                foreach (var analysis_date in dates_for_analysis)
                {
                    if (user_location.id == analysis_date.id)
                    {
                        user_location.updateDate = analysis_date.updateDate;
                    }
                }
            }
        }

        /// <summary>
        /// Current is field 4 and Previous is field 5. Fields 2 and 3 are not read.
        /// </summary>
        static void initContatori(String data) 
        {
            room_slots = new List<RoomSlot>();
            List<string[]> list_ar = stringToListArray(data);

            foreach (var item in list_ar)
            {
                var roomslot = new RoomSlot()
                {
                    id = int.Parse(item[0]),
                    Name = item[1].Replace("\"", ""),
                    Current = int.Parse(item[4]),
                    Previous = int.Parse(item[5]),
                };
                room_slots.Add(roomslot);
            }
        }


        /// <summary>
        /// Each Get method copies the matching entries into a new list, so callers can add or
        /// remove items without touching the stored list. Before initDataEngine has run, the stored
        /// lists are empty and the result is empty.
        /// </summary>
        public static List<RoomSlot> GetRoomSlots()
        {
            List<RoomSlot> data = new List<RoomSlot>();
            foreach (var item in room_slots)
            {
                if (item.id == ContextService.current_location_bean.id)
                {
                    data.Add(item);
                }
            }
            return data;
        }

        public static List<LocationBean> GetLocations()
        {
            List<LocationBean> data = new List<LocationBean>();
            foreach (var item in locations)
            {
                if (item.id == ContextService.current_location_bean.id)
                {
                    data.Add(item);
                }
            }
            return data;
        }

        public static List<LocationInfo> GetLocationsInfos()
        {
            List<LocationInfo> data = new List<LocationInfo>();
            foreach (var item in locationInfos)
            {
                if (item.id == ContextService.current_location_bean.id)
                {
                    data.Add(item);
                }
            }
            return data;
        }


        public static List<ChartTripleValue> GetAnalysisData()
        {
            List<ChartTripleValue> data = new List<ChartTripleValue>();
            foreach (var item in chart_triple_values)
            {
                if (item.id == ContextService.current_location_bean.id)
                {
                    data.Add(item);
                }
            }
            return data;
        }

        public static List<ChartTripleValue> GetAnalysisDataByRooms()
        {
            List<ChartTripleValue> data = new List<ChartTripleValue>();
            foreach (var item in chart_triple_values_rooms)
            {
                if (item.id == ContextService.current_location_bean.id)
                {
                    data.Add(item);
                }
            }
            return data;
        }


        public static List<PowerConsumption> GetPowerConsumptionsMiei()
        {
            List<PowerConsumption> data = new List<PowerConsumption>();
            foreach (var item in power_consumptions_list_miei)
            {
                if (item.id == ContextService.current_location_bean.id)
                {
                    data.Add(item);
                }
            }
            return data;
        }

        /// <summary>
        /// Condominium-wide entries are matched on id_cond, not on the location id.
        /// </summary>
        public static List<PowerConsumption> GetPowerConsumptionsCond()
        {
            List<PowerConsumption> data = new List<PowerConsumption>();
            foreach (var item in power_consumptions_list_cond)
            {
                if (item.id == ContextService.current_location_bean.id_cond)
                {
                    data.Add(item);
                }
            }
            return data;
        }


        public static List<StoricConsumption> GetStoricMiei()
        {
            List<StoricConsumption> data = new List<StoricConsumption>();
            foreach (var item in storic_consumptions_list_miei)
            {
                if (item.id == ContextService.current_location_bean.id)
                {
                    data.Add(item);
                }
            }
            return data;
        }

        public static List<StoricConsumption> GetStoricCond()
        {
            List<StoricConsumption> data = new List<StoricConsumption>();
            foreach (var item in storic_consumptions_list_cond)
            {
                if (item.id == ContextService.current_location_bean.id_cond)
                {
                    data.Add(item);
                }
            }
            return data;
        }

        public static List<DataAnalisysDates> GetDatesForAnalysis()
        {
            List<DataAnalisysDates> data = new List<DataAnalisysDates>();
            foreach (var item in dates_for_analysis)
            {
                if (item.id == ContextService.current_location_bean.id)
                {
                    data.Add(item);
                }
            }
            return data;
        }


        public static List<Archive> GetArchives()
        {
            List<Archive> data = new List<Archive>();
            foreach (var item in archives)
            {
                if (item.id == ContextService.current_location_bean.id)
                {
                    data.Add(item);
                }
            }
            return data;
        }

        /// <summary>
        /// Returns the stored list itself, not a filtered copy. It stays valid until the next
        /// initUserInfo assigns a new list.
        /// </summary>
        public static List<LocationBean> GetLocationBeansForUser() 
        {
            return locations;
        }




        /// <summary>
        /// Start as empty lists, so the Get methods work before any data has loaded. Each init
        /// method replaces its list rather than adding to it.
        /// </summary>
        static List<RoomSlot> room_slots = new List<RoomSlot>();
        static List<LocationBean> locations = new List<LocationBean>();
        static List<LocationInfo> locationInfos = new List<LocationInfo>();
        static List<Archive> archives = new List<Archive>();
        static List<ChartTripleValue> chart_triple_values = new List<ChartTripleValue>();
        static List<ChartTripleValue> chart_triple_values_rooms = new List<ChartTripleValue>();
        static List<PowerConsumption> power_consumptions_list_miei = new List<PowerConsumption>();
        static List<PowerConsumption> power_consumptions_list_cond = new List<PowerConsumption>();
        static List<StoricConsumption> storic_consumptions_list_miei = new List<StoricConsumption>();
        static List<StoricConsumption> storic_consumptions_list_cond = new List<StoricConsumption>();
        static List<DataAnalisysDates> dates_for_analysis = new List<DataAnalisysDates>();
    }
}
