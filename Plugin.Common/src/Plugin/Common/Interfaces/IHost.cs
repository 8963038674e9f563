/*
 * Exposes the host's DockPanel and a call that closes the host.
 */
using WeifenLuo.WinFormsUI.Docking;

namespace Plugin.Common.Interfaces
{
    public interface IHost
    {
        DockPanel GetDockPanel();

        void CloseHost();
    }
}
