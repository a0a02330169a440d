/*
 * Entry preset with a grey placeholder and font size 16.
 */
using Xamarin.Forms;

namespace TransportMap.View
{
    public class MaterialEntry : Entry
    {
        public MaterialEntry()
        {
            PlaceholderColor = Color.FromHex("#9E9E9E");
            FontSize = 16;
        }
    }
}
