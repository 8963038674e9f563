/*
 * Dockable panel of the "Properties" module: a PropertyGrid filling the panel shows one object
 * under a caption. Closing hides the panel, so the same instance serves later calls. Calls from
 * another thread re-run on the panel's thread through Invoke.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace Plugin.Common
{
    public class PropertiesPanel : DockContent
    {
        private PropertyGrid propertyGrid;

        public PropertiesPanel()
        {
            propertyGrid = new PropertyGrid();
            propertyGrid.Name = "propertyGrid";
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.Font = SystemFonts.DefaultFont;
            Controls.Add(propertyGrid);
            Name = "Properties";
            Text = "Properties";
            TabText = Text;
            HideOnClose = true;
        }

        /// <summary>
        /// Shows the object in the grid and the caption as the panel's title.
        /// </summary>
        public bool SetProperty(object selected, string caption)
        {
            if (InvokeRequired)
            {
                return (bool)Invoke(new Func<object, string, bool>(SetProperty), selected, caption);
            }

            // Given the object it shows already, a grid keeps the values it read before.
            propertyGrid.SelectedObject = null;
            propertyGrid.SelectedObject = selected;
            Text = caption;
            TabText = caption;
            return true;
        }

        /// <summary>
        /// Docks the panel at the right of the host's dock panel the first time, then brings it
        /// back to where it was.
        /// </summary>
        public bool ShowIn(DockPanel dockPanel)
        {
            if (DockPanel == null)
            {
                Show(dockPanel, DockState.DockRight);
            }
            else
            {
                Activate();
            }
            return true;
        }
    }
}
