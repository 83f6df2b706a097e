/*
 * Decides the first page at launch and subscribes the device to push topics. The constructor reads
 * the stored token and user data, starts media setup and version tracking, and then chooses a
 * page. It shows the overview page only when both stored values are non-empty, the stored version
 * marker matches this build and the data engine accepts the user data; every other case goes to
 * login. OnStart runs mainChannelRegister, which subscribes to a topic built from the saved email
 * and to a shared core channel. The static channels list is shared by all topic calls, so each
 * name is subscribed at most once per process.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using dordanix.Services;
using dordanix.Views;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.FirebasePushNotification;

namespace dordanix
{
    public partial class App : Application
    {
        public const bool DEBUG_MODE = false;
        public const bool FORCE_DEBUG_LOG = true;

        public const int MAX_CHARS_BEFORE_ELLIPSIS = 25;

        /// <summary>
        /// Names subscribed during this process; the list lives only in memory, so it starts empty
        /// on each launch.
        /// </summary>
        public static List<string> channels = new List<string>();

        /// <summary>
        /// Cuts txt to amount characters and appends an ellipsis, e.g. "abcdef" with amount 3 gives
        /// "abc…"; a string of exactly amount characters is returned unchanged.
        /// </summary>
        public static string handleLongTitle(string txt, int amount)
        {
            if (txt.Length > amount)
            {
                return (txt.Substring(0, amount) + "…");
            }
            return txt;
        }

        /// <summary>
        /// Resolves true when the "Si" button is pressed and false for "No".
        /// </summary>
        public static async Task<bool> askDialog(string title, string text) => await Current.MainPage.DisplayAlert(title, text, "Si", "No");

        public static void errorDialog(string title, string text)
        {
            // The alert is not awaited, so the caller continues while it is still on screen.
            Current.MainPage.DisplayAlert(title, text, "Ok");
        }

        public App()
        {
            InitializeComponent();

            string token_ = FileIoService.Read("token");
            string userJson = FileIoService.Read("all_user_data");

            // initMedia is async void, so the constructor goes on without waiting for the media
            // plugin to finish initializing.
            initMedia();

            VersionTracking.Track();

            Tools.CallMeOnAppearing.doCallMeOnAppearing();

            string app_version = VersionTracking.CurrentVersion + " - " + VersionTracking.CurrentBuild;

            // Because of short-circuiting, resetTokenTest runs only when both stored values are
            // non-empty, so the version marker is written only in that case.
            if (userJson == "" || token_ == "" || !resetTokenTest(app_version))
            {
                MainPage = new LoginPage();
            }
            else
            {
                ContextService.SessionToken = token_;

                // If the stored user data cannot start the data engine, login is shown even though
                // the session token has already been assigned.
                if (DataService.initDataEngine(userJson))
                {
                    MainPage = new OverviewPage();
                }
                else
                {
                    MainPage = new LoginPage();
                }
            }
        }

        /// <summary>
        /// Receives the "version - build" string. A mismatch is written back before returning false,
        /// so only one launch per update is forced to log in.
        /// </summary>
        bool resetTokenTest(string app_version)
        {
            if (FileIoService.Read("reset_token") != app_version)
            {
                FileIoService.Write("reset_token", app_version);
                return false; // dont forget to flush the login mem for the new app version!
            }
            return true;
        }

        async void initMedia()
        {
            await Plugin.Media.CrossMedia.Current.Initialize();
        }

        /// <summary>
        /// Lowercases each character and keeps only the ASCII letters a to z and the digits,
        /// dropping everything else, e.g. "Ab.9@x" gives "ab9x".
        /// </summary>
        public static string onlyAlphaNumerical(string baseStr)
        {
            string ret = "";
            for (int i = 0; i < baseStr.Length; i++)
            {
                char ch = char.ToLower(baseStr[i]);
                if (ch == 'a' || ch == 'b' || ch == 'c' || ch == 'd' || ch == 'e' || ch == 'f' || ch == 'g' || ch == 'h' || ch == 'i' || ch == 'l' || ch == 'm' || ch == 'n' || ch == 'o' || ch == 'p' || ch == 'q' || ch == 'r' || ch == 's' || ch == 't' || ch == 'u' || ch == 'v' || ch == 'z' || ch == 'x' || ch == 'y' || ch == 'w' || ch == 'k' || ch == 'j' || ch == '0' || ch == '1' || ch == '2' || ch == '3' || ch == '4' || ch == '5' || ch == '6' || ch == '7' || ch == '8' || ch == '9')
                {
                    ret += ch;
                }
            }
            return ret;
        }

        public static string getEmailFormattedForTopic()
        {
            string email = FileIoService.Read("last_valid_email");
            // With no saved email, an empty string is returned so that registerToEmail can skip
            // the email topic.
            if(email == "")
            {
                return "";
            }
            return onlyAlphaNumerical(email);
        }

        protected async override void OnStart()
        {
            // Handle when your app starts
            await mainChannelRegister();
        }

        public static async Task<int> mainChannelRegister()
        {
            // Each registration has its own try block, so a failure on the email topic still lets
            // the core channel register; the method returns 0 in every case.
            try
            {
                await registerToEmail();
            }
            catch(Exception ex)
            {
                DebugService.log(ex);
            }

            try
            {
                await registerBaseChannel();
            }
            catch (Exception ex)
            {
                DebugService.log(ex);
            }
            return 0;
        }

        public static async Task<int> registerToEmail()
        {
            string email = getEmailFormattedForTopic();
            // -1 signals that no email was saved and nothing was subscribed.
            if (email == "") return -1;
            registerNewTopic(email);
            return 0;
        }

        public static async Task<int> registerBaseChannel()
        {
            registerNewTopic(ElviNex.AzureConstants.NotificationCoreChannel);
            return 0;
        }

        public static bool registerNewTopic(string ch_name)
        {
            try
            {
                // Subscribe runs before the name is recorded, so a failed subscription is not
                // added and a later call will try again; a name already in the list returns true
                // without subscribing.
                if (channels.IndexOf(ch_name) < 0)
                {
                    CrossFirebasePushNotification.Current.Subscribe(ch_name);
                    channels.Add(ch_name);
                }
                return true;
            }
            catch(Exception ex)
            {
                DebugService.log(ex);
                return false;
            }
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
