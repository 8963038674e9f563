/*
 * Stand-in for the ManagedUPnP library: takes the library's log lines. The stand-in writes none.
 */
namespace ManagedUPnP
{
    public class UPnPLogInterceptor
    {
    }
}
