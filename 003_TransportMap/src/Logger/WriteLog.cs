/*
 * Callback type that receives a single log message string.
 */
namespace TransportMap.Logger
{
    public delegate void WriteLog(string message);
}
