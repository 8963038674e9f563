/*
 * A stand-in for the Windows file manager (explorer.exe), which the Project Explorer's Open Folder
 * starts with a project's folder: there is none here. It shows the folder's subfolders and files
 * in a window titled with the folder's path.
 *
 *   mono bin/explorer.exe <folder>
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Explorer
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string folder = Path.GetFullPath(args[0].Replace('\\', Path.DirectorySeparatorChar));
            var list = new ListBox { Dock = DockStyle.Fill };
            list.Items.AddRange(Directory.GetDirectories(folder).Select(d => "[" + Path.GetFileName(d) + "]")
                .Concat(Directory.GetFiles(folder).Select(Path.GetFileName)).ToArray());
            var form = new Form { Text = folder, Width = 480, Height = 320 };
            form.Controls.Add(list);
            Application.Run(form);
        }
    }
}
