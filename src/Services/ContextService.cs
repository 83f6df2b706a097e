/*
 * Holds the app's shared session state in static properties that any page can read or replace:
 * credentials, session token, notifications, meter data and the current flat's details. It also
 * hashes passwords for storage and checks them, and it turns stored dates into Italian text. It
 * decides whether a user is logged in from files kept by FileIoService.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Xamarin.Forms;

using dordanix.Models;
using dordanix.Services;

namespace dordanix.Services
{
    static class ContextService
    {

        // MODULES
        public static Grid customGridMenuRowStyler { get; set; } = new Grid();

        // CREDENZIALI DI ACCESSO

        public static string Useremail { get; set; }
        public static string UserName { get; set; }
        public static string Password { get; set; }

        /// <summary>
        /// What is stored for a password: a random salt and its salted PBKDF2 hash, "salt:hash" in
        /// Base64, so the device's files never hold the password itself.
        /// </summary>
        public static string hashPassword(string password)
        {
            // A fresh 16-byte salt is drawn on each call, so hashing the same password twice
            // yields different stored text.
            byte[] salt = new byte[16];
            using (var random = RandomNumberGenerator.Create()) random.GetBytes(salt);
            return Convert.ToBase64String(salt) + ":" + hashPassword(password, salt);
        }

        static string hashPassword(string password, byte[] salt)
        {
            // Runs 10000 PBKDF2 iterations and takes 32 bytes; a null password is hashed as an
            // empty one. Changing either number makes every stored hash stop matching.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password ?? "", salt, 10000))
                return Convert.ToBase64String(pbkdf2.GetBytes(32));
        }

        /// <summary>
        /// Whether password is the one whose hashPassword text is stored; never for an empty store.
        /// </summary>
        public static bool passwordMatches(string stored, string password)
        {
            // Base64 never contains a colon, so a well-formed value splits into exactly two parts
            // and anything else is rejected. stored must not be null.
            string[] salt_hash = stored.Split(':');
            return salt_hash.Length == 2 && hashPassword(password, Convert.FromBase64String(salt_hash[0])) == salt_hash[1];
        }
        
        public static string SessionToken { get; set; }
        public static string base64Image { get; set; }

        public static string HelpPhone { get; set; }
        public static string InstructionsPdfPath { get; set; }

        // ASSISTENZA TECNICA
        public static string UpdateDate { get; set; } = "";

        // NOTIFICHE
        public static List<UserMessage> messages { get; set; } = new List<UserMessage>();

        // METERS DATA
        public static List<EcoData> eco_data { get; set; } = new List<EcoData>();

        // DIRETTA DATA - RIEPILOGO
        public static DirettaDataStore diretta_data { get; set; } = new DirettaDataStore();

        public static string getFormattedDate()
        {
            // The explicit update date wins; otherwise the date from the diretta summary is used.
            if (UpdateDate != "")
            {
                return processDate(UpdateDate);
            }

            if (diretta_data.data_analisys != "")
            {
                return processDate(diretta_data.data_analisys);
            }

            return "";
        }

        public static string processDate(string date)
        {
            if (String.IsNullOrEmpty(date)) { return ""; }
            // Any non-empty text shorter than five characters is reported as missing data.
            if(date.Length<5) { return "Dati Assenti"; }

            // Expects year, month and day separated by hyphens. At least three parts are needed,
            // or the indexing below throws. An input of year-03-day returns day marzo year, and an
            // unknown month leaves the name empty between the two spaces.
            string[] splitDate = date.Split(new[] { "-" }, 10000, StringSplitOptions.RemoveEmptyEntries);
            string month = splitDate[1];
            string result = "";

            if (month == "01") { result = "gennaio"; }
            if (month == "02") { result = "febbraio"; }
            if (month == "03") { result = "marzo"; }
            if (month == "04") { result = "aprile"; }
            if (month == "05") { result = "maggio"; }
            if (month == "06") { result = "giugno"; }
            if (month == "07") { result = "luglio"; }
            if (month == "08") { result = "agosto"; }
            if (month == "09") { result = "settembre"; }
            if (month == "10") { result = "ottobre"; }
            if (month == "11") { result = "novembre"; }
            if (month == "12") { result = "dicembre"; }

            return splitDate[2] + " " + result + " " + splitDate[0];
        }

        public static bool isLoggedIn()
        {
            string user = FileIoService.Read("all_user_data");
            string token = FileIoService.Read("token");

            // Logged in means both the stored user data and the stored token are non-empty; the
            // in-memory SessionToken is not consulted.
            return (user != "") && (token != "");
        }

        public static bool push_notification_opt { get; set; }

        public static LocationBean current_location_bean { get; set; }

        public static string condominio { get; set; }
        public static string indirizzo { get; set; }
        public static string interno { get; set; }
        public static string piano { get; set; }
        public static string scala { get; set; }
        public static string inquilino { get; set; }
        public static string proprietario { get; set; }

    }
}
