/*
 * Lists transport kinds numbered one to eight, so the default zero names none.
 */
namespace TransportMap.Model
{
    /// <summary>
    /// Transport types.
    /// </summary>
    public enum TransportType
    {
        Metro = 1, Bus = 2, Tram = 3, Train = 4, Ferry = 5,
        Funicular = 6, CableCar = 7, River = 8
    }
}
