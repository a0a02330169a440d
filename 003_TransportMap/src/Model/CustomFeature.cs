/*
 * Base for map features, holding only the integer identifier that point and line features share.
 */
namespace TransportMap.Model
{
    public class CustomFeature
    {
        public int Identifier { get; set; }
    }
}
