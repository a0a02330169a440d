/*
 * Decides whether two transport types count as alike.
 */
namespace TransportMap.Model
{
    public class TransportTypeComparer
    {
        /// <summary>
        /// True for equal types, for Metro with Train or Tram, and for Tram with Metro or Train.
        /// Argument order matters: a Train passed first matches only Train.
        /// </summary>
        public static bool IsSimilar(TransportType type1, TransportType type2)
        {
            if (type1 == type2)
                return true;

            if ((type1 == TransportType.Metro && (type2 == TransportType.Train || type2 == TransportType.Tram)) ||
                (type1 == TransportType.Tram && (type2 == TransportType.Metro || type2 == TransportType.Train)))
                return true;

            return false;
        }
    }
}
