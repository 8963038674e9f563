/*
 * Checks, through the running host, that the Logger module is found and answers its name command.
 * It also checks that the View menu's Logger item docks the hidden log panel at the bottom, and
 * that lines logged by command and by a UPnP search appear there. Every read of a control and
 * every click goes through the shared fixture's Run, so the controls are only touched on the
 * program's UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Plugin.Common.Interfaces;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace Tests
{
    [Collection("Host")]
    public class HostTests
    {
        private readonly HostFixture host;

        public HostTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void HostFindsTheLoggerModule()
        {
            Assert.True(host.Run(() => host.ModuleHandler.ContainsModule("Logger")));
            Assert.Equal("Logger", host.Commands("Logger").Execute<string>("Logger.GetPluginName"));
        }

        [Fact]
        public void ViewLoggerShowsThePanelAndLogAddsALine()
        {
            // Single fails the test unless exactly one dock content is named Logger; the panel
            // starts hidden, so the menu click below is what shows it.
            var logger = host.Run(() => host.Form.GetDockPanel().Contents.OfType<DockContent>().Single(c => c.Name == "Logger"));
            Assert.Equal(DockState.Hidden, host.Run(() => logger.DockState));

            host.Run(() =>
            {
                var menuView = (ToolStripMenuItem)host.Form.MainMenuStrip.Items.Find("MenuView", true)[0];
                menuView.DropDownItems["MenuViewLogger"].PerformClick();
                // Run needs a result to return, so the click returns true.
                return true;
            });
            Assert.Equal(DockState.DockBottom, host.Run(() => logger.DockState));

            Assert.True(host.Commands("Logger").Execute<string, bool>("Logger.Log", "a logged line"));
            var list = host.Run(() => (ListBox)logger.Controls["listBoxLog"]);
            Assert.Contains("a logged line", host.Run(() => list.Items.Cast<string>().ToList()));

            // The UPnP plug-in logs each search it starts.
            Func<int> started = () => host.Run(() => list.Items.Cast<string>().Count(line => line == "Started..."));
            // The count is taken before the search instead of expecting zero, since searches run
            // earlier may already have logged the same line.
            int before = started();
            // The running search is stopped first so that StartSearch begins a new one that logs
            // its own start line.
            host.StopUPnPSearch();
            host.Commands("UPnP").Execute<List<string>, bool>("UPnP.StartSearch", new List<string> { "PR5900" });
            // Waits 10 s at most; the assertion after StopSearch fails if no new line came in that
            // time.
            HostFixture.WaitUntil(() => started() > before, 10);
            host.Commands("UPnP").Execute<bool>("UPnP.StopSearch");
            Assert.True(started() > before);
        }
    }
}
