/*
 * Stand-in for the ManagedUPnP library: the address families a search may use. Only IPv4 is searched.
 */
namespace ManagedUPnP
{
    public enum AddressFamilyFlags
    {
        IPv4 = 1
    }
}
