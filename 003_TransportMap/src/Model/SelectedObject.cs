/*
 * Wraps a selected value, fixed at construction, with a mutable Focus flag that starts false.
 */
namespace TransportMap.Model
{
    public class SelectedObject
    {
        public bool Focus { get; set; } = false;

        public object Value { get; private set; }

        public SelectedObject(object value)
        {
            this.Value = value;
        }
    }
}
