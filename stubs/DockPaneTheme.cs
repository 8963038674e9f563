/*
 * Stand-in for the pane caption and the pane tab strip of DockPanelSuite's theme packages, which
 * are not served here (the built-in default theme's are empty placeholders that measure 0 px).
 * The caption is one line of text high, shows the active content's Text and a close button; the
 * strip shows one tab per content with its TabText, the active one marked, and for documents a
 * close button. Both buttons close the active content through its pane, so a content that hides
 * on close hides and a document's FormClosing runs. No colours, skins, auto-hide buttons, drag
 * images, menus or animation.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace Host
{
    public class DockPaneCaptionFactory : DockPanelExtender.IDockPaneCaptionFactory
    {
        public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane)
        {
            return new DockPaneCaption(pane);
        }
    }

    public class DockPaneStripFactory : DockPanelExtender.IDockPaneStripFactory
    {
        public DockPaneStripBase CreateDockPaneStrip(DockPane pane)
        {
            return new DockPaneStrip(pane);
        }
    }

    /// <summary>
    /// The close button of a caption or strip: closes the pane's active content.
    /// </summary>
    internal class DockPaneCloseButton : Button
    {
        public DockPaneCloseButton(DockPane pane)
        {
            Name = "CloseButton";
            TabStop = false;
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            Dock = DockStyle.Right;
            Width = SystemFonts.DefaultFont.Height + 4;
            Click += (sender, e) => pane.CloseActiveContent();
        }

        /// <summary>
        /// Shows the button, where it is wanted, while the pane's active content has a visible close
        /// button.
        /// </summary>
        public void ShowFor(DockPane pane, bool wanted)
        {
            Visible = wanted && pane.ActiveContent != null && pane.ActiveContent.DockHandler.CloseButtonVisible;
        }

        /// <summary>
        /// Draws a cross.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawLine(SystemPens.ControlText, 5, 5, Width - 6, Height - 6);
            e.Graphics.DrawLine(SystemPens.ControlText, 5, Height - 6, Width - 6, 5);
        }
    }

    public class DockPaneCaption : DockPaneCaptionBase
    {
        private readonly DockPaneCloseButton closeButton;

        public DockPaneCaption(DockPane pane) : base(pane)
        {
            ResizeRedraw = true;
            closeButton = new DockPaneCloseButton(pane);
            Controls.Add(closeButton);
        }

        protected override int MeasureHeight()
        {
            return Font.Height + 4;
        }

        protected override void OnRefreshChanges()
        {
            closeButton.ShowFor(DockPane, true);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
            if (DockPane.ActiveContent != null)
            {
                var bounds = new Rectangle(2, 0, Width - 4 - (closeButton.Visible ? closeButton.Width : 0), Height);
                TextRenderer.DrawText(e.Graphics, DockPane.ActiveContent.DockHandler.Form.Text, Font, bounds, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }
    }

    public class DockPaneStrip : DockPaneStripBase
    {
        private readonly DockPaneCloseButton closeButton;

        public DockPaneStrip(DockPane pane) : base(pane)
        {
            ResizeRedraw = true;
            closeButton = new DockPaneCloseButton(pane);
            Controls.Add(closeButton);
        }

        protected override int MeasureHeight()
        {
            return Font.Height + 6;
        }

        protected override void EnsureTabVisible(IDockContent content)
        {
        }

        /// <summary>
        /// The tabs stand side by side from the left, each as wide as its text.
        /// </summary>
        protected override Rectangle GetTabBounds(Tab tab)
        {
            int x = 0;
            foreach (Tab before in Tabs)
            {
                int width = TextRenderer.MeasureText(before.Content.DockHandler.TabText, Font).Width + 12;
                if (before == tab)
                {
                    return new Rectangle(x, 0, width, Height);
                }
                x += width;
            }
            return Rectangle.Empty;
        }

        protected override int HitTest(Point point)
        {
            for (int index = 0; index < Tabs.Count; index++)
            {
                if (GetTabBounds(Tabs[index]).Contains(point))
                {
                    return index;
                }
            }
            return -1;
        }

        public override GraphicsPath GetOutline(int index)
        {
            var path = new GraphicsPath();
            path.AddRectangle(DockPane.RectangleToScreen(DockPane.ClientRectangle));
            return path;
        }

        protected override void OnRefreshChanges()
        {
            closeButton.ShowFor(DockPane, Appearance == DockPane.AppearanceStyle.Document);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (Tab tab in Tabs)
            {
                Rectangle bounds = GetTabBounds(tab);
                bool active = tab.Content == DockPane.ActiveContent;
                e.Graphics.FillRectangle(active ? SystemBrushes.Window : SystemBrushes.Control, bounds);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                TextRenderer.DrawText(e.Graphics, tab.Content.DockHandler.TabText, Font, bounds, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }
    }
}
