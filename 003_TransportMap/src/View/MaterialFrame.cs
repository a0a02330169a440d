/*
 * Frame with a bindable float Elevation whose default is 4, so bindings and styles can set it.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TransportMap.View
{
    public class MaterialFrame : Frame
    {
        public static BindableProperty ElevationProperty = BindableProperty
            .Create("Elevation", typeof(float), typeof(MaterialFrame), 4f);

        public float Elevation
        {
            get => (float)GetValue(ElevationProperty);
            set => SetValue(ElevationProperty, value);
        }

        public MaterialFrame()
        {
        }
    }
}
