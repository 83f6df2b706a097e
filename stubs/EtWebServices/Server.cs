// Stand-in for the web service the app calls, ETWebServices.svc (single endpoint GetService, see shared/DESIGN.md
// "The web service, as the app reads it"), on loopback. State lives in memory, seeded from data.json; every reply
// is computed from it and from the request. Archives and instructions are served as tiny PDFs under /files/NAME.
// Run by itself, it prints its address (for DORDANIX_BASE_URL) and serves until it is stopped.
#pragma warning disable CS0649 // fields filled from data.json
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace EtWebServices
{
    public class User { public string Email, Password, Name, Phone, FiscalCode; public bool Push; public List<int> Flats = new(); }
    public class Ticket { public int Number, Photo; public string Email, Category, Description; }
    class Building { public int Id; public string Name, Address, Number, Cap, City, Province; }
    class Archive { public int Id; public string Name, Sub, File; }
    class Message { public int Id, Flat; public string To, Title, Body, Sent; public bool Read; }

    class Room
    {
        public string Name, Serial = "", Code;
        public int Current, Previous;
        public bool Buttons = true, Closable = true;
        public List<int[]> Analysis = new();  // per month of Data.Months: one value per season of Data.Seasons
        public int[] Monthly;                 // flats read "in diretta": consumption per month, the last is the reading's
    }

    class Flat
    {
        public int Id, Building, Euro;
        public string Name, Title, Interno, Piano, Scala, Inquilino, Proprietario, UpdateDate, Diretta = "", DirettaDate;
        public decimal EuroPerUc, Factor, Quota;
        public List<Room> Rooms = new();
        public Dictionary<string, int> History = new();
        public List<Archive> Archives = new();
    }

    class Data
    {
        public List<string> Seasons, Months;
        public string Logo, HelpPhone, Instructions;
        public List<User> Users;
        public List<Building> Buildings;
        public List<Flat> Flats;
        public List<Message> Messages;
        public List<Ticket> Tickets;
    }

    class HttpError : Exception { public readonly int Status; public HttpError(int status) : base(status.ToString()) { Status = status; } }

    public class Server
    {
        const int MaxBody = 64 * 1024;  // the app itself refuses photos of 45000 base64 characters or more
        static readonly JsonSerializerOptions Options = new() { IncludeFields = true, PropertyNameCaseInsensitive = true };

        readonly HttpListener listener = new();
        readonly string dataFile, root;
        readonly Dictionary<string, User> sessions = new();
        Data data;

        public string BaseUrl => root + "ETWebServices.svc/";
        public bool Failing { get; set; }
        public IReadOnlyList<User> Users { get { lock (this) return data.Users.ToList(); } }
        public IReadOnlyList<Ticket> Tickets { get { lock (this) return data.Tickets.ToList(); } }

        Server(string dataFile, int port)
        {
            this.dataFile = dataFile;
            root = "http://127.0.0.1:" + port + "/";
            Reset();
        }

        public static Server Start(string dataFile = null)
        {
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            var server = new Server(dataFile ?? Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "data.json"), port);
            server.listener.Prefixes.Add(server.root);
            server.listener.Start();
            _ = server.Loop();
            return server;
        }

        /// Back to the seed, or to the state held by another data file (a test's).
        public void Reset(string file = null)
        {
            lock (this)
            {
                data = JsonSerializer.Deserialize<Data>(File.ReadAllText(file ?? dataFile), Options);
                sessions.Clear();
            }
        }

        public void Stop() => listener.Close();

        public static void Main()
        {
            Console.WriteLine(Start().BaseUrl);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            int status = 200;
            string type = "application/json; charset=utf-8";
            byte[] reply;
            try
            {
                var body = new MemoryStream();
                request.InputStream.CopyTo(body);
                string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
                if (Failing) throw new HttpError(500);
                if (request.HttpMethod == "GET" && path.StartsWith("/files/"))
                {
                    reply = FileBytes(path.Substring(7));
                    type = "application/pdf";
                }
                else if (request.HttpMethod == "POST" && path == "/ETWebServices.svc/GetService")
                {
                    if (body.Length > MaxBody) throw new HttpError(413);
                    var (name, parameters) = ParseRequest(Encoding.UTF8.GetString(body.ToArray()));
                    lock (this) reply = Encoding.UTF8.GetBytes(Call(name, parameters));
                }
                else throw new HttpError(404);
            }
            catch (Exception e)
            {
                status = e is HttpError h ? h.Status : 500;
                type = "text/plain";
                reply = Encoding.UTF8.GetBytes(e is HttpError ? "" : e.ToString());
            }
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = type;
                context.Response.ContentLength64 = reply.Length;
                context.Response.OutputStream.Write(reply);
                context.Response.Close();
            }
            catch (Exception) { }  // the client went away
        }

        /// Body: { "Name" : "<service>", "Parameters" : [{"Key": "<k>" , "Value": "<v>"}, ...] }, Parameters either the
        /// array or a string holding it. A body that is not JSON (values written unescaped, a quote or a new line in a
        /// ticket's text) has its own layout read as it is.
        static (string, Dictionary<string, string>) ParseRequest(string text)
        {
            var parameters = new Dictionary<string, string>();
            try
            {
                using var document = JsonDocument.Parse(text);
                var list = document.RootElement.GetProperty("Parameters");
                using var inner = list.ValueKind == JsonValueKind.String ? JsonDocument.Parse(list.GetString()) : null;
                foreach (var pair in (inner?.RootElement ?? list).EnumerateArray())
                    parameters[pair.GetProperty("Key").GetString()] = pair.GetProperty("Value").GetString();
                return (document.RootElement.GetProperty("Name").GetString(), parameters);
            }
            catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException)
            {
                var name = Regex.Match(text, "\"Name\" : \"([^\"]*)\"");
                if (!name.Success) throw new HttpError(400);
                foreach (Match m in Regex.Matches(text, "\\{\"Key\": \"(.*?)\" , \"Value\": \"(.*?)\"\\}(?=,\n\\{\"Key\": |\n\\])", RegexOptions.Singleline))
                    parameters[m.Groups[1].Value] = m.Groups[2].Value;
                return (name.Groups[1].Value, parameters);
            }
        }

        string Call(string service, Dictionary<string, string> parameters)
        {
            string Arg(string key) => parameters.TryGetValue(key, out var value) && value != null ? value : throw new HttpError(400);
            User Caller() => sessions.TryGetValue(Arg("SessionToken"), out var user) ? user : throw new HttpError(401);
            Flat FlatArg() => int.TryParse(Arg("idUnitaImmobiliare"), out int id) ? FlatById(id) ?? throw new HttpError(404) : throw new HttpError(400);
            var ok = MainReply(Row("ok"));
            switch (service)
            {
                case "Logon":
                {
                    var user = UserByEmail(Arg("LoginName"));
                    if (user == null || user.Password != Arg("Password")) throw new HttpError(401);
                    string token = Guid.NewGuid().ToString("N");
                    sessions[token] = user;
                    return MainReply(Row(token));
                }
                case "GetData":
                    return GetData(Caller());
                case "GetMessages":
                {
                    var user = Caller();
                    var mine = data.Messages.Where(m => Same(m.To, user.Email)).OrderByDescending(m => m.Sent).ToList();
                    if (Arg("GetMessageUnread") == "true") return MainReply(Row(mine.Count(m => !m.Read)));
                    return MainReply(mine.Select(m => Row(m.Id, m.Title, m.Body, m.Read, m.Sent.Substring(11),
                        m.Sent.Substring(8, 2) + "-" + m.Sent.Substring(5, 2) + "-" + m.Sent.Substring(0, 4), "", FlatById(m.Flat)?.Title ?? "")).ToArray());
                }
                case "MessageRead":
                {
                    var user = Caller();
                    var ids = Arg("Messages").Split(',').Select(s => s.Trim()).ToList();
                    foreach (var m in data.Messages.Where(m => Same(m.To, user.Email) && ids.Contains(m.Id.ToString()))) m.Read = true;
                    return ok;
                }
                case "SaveOptions":
                    Caller().Push = Arg("EnablePushNotifications").Equals("true", StringComparison.OrdinalIgnoreCase);
                    return ok;
                case "ChangePw":
                {
                    var user = UserByEmail(Arg("Email"));
                    if (user == null || user.Password != Arg("OldPw")) throw new HttpError(401);
                    if (Arg("NewPw").Trim() == "") throw new HttpError(400);
                    user.Password = Arg("NewPw");
                    return ok;
                }
                case "LostPw":
                    (UserByEmail(Arg("Email")) ?? throw new HttpError(404)).Password = NewPassword();
                    return ok;
                case "SaveHouseDetail":
                {
                    var user = UserByEmail(Arg("UserName"));
                    if (user == null || !int.TryParse(Arg("HouseID"), out int id) || !user.Flats.Contains(id)) throw new HttpError(401);
                    if (!Plain(Arg("Title"))) throw new HttpError(400);
                    FlatById(id).Title = Arg("Title");
                    return ok;
                }
                case "SaveTicket":
                {
                    var user = UserByEmail(Arg("Email")) ?? throw new HttpError(401);
                    if (Arg("Category").Trim() == "") throw new HttpError(400);
                    byte[] photo;
                    try { photo = Convert.FromBase64String(Arg("Photo0")); }
                    catch (FormatException) { throw new HttpError(400); }
                    var ticket = new Ticket
                    {
                        Number = data.Tickets.Select(t => t.Number).DefaultIfEmpty(1000).Max() + 1,
                        Email = user.Email, Category = Arg("Category"), Description = Arg("Description"), Photo = photo.Length,
                    };
                    data.Tickets.Add(ticket);
                    return MainReply(Row(ticket.Number));
                }
                case "Register":
                case "RegisterRad":
                    return Register(service == "RegisterRad", Arg);
                case "GetEcoData":
                    return Eco(FlatArg());
                case "GetDiretta":
                    return Diretta(FlatArg(), parameters.GetValueOrDefault("ButtonPressed"));
                default:
                    throw new HttpError(400);
            }
        }

        /// Register answers "1" when the allocator (Matricola) needs its code, which RegisterRad then checks; a new
        /// user gets the allocator's flat and a password of their own (read it from Users).
        string Register(bool withCode, Func<string, string> Arg)
        {
            string email = Arg("Email").Trim(), serial = Arg("Matricola").Trim();
            var match = data.Flats.SelectMany(f => f.Rooms.Select(r => (flat: f, room: r))).FirstOrDefault(x => serial != "" && x.room.Serial == serial);
            object[] refusal =
                !new[] { email, Arg("Name"), Arg("Surname"), Arg("Number"), Arg("CodiceFisc") }.All(Plain) ? Row("0", "Dati non validi", "Controlla i dati inseriti")
                : UserByEmail(email) != null ? Row("0", "Email già registrata", "Usa il recupero della password")
                : match.room == null ? Row("0", "Matricola sconosciuta", "Controlla la matricola del ripartitore")
                : match.room.Code != null && !withCode ? Row("1", "Codice richiesto", "Inserisci il codice del ripartitore")
                : match.room.Code != null && Arg("CodiceRad").Trim() != match.room.Code ? Row("0", "Codice errato", "Il codice non corrisponde alla matricola")
                : null;
            if (refusal != null) return MainReply(refusal);
            data.Users.Add(new User
            {
                Email = email, Password = NewPassword(), Name = Arg("Name").Trim() + " " + Arg("Surname").Trim(), Push = true,
                Phone = Arg("Number"), FiscalCode = Arg("CodiceFisc"), Flats = { match.flat.Id },
            });
            return MainReply(Row(withCode ? "1" : "0", "Registrazione completata", "La password è stata inviata a " + email));
        }

        string GetData(User user)
        {
            var flats = user.Flats.Select(FlatById).Where(f => f != null).ToList();
            var buildings = flats.Select(f => f.Building).Distinct().ToList();
            IEnumerable<Flat> In(int building) => data.Flats.Where(f => f.Building == building);
            return Reply(
                ("Flats", flats.Select(f => Row(f.Building, f.Name, f.Id, "", f.Title, "", user.Name, user.Email, "",
                    f.Archives.Count > 0 ? FileUrl(f.Archives[0].File) : "", "", "", "", f.Euro, f.Diretta))),
                ("Archives", flats.SelectMany(f => f.Archives.Select(a => Row(a.Id, a.Name, a.Sub, FileUrl(a.File), f.Id)))),
                ("FlatData", flats.Select(f =>
                {
                    var b = data.Buildings.First(x => x.Id == f.Building);
                    return Row(b.Name, b.Address, b.Number, b.Cap, b.City, b.Province, f.Id, b.Id, f.Interno, f.Piano, f.Scala, "", f.Inquilino, f.Proprietario);
                })),
                ("Allocators", flats.SelectMany(f => f.Rooms.Select((r, i) => Row(f.Id, r.Name, r.Serial, i + 1, Reading(f, r)[0], Reading(f, r)[1])))),
                ("Analysis", flats.SelectMany(f => data.Months.Select((month, i) => (month, i, rows: f.Rooms.Where(r => r.Analysis.Count > i).Select(r => r.Analysis[i]).ToList()))
                    .Where(x => x.rows.Count > 0)
                    .Select(x => Row(f.Id, x.i + 1, x.month, x.rows.Sum(v => v[0]), x.rows.Sum(v => v[1]), x.rows.Sum(v => v[2]))))),
                ("AnalysisByRoom", flats.SelectMany(f => data.Months.SelectMany((month, i) => f.Rooms.Where(r => r.Analysis.Count > i)
                    .Select(r => Row(f.Id, i + 1, month, r.Name, r.Analysis[i][0], r.Analysis[i][1], r.Analysis[i][2]))))),
                ("FlatConsumption", flats.Select(f => Row(f.Building, f.Id, Consumption(f, 0), Consumption(f, 1)))),
                ("BuildingConsumption", buildings.Select(b => Row(b, In(b).Sum(f => Consumption(f, 0)), In(b).Sum(f => Consumption(f, 1))))),
                ("FlatHistory", flats.SelectMany(f => f.History.Select((h, i) => Row(f.Id, i + 1, h.Key, h.Value)))),
                ("BuildingHistory", buildings.SelectMany(b => In(b).SelectMany(f => f.History).GroupBy(h => h.Key).OrderBy(g => g.Key)
                    .Select((g, i) => Row(b, i + 1, g.Key, g.Sum(h => h.Value))))),
                ("Dates", flats.Select(f => new object[] { f.Id, f.UpdateDate }.Concat(data.Seasons).ToArray())),
                ("Customer", new[] { Row(data.Logo, data.HelpPhone, FileUrl(data.Instructions)) }),
                ("Options", new[] { Row(user.Push) }));
        }

        /// A row per room: [flat id, building, room number, room, then (uc, euro) for the usual setting, raised 1 to 3,
        /// lowered 1 to 3 and closed (null when the radiator cannot close), quota, rounding, 4 unused, show_buttons].
        /// The season's estimate is the room's consumption so far times the flat's factor; each step is 10%.
        string Eco(Flat flat) => MainReply(flat.Rooms.Select((r, i) =>
        {
            int now = Reading(flat, r)[0];
            var row = new List<object> { flat.Id, flat.Building, i + 1, r.Name };
            void Add(decimal? uc) { row.Add(uc == null ? null : Math.Round(uc.Value, 1)); row.Add(uc == null ? null : Math.Round(uc.Value * flat.EuroPerUc, 2)); }
            foreach (int step in new[] { 0, 1, 2, 3, -1, -2, -3 }) Add(now * flat.Factor * (1 + 0.1m * step));
            Add(r.Closable ? now : null);
            row.AddRange(new object[] { flat.Quota, 0, null, null, null, null, r.Buttons });
            return row.ToArray();
        }).ToArray());

        /// Sections: the reading's date, [room, consumption this season] rows and a total, then for each period
        /// (or only the one ButtonPressed names; none with "First Page") [period, room, new, old, percent] comparing
        /// the period with the same months a year before (percent null when there is nothing to compare with).
        static string Diretta(Flat flat, string button)
        {
            if (flat.Diretta == "") throw new HttpError(404);
            var rooms = flat.Rooms.Where(r => r.Monthly != null).ToList();
            int season = SeasonMonths(flat);
            var sections = new List<(string, IEnumerable<object[]>)>
            {
                ("Date", new[] { Row(flat.DirettaDate) }),
                ("FirstPage", rooms.Select(r => Row(r.Name, Span(r, season)[0])).Append(Row("Totale stagione", rooms.Sum(r => Span(r, season)[0])))),
            };
            foreach (var (period, months) in new[] { ("Ultimo Mese", 1), ("Ultimi 3 Mesi", 3), ("Ultimo Anno", 12), ("Inizio Stagione", season) })
                if (button == null || button == period)
                    sections.Add((period, rooms.Select(r =>
                    {
                        var s = Span(r, months);
                        return Row(period, r.Name, s[0], s[1], s[1] == 0 ? null : Math.Round((s[0] - s[1]) * 100m / s[1], 2));
                    })));
            return Reply(sections.ToArray());
        }

        /// Months of the heating season (from October) up to the month of the reading.
        static int SeasonMonths(Flat flat)
        {
            int month = int.Parse(flat.DirettaDate.Substring(5, 2));
            return month >= 10 ? month - 9 : month + 3;
        }

        /// [consumption of the last `months` months, of the same months a year before].
        static int[] Span(Room r, int months)
        {
            int n = r.Monthly.Length;
            return new[] { r.Monthly[(n - months)..].Sum(), r.Monthly[(n - 12 - months)..(n - 12)].Sum() };
        }

        /// [current, previous] of an allocator: read, or for a flat read "in diretta" this season's months so far.
        static int[] Reading(Flat flat, Room r) => r.Monthly != null ? Span(r, SeasonMonths(flat)) : new[] { r.Current, r.Previous };

        static int Consumption(Flat flat, int which) => flat.Rooms.Sum(r => Reading(flat, r)[which]);

        byte[] FileBytes(string name)
        {
            lock (this)
            {
                if (name == data.Instructions) return Pdf("Istruzioni per l'uso dell'app");
                foreach (var flat in data.Flats)
                    foreach (var a in flat.Archives.Where(a => a.File == name))
                        return Pdf(a.Name + " - " + a.Sub + " - " + flat.Title);
                throw new HttpError(404);
            }
        }

        /// A one-page PDF showing one line of text.
        static byte[] Pdf(string text)
        {
            text = new string(text.Select(c => c > 255 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            string content = "BT /F1 16 Tf 50 780 Td (" + text + ") Tj ET";
            string[] objects =
            {
                "<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[3 0 R]/Count 1>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 595 842]/Resources<</Font<</F1 4 0 R>>>>/Contents 5 0 R>>",
                "<</Type/Font/Subtype/Type1/BaseFont/Helvetica/Encoding/WinAnsiEncoding>>",
                "<</Length " + content.Length + ">>\nstream\n" + content + "\nendstream",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var xref = new StringBuilder("xref\n0 6\n0000000000 65535 f \n");
            for (int i = 0; i < objects.Length; i++)
            {
                xref.Append(pdf.Length.ToString("D10") + " 00000 n \n");
                pdf.Append(i + 1 + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            int start = pdf.Length;
            pdf.Append(xref).Append("trailer\n<</Size 6/Root 1 0 R>>\nstartxref\n" + start + "\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }

        string FileUrl(string name) => root + "files/" + name;

        User UserByEmail(string email) => data.Users.FirstOrDefault(u => Same(u.Email, email.Trim()));

        Flat FlatById(int id) => data.Flats.FirstOrDefault(f => f.Id == id);

        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        /// Text the app's parsers can read back from a cell: no comma, quote, bracket, backslash or "Value".
        static bool Plain(string text) => text.Trim() != "" && text.IndexOfAny(",\"[]\\".ToCharArray()) < 0 && !text.Contains("Value");

        static string NewPassword() => Guid.NewGuid().ToString("N").Substring(0, 8);

        static object[] Row(params object[] cells) => cells;

        static string MainReply(params object[][] rows) => Reply(("Main", rows));

        /// {"Results":[{"Key":"<section>","Value":<rows>},...]}, written as WCF's JSON serializer writes it.
        static string Reply(params (string Key, IEnumerable<object[]> Rows)[] sections) =>
            "{\"Results\":[" + string.Join(",", sections.Select(s => "{\"Key\":" + Json(s.Key) + ",\"Value\":" + Json(s.Rows) + "}")) + "]}";

        static string Json(object value) => value switch
        {
            null => "null",
            string s => "\"" + string.Concat(s.Select(c => c switch
            {
                '"' => "\\\"", '\\' => "\\\\", '/' => "\\/", < ' ' => "\\u" + ((int)c).ToString("x4"), _ => c.ToString(),
            })) + "\"",
            bool b => b ? "true" : "false",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            IEnumerable e => "[" + string.Join(",", e.Cast<object>().Select(Json)) + "]",
            _ => throw new ArgumentException(value.GetType().Name),
        };
    }
}
