/*
 * Declares a Xamarin.Forms View subclass that adds no state or behavior of its own.
 */
using Xamarin.Forms;

namespace TransportMap
{
	//https://forums.xamarin.com/discussion/55947/mapview-with-custom-control-ios-and-android

	//https://stackoverflow.com/questions/46518040/changing-how-a-map-is-displayed-in-xamarin
	public class XamarinMapView : Xamarin.Forms.View
	{
		/// <summary>
		/// Does nothing beyond the base View constructor.
		/// </summary>
		public XamarinMapView ()
		{
		}
	}
}
