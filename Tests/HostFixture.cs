/*
 * Starts the real program once for the tests that need it: Host.exe's Main runs on its own STA
 * thread in this application domain (so it is the entry assembly that ModuleHandler composes
 * from), and the tests reach its main form and module handler and run code on its UI thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Host;
using Plugin.Common.Interfaces;
using Xunit;

namespace Tests
{
    public class HostFixture : IDisposable
    {
        private readonly Thread thread;

        public MainForm Form { get; private set; }

        public IModuleHandler ModuleHandler { get { return Form.ModuleHandler; } }

        public HostFixture()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Host.exe");
            thread = new Thread(() => AppDomain.CurrentDomain.ExecuteAssembly(exe));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            DateTime end = DateTime.Now.AddSeconds(60);
            while (Form == null && DateTime.Now < end)
            {
                Thread.Sleep(100);
                foreach (Form form in Application.OpenForms)
                {
                    var mainForm = form as MainForm;
                    if (mainForm != null && mainForm.IsHandleCreated && mainForm.Visible)
                    {
                        Form = mainForm;
                    }
                }
            }
            Assert.NotNull(Form);
        }

        /// <summary>
        /// Runs the function on the program's UI thread and returns its result.
        /// </summary>
        public T Run<T>(Func<T> function)
        {
            return (T)Form.Invoke(function);
        }

        /// <summary>
        /// Executes a module's command on the UI thread, as the plug-ins call each other.
        /// </summary>
        public ICommandDispatcher Commands(string moduleName)
        {
            return Run(() => ModuleHandler.GetModuleInstance(moduleName).Commands);
        }

        /// <summary>
        /// Stops the UPnP search that the explorer starts on a thread of its own when the program
        /// starts (waiting 3 s at most for it to begin), so that a test's search runs alone.
        /// </summary>
        public void StopUPnPSearch()
        {
            DateTime end = DateTime.Now.AddSeconds(3);
            while (true)
            {
                try
                {
                    Commands("UPnP").Execute<bool>("UPnP.StopSearch");
                    return;
                }
                catch (NullReferenceException) when (DateTime.Now < end)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Starts a stand-in indicator (bin/stubs/Indicator.exe) on the address and waits until it
        /// listens.
        /// </summary>
        public static Process StartIndicator(string address, string arguments = "")
        {
            var info = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs", "Indicator.exe") + " --address " + address + " " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process indicator = Process.Start(info);
            Assert.StartsWith("indicator listening on " + address, indicator.StandardOutput.ReadLine());
            return indicator;
        }

        public static void StopIndicator(Process indicator)
        {
            if (!indicator.HasExited)
            {
                indicator.Kill();
            }
            indicator.WaitForExit();
        }

        /// <summary>
        /// Waits until the condition holds, for the given seconds at most.
        /// </summary>
        public static void WaitUntil(Func<bool> condition, int seconds)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !condition() && DateTime.Now < end; )
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Edits a cell as the user does: the grid's editing control (or, for a check box, the editing
        /// cell) gets the new value and the grid commits it.
        /// </summary>
        public static void Edit(DataGridView grid, int row, string column, Action<Control> enter)
        {
            grid.CurrentCell = grid[column, row];
            grid.BeginEdit(true);
            enter(grid.EditingControl);
            grid.EndEdit();
        }

        public void Dispose()
        {
            Form.BeginInvoke(new Action(() => Form.Close()));
            thread.Join(10000);
        }
    }

    [CollectionDefinition("Host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
