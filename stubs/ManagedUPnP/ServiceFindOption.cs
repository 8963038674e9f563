/*
 * Stand-in for the ManagedUPnP library: how services are looked for. The stand-in looks for none.
 */
namespace ManagedUPnP
{
    public enum ServiceFindOption
    {
        None = 0
    }
}
