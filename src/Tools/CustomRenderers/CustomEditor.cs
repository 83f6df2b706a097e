/*
 * Editor with white text and placeholder, set once when it is constructed.
 */
using Xamarin.Forms;

namespace dordanix.Tools.CustomRenderers
{
    public class CustomEditor : Editor
    {
        public CustomEditor()
        {
            PlaceholderColor = Color.White;
            TextColor = Color.White;
        }
    }
}
