/*
 * Base for entities identified by an integer ID. Equality and the hash code use only ID, so
 * objects with the same ID count as equal in sets, dictionaries and list searches.
 */
namespace TransportMap
{
    public abstract class BaseObject
    {
        public int ID { get; set; }

        public override bool Equals(object obj)
        {
            // Any two BaseObject instances with the same ID are equal, even when they are of
            // different subclasses.
            return (obj is BaseObject) && ((obj as BaseObject).ID == ID);
        }

        public override int GetHashCode()
        {
            return ID;
        }
    }
}
