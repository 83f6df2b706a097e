/*
 * Entry with white text and placeholder; on iOS it also applies the iOSPaddedEntry style from the
 * application resources.
 */
using Xamarin.Forms;

namespace dordanix.Tools.CustomRenderers
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
            PlaceholderColor = Color.White;
            TextColor = Color.White;

            if (Device.RuntimePlatform == "iOS") { Style = (Style)Application.Current.Resources["iOSPaddedEntry"]; }
        }
    }

}
