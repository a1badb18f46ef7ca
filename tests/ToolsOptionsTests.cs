/*
 * Tests the options page the way a host grid uses it: browsable properties with resource text,
 * reset values, the modal path editor, and how each Get_ accessor resolves a tool location. Some
 * tests change shared state: files beside the assembly, a temp directory tree, and the SDTE entry
 * in Package's static service dictionary. Each of those tests undoes its change in a finally
 * block, so later tests see no leftover file or service.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using Xunit;

namespace Mivifen.Isp.Tests
{
    /// <summary>
    /// The options page as the host uses it: its grid, file pickers and resolved tool locations.
    /// The tests of one class run one at a time, so those that offer host services or put files
    /// beside the assembly do not meet.
    /// </summary>
    public class ToolsOptionsTests
    {
        [Fact]
        public void GridShowsEverySettingWithTextFromResources()
        {
            // Only browsable properties are counted, because those are the ones a PropertyGrid
            // lists.
            var properties = TypeDescriptor.GetProperties(new ToolsOptions()).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable).ToList();

            Assert.Equal(17, properties.Count);
            foreach (var property in properties)
            {
                // If this prefix shows up in the text, a resource key reached the grid in place of
                // its looked-up text.
                Assert.DoesNotContain("ToolsOptions_", property.DisplayName + property.Description);
                Assert.False(string.IsNullOrEmpty(property.DisplayName), property.Name);
                Assert.False(string.IsNullOrEmpty(property.Description), property.Name);
                Assert.Contains(property.Category, new[] { "General", "Paths", "Checker options" });
            }
        }

        [Fact]
        public void NewPageStartsAtTheGridsResetValues()
        {
            var options = new ToolsOptions();
            foreach (var property in TypeDescriptor.GetProperties(options).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable))
            {
                var defaultValue = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];
                // A null value is compared as an empty string, so a text setting may hold null
                // while its DefaultValue is "".
                Assert.Equal(defaultValue.Value, property.GetValue(options) ?? "");
            }
        }

        [Fact]
        public void PathEditorIsModalAndKeepsTheValueWithoutTheGridsEditorService()
        {
            var editor = (UITypeEditor)TypeDescriptor.GetProperties(new ToolsOptions())["IspHeaderPath"].GetEditor(typeof(UITypeEditor));

            Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(null));
            // The ServiceContainer offers no editor service, so no dialog can open, and the editor
            // is expected to hand back the old value unchanged.
            Assert.Equal("old.h", editor.EditValue(null, new ServiceContainer(), "old.h"));
        }

        [Fact]
        public void FileLookupTakesAnExistingUserFileThenTheFileBesideTheAssembly()
        {
            var userFile = Path.GetTempFileName();
            var besideAssembly = Path.Combine(Path.GetDirectoryName(typeof(ToolsOptions).Assembly.Location), "isp.h");
            var options = new ToolsOptions { IspHeaderPath = userFile };
            try
            {
                Assert.Equal(userFile, options.Get_IspHeaderPath.FullName);

                File.Delete(userFile);
                // The user path now names a deleted file and nothing is beside the assembly yet,
                // so no FileInfo is expected.
                Assert.Null(options.Get_IspHeaderPath);

                File.WriteAllText(besideAssembly, "");
                // The stale user path is skipped and the lookup falls back to isp.h beside the
                // assembly.
                Assert.Equal(besideAssembly, options.Get_IspHeaderPath.FullName);
            }
            finally
            {
                File.Delete(userFile);
                File.Delete(besideAssembly);
            }
        }

        [Fact]
        public void JavaPathIsTheTextAsEnteredElseJava()
        {
            Assert.Equal("C:\\jdk\\bin\\java.exe", new ToolsOptions { JavaPath = "C:\\jdk\\bin\\java.exe" }.Get_JavaPath);
            Assert.Equal("java", new ToolsOptions { JavaPath = "" }.Get_JavaPath);
        }

        [Fact]
        public void MpishimPathIsTheUsersTextElseTheRemoteDebuggerBesideTheIde()
        {
            var root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The IDE path points under root's "Program Files (x86)". The lookup is expected to
            // try that folder first and the "Program Files" one second.
            var first = Path.Combine(root, "Program Files (x86)", "IDE", "Remote Debugger", "x86", "mpishim.exe");
            var second = Path.Combine(root, "Program Files", "IDE", "Remote Debugger", "x86", "mpishim.exe");
            var options = new ToolsOptions();
            try
            {
                Assert.Equal("mpishim", options.Get_MpishimPath);

                Microsoft.VisualStudio.Shell.Package.OfferGlobalService(typeof(Microsoft.VisualStudio.Shell.Interop.SDTE), new Dte { FullName = Path.Combine(root, "Program Files (x86)", "IDE", "ide.exe") });
                // With a DTE but no file on disk, the result is still the bare name.
                Assert.Equal("mpishim", options.Get_MpishimPath);

                Directory.CreateDirectory(Path.GetDirectoryName(second));
                File.WriteAllText(second, "");
                Assert.Equal(second, options.Get_MpishimPath);

                Directory.CreateDirectory(Path.GetDirectoryName(first));
                File.WriteAllText(first, "");
                // Once both files exist, the "Program Files (x86)" one wins.
                Assert.Equal(first, options.Get_MpishimPath);

                options.MpishimPath = "D:\\mpishim.exe";
                // Text the user entered wins over both found files.
                Assert.Equal("D:\\mpishim.exe", options.Get_MpishimPath);
            }
            finally
            {
                // Offering null stores null, so GetGlobalService returns null and later tests see
                // no DTE.
                Microsoft.VisualStudio.Shell.Package.OfferGlobalService(typeof(Microsoft.VisualStudio.Shell.Interop.SDTE), null);
                if (Directory.Exists(root)) Directory.Delete(root, true);
            }
        }

        [Fact]
        public void NegativePortReadsZeroAndHighPortPassesThrough()
        {
            Assert.Equal(0, new ToolsOptions { IspPort = -1 }.IspPort);
            // Only negative values are clamped. 70000 is above the largest TCP port but is kept as
            // entered.
            Assert.Equal(70000, new ToolsOptions { IspPort = 70000 }.IspPort);
        }

        /// <summary>
        /// Unlike the example program's Dte, FullName here is settable, so a test can choose where
        /// the IDE appears to live.
        /// </summary>
        class Dte : EnvDTE80.DTE2
        {
            public string FullName { get; set; }
        }
    }
}
