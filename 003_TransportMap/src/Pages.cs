/*
 * Three page identifiers with fixed integer values 0 to 2.
 */
namespace TransportMap
{
    public enum Pages
    {
        MAIN = 0,
        ROUTES = 1,
        SCHEDULE = 2,
    }
}
