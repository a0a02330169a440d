/*
 * Platform hook that maps a file name to a local path.
 */
namespace TransportMap
{
    public interface IFileHelper
    {
        string GetLocalFilePath(string filename);
    }
}
