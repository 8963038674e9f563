/*
 * The dock panel's theme: DockPanelSuite shows no content while the panel keeps its built-in
 * default theme, so this theme takes over the default theme's window factories, with the pane
 * caption and tab strip of stubs/DockPaneTheme.cs.
 */
using WeifenLuo.WinFormsUI.Docking;

namespace Host
{
    public class HostTheme : ThemeBase
    {
        public HostTheme(ThemeBase defaultTheme)
        {
            DockPanelExtender source = defaultTheme.Extender;
            Extender.AutoHideStripFactory = source.AutoHideStripFactory;
            Extender.AutoHideWindowFactory = source.AutoHideWindowFactory;
            Extender.DockIndicatorFactory = source.DockIndicatorFactory;
            Extender.DockOutlineFactory = source.DockOutlineFactory;
            Extender.DockPaneCaptionFactory = new DockPaneCaptionFactory();
            Extender.DockPaneFactory = source.DockPaneFactory;
            Extender.DockPaneSplitterControlFactory = source.DockPaneSplitterControlFactory;
            Extender.DockPaneStripFactory = new DockPaneStripFactory();
            Extender.DockWindowFactory = source.DockWindowFactory;
            Extender.FloatWindowFactory = source.FloatWindowFactory;
            Extender.PaneIndicatorFactory = source.PaneIndicatorFactory;
            Extender.PanelIndicatorFactory = source.PanelIndicatorFactory;
            Extender.WindowSplitterControlFactory = source.WindowSplitterControlFactory;
        }
    }
}
