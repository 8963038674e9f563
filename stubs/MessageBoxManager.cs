/*
 * Stand-in for the outside MessageBoxManager, which hooks Windows' message boxes to relabel their
 * buttons. There is no such hook here: Register and Unregister leave message boxes as they are.
 */
namespace Plugin.Common
{
    public static class MessageBoxManager
    {
        public static void Register()
        {
        }

        public static void Unregister()
        {
        }
    }
}
