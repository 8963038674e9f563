/*
 * Starts the program: composes the modules and runs the main form that MEF imported as the host.
 */
using System;
using System.Windows.Forms;
using Plugin.Common;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var moduleHandler = new ModuleHandler();
            moduleHandler.InitializeModules();
            var mainForm = (MainForm)moduleHandler.Host;
            mainForm.ModuleHandler = moduleHandler;
            Application.Run(mainForm);
        }
    }
}
