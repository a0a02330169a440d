/*
 * Two alignment values, left and right.
 */
namespace TransportMap.Model
{
    public enum LabelAlign
    {
        Left, Right
    }
}
