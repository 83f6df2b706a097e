using dordanix.Views;
using Xamarin.Forms;

namespace dordanix.Services
{
    /// <summary>
    /// Static router that swaps whole pages or the Detail pane of the shared Explorer menu page by
    /// view class name.
    /// </summary>
    static class NavigationService
    {
        static Explorer explorer = null;
        public static string pageRequest = "";

        /// <summary>
        /// Must be called before presentMenu, lockMenu or a Detail navigation, which use explorer
        /// without a null check.
        /// </summary>
        public static void setExplorer(Explorer explorer_)
        {
            explorer = explorer_;
        }
        public static void setMenuTitle(string title)
        {
            if (explorer != null)
            {
                ((MenuPage)explorer.Master).updateTitleLabel(title);
            }
        }

        public static void presentMenu(bool present)
        {
            explorer.IsPresented = present;
        }
        
        public static void lockMenu(bool locked)
        {

            explorer.IsGestureEnabled = !locked;
        }

        /// <summary>
        /// Names starting with "Detail" load into the Explorer's Detail pane and close the menu;
        /// any other name replaces MainPage. The name needs at least six characters for Substring.
        /// Exceptions, including an unknown name, are only logged.
        /// </summary>
        public static void navigate(string name)
        {
            try
            {
                Page new_page = (Page)System.Activator.CreateInstance(System.Type.GetType("dordanix.Views." + name));
                if (name.Substring(0, 6) == "Detail")
                {
                    // Creating a new Explorer here only works if its constructor registers itself
                    // via setExplorer, since the next line uses the static field.
                    if (!(Application.Current.MainPage is Explorer))
                    {
                        Application.Current.MainPage = new Explorer();
                    }
                    explorer.Detail = new_page;
                    presentMenu(false);
                }
                else
                {
                    Application.Current.MainPage = new_page;
                }
            }
            catch(System.Exception e)
            {
                DebugService.log(e.InnerException?.ToString() + " - " + e.Message + ":\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// Stores the request so goToPageRequest can later navigate to that page.
        /// </summary>
        public static void navigateAndSetRequest(string name, string request)
        {
            pageRequest = request;
            NavigationService.navigate(name);
        }

        public static void goToPageRequest()
        {
            NavigationService.navigate(pageRequest);
        }

        public static void logout()
        {
            navigate("LoginPage");
        }
    }
}
