/*
 * Stand-in for the ManagedUPnP library: how devices are looked for. The stand-in has one way.
 */
namespace ManagedUPnP
{
    public enum DeviceFindOption
    {
        None = 0
    }
}
