using System;
using System.Windows.Forms;

namespace Mivifen.Isp.Example
{
    /// <summary>
    /// Does Visual Studio's part for the options page: offers the IDE's DTE, shows the page in a
    /// property grid as Tools &gt; Options does, and on close prints what the checker reads from it.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Microsoft.VisualStudio.Shell.Package.OfferGlobalService(typeof(Microsoft.VisualStudio.Shell.Interop.SDTE), new Dte());
            var options = new ToolsOptions();
            using (var form = new Form())
            {
                form.Text = "Options";
                form.Size = new System.Drawing.Size(600, 600);
                form.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = options });
                Application.Run(form);
            }

            Console.WriteLine("Get_IspExecutablePath: " + options.Get_IspExecutablePath);
            Console.WriteLine("Get_MPIdotNET_ISP_Path: " + options.Get_MPIdotNET_ISP_Path);
            Console.WriteLine("Get_IspLibraryPath: " + options.Get_IspLibraryPath);
            Console.WriteLine("Get_IspDebugCodePath: " + options.Get_IspDebugCodePath);
            Console.WriteLine("Get_IspHeaderPath: " + options.Get_IspHeaderPath);
            Console.WriteLine("Get_IspUiPath: " + options.Get_IspUiPath);
            Console.WriteLine("Get_JavaPath: " + options.Get_JavaPath);
            Console.WriteLine("Get_MpishimPath: " + options.Get_MpishimPath);
            Console.WriteLine("IspPort: " + options.IspPort);
        }

        /// <summary>
        /// The IDE's DTE; this program stands for the IDE's executable.
        /// </summary>
        class Dte : EnvDTE80.DTE2
        {
            public string FullName
            {
                get { return typeof(Program).Assembly.Location; }
            }
        }
    }
}
