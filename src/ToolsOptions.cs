/*
 * Defines a Visual Studio options page that stores the settings used to run ISP: general flags,
 * file locations and ISP run options. The DialogPage base shows the public properties in a
 * property grid and saves and loads them. Path properties are edited through small file-picker
 * editors nested at the bottom of the class. The read-only Get_* properties turn the stored
 * settings into usable locations. They prefer a path the user typed when a file exists there, and
 * otherwise look beside the running assembly or fall back to a bare command name. The constructor
 * seeds the fields whose declared defaults are not zero, false or null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace Mivifen.Isp
{
    /// <summary>
    /// Because this derives from DialogPage, Visual Studio builds the options grid from the public
    /// properties below. The Localized* attributes take resource keys that supply the display name,
    /// the category and the help text for each grid row.
    /// </summary>
    public class ToolsOptions : Microsoft.VisualStudio.Shell.DialogPage
    {
        #region member vars

        /// <summary>
        /// Each field backs exactly one property. Only four of them get a starting value, in the
        /// constructor; the rest begin as false, 0 or null.
        /// </summary>
        bool _showIspCompileDialog;
        bool _useIssueOrder;
        string _ispExecutablePath;
        string _ispHeaderPath;
        string _ispLibraryPath;
        string _ispDebugCodePath;
        string _ispUiPath;
        string _javaPath;
        string _mpishimPath;
        string _mpiDotNET_ISP_Path;
        string _ispDLLPath;
        int _ispPort;
        bool _ispUseBlockingSends;
        int _ispReportProgress;
        bool _ispFib;
        bool _ispOpenMP;
        bool _ispMpicalls;

        /// <summary>
        /// DefaultValue does not set the value. The grid only compares against it to decide whether
        /// a row shows as changed and to support resetting it. The real starting value of true
        /// comes from the constructor.
        /// </summary>
        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_ShowIspCompileDialog")]
        [Attributes.LocalizedCategory("ToolsOptions_Category_General")]
        [Attributes.LocalizedDescription("ToolsOptions_Description_ShowIspCompileDialog")]
        [DefaultValue(true)]
        public bool ShowIspCompileDialog
        {
            get { return _showIspCompileDialog; }
            set { _showIspCompileDialog = value; }
        }

        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_UseIssueOrder")]
        [Attributes.LocalizedCategory("ToolsOptions_Category_General")]
        [DefaultValue(true)]
        [Attributes.LocalizedDescription("ToolsOptions_Description_UseIssueOrder")]
        public bool UseIssueOrder
        {
            get { return _useIssueOrder; }
            set { _useIssueOrder = value; }
        }

        /// <summary>
        /// The Editor attribute makes the grid show a browse button that opens
        /// IspExecutableBrowser's file dialog. The string may still be typed freely, so it is not
        /// guaranteed to point at an existing file.
        /// </summary>
        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_IspExecutablePath"), Attributes.LocalizedCategory("ToolsOptions_Category_Paths")]
        [Editor(typeof(IspExecutableBrowser), typeof(UITypeEditor)), DefaultValue("")]
        [Attributes.LocalizedDescription("ToolsOptions_Description_IspExecutablePath")]
        public string IspExecutablePath
        {
            get { return _ispExecutablePath; }
            set { _ispExecutablePath = value; }
        }

        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_IspMPIdotNETLibraryPath")]
        [Attributes.LocalizedCategory("ToolsOptions_Category_Paths")]
        [Editor(typeof(MpiNetISPBrowser), typeof(UITypeEditor)), DefaultValue("")]
        [Attributes.LocalizedDescription("ToolsOptions_Description_IspMPIdotNETLibraryPath")]
        public string MPIdotNET_ISP_Path
        {
            get { return _mpiDotNET_ISP_Path; }
            set { _mpiDotNET_ISP_Path = value; }
        }

        [Attributes.LocalizedCategory("ToolsOptions_Category_Paths")]
        [Editor(typeof(IspLibraryBrowser), typeof(UITypeEditor)), DefaultValue("")]
        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_IspLibraryPath")]
        [Attributes.LocalizedDescription("ToolsOptions_Description_IspLibraryPath")]
        public string IspLibraryPath
        {
            get { return _ispLibraryPath; }
            set { _ispLibraryPath = value; }
        }


        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_IspDLLPath"), Attributes.LocalizedCategory("ToolsOptions_Category_Paths")]
        [Editor(typeof(IspDllBrowser), typeof(UITypeEditor)), DefaultValue("")]
        [Attributes.LocalizedDescription("ToolsOptions_Description_IspDLLPath")]
        public string IspDLLPath
        {
            get { return _ispDLLPath; }
            set { _ispDLLPath = value; }
        }


        [Attributes.LocalizedCategory("ToolsOptions_Category_Paths")]
        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_IspDebugCodePath")]
        [Attributes.LocalizedDescription("ToolsOptions_Description_IspDebugCodePath")]
        [Editor(typeof(IspDebugCodeBrowser), typeof(UITypeEditor))]
        [DefaultValue("")]
        public string IspDebugCodePath
        {
            get { return _ispDebugCodePath; }
            set { _ispDebugCodePath = value; }
        }

        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_IspHeaderPath")]
        [Attributes.LocalizedDescription("ToolsOptions_Description_IspHeaderPath")]
        [Attributes.LocalizedCategory("ToolsOptions_Category_Paths")]
        [Editor(typeof(IspHeaderBrowser), typeof(UITypeEditor)), DefaultValue("")]
        public string IspHeaderPath
        {
            get { return _ispHeaderPath; }
            set { _ispHeaderPath = value; }
        }

        [Attributes.LocalizedDescription("ToolsOptions_Description_IspUiPath")]
        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_IspUiPath"), Attributes.LocalizedCategory("ToolsOptions_Category_Paths")]
        [Editor(typeof(IspUiBrowser), typeof(UITypeEditor)), DefaultValue("")]
        public string IspUiPath
        {
            get { return _ispUiPath; }
            set { _ispUiPath = value; }
        }

        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_JavaPath"), Attributes.LocalizedCategory("ToolsOptions_Category_Paths")]
        [Editor(typeof(JavaBrowser), typeof(UITypeEditor)), DefaultValue("")]
        [Attributes.LocalizedDescription("ToolsOptions_Description_JavaPath")]
        public string JavaPath
        {
            get { return _javaPath; }
            set { _javaPath = value; }
        }



        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_MpishimPath")]
        [Attributes.LocalizedDescription("ToolsOptions_Description_MpishimPath")]
        [Attributes.LocalizedCategory("ToolsOptions_Category_Paths")]
        [Editor(typeof(MpishimBrowser), typeof(UITypeEditor)), DefaultValue("")]
        public string MpishimPath
        {
            get { return _mpishimPath; }
            set { _mpishimPath = value; }
        }



        #endregion member vars

        /// <summary>
        /// The default of 9999 is mirrored by the constructor's assignment, so a fresh page and the
        /// attribute agree.
        /// </summary>
        [Attributes.LocalizedDescription("ToolsOptions_Description_IspPort")]
        [Attributes.LocalizedCategory("ToolsOptions_Category_IspOptions")]
        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_IspPort")]
        [DefaultValue(9999)]
        public int IspPort
        {
            // Negative stored values are read back as 0, so -5 reads as 0. The setter stores
            // whatever it is given, and positive values are not capped, so 70000 reads as 70000.
            get { return _ispPort < 0 ? 0 : _ispPort; }
            set { _ispPort = value; }
        }

        [Attributes.LocalizedDescription("ToolsOptions_Description_IspBlockingSends")]
        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_IspBlockingSends")]
        [DefaultValue(false)]
        [Attributes.LocalizedCategory("ToolsOptions_Category_IspOptions")]
        public bool IspBlockingSends
        {
            get { return _ispUseBlockingSends; }
            set { _ispUseBlockingSends = value; }
        }

        /// <summary>
        /// A plain integer with no range check, defaulting to 0 because the constructor leaves the
        /// field unset.
        /// </summary>
        [Attributes.LocalizedDescription("ToolsOptions_Description_IspReportProgress")]
        [Attributes.LocalizedCategory("ToolsOptions_Category_IspOptions")]
        [DefaultValue(0)]
        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_IspReportProgress")]
        public int IspReportProgress
        {
            get { return _ispReportProgress; }
            set { _ispReportProgress = value; }
        }

        /// <summary>
        /// Default true is one of the four values seeded in the constructor.
        /// </summary>
        [Attributes.LocalizedCategory("ToolsOptions_Category_IspOptions")]
        [DefaultValue(true)]
        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_IspFib")]
        [Attributes.LocalizedDescription("ToolsOptions_Description_IspFib")]
        public bool IspFib
        {
            get { return _ispFib; }
            set { _ispFib = value; }
        }

        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_IspOpenMP")]
        [Attributes.LocalizedDescription("ToolsOptions_Description_IspOpenMP")]
        [Attributes.LocalizedCategory("ToolsOptions_Category_IspOptions")]
        [DefaultValue(false)]
        public bool IspOpenMP
        {
            get { return _ispOpenMP; }
            set { _ispOpenMP = value; }
        }

        [Attributes.LocalizedCategory("ToolsOptions_Category_IspOptions")]
        [Attributes.LocalizedDisplayName("ToolsOptions_DisplayName_IspMpicalls")]
        [DefaultValue(false)]
        [Attributes.LocalizedDescription("ToolsOptions_Description_IspMpicalls")]
        public bool ISPMpicalls
        {
            get { return _ispMpicalls; }
            set { _ispMpicalls = value; }
        }

        /// <summary>
        /// Browsable(false) keeps these derived locations out of the options grid. They are
        /// computed on every read and have no backing field.
        /// </summary>
        [Browsable(false)]
        public FileInfo Get_MPIdotNET_ISP_Path
        {
            get
            {
                var individualPath = this.MPIdotNET_ISP_Path;
                // The user's path wins only when a file actually exists there. An empty or stale
                // path falls through to FindFilePath, which may return null, so callers must
                // handle null.
                if (individualPath != null && File.Exists(individualPath)) return new FileInfo(individualPath);

                return FindFilePath("MPI.dll");
            }
        }

        [Browsable(false)]
        public FileInfo Get_IspExecutablePath
        {
            get
            {
                var individualPath = this.IspExecutablePath;
                // Same rule as above: an existing user-chosen isp.exe first, then isp.exe next to
                // the running assembly, else null.
                if (individualPath != null && File.Exists(individualPath)) return new FileInfo(individualPath);

                return FindFilePath("isp.exe");
            }
        }

        [Browsable(false)]
        public FileInfo Get_IspLibraryPath
        {
            get
            {
                var individualPath = this.IspLibraryPath;
                // Resolves isp.lib with the same two-step lookup; the result is null when neither
                // location has the file.
                if (individualPath != null && File.Exists(individualPath)) return new FileInfo(individualPath);

                return FindFilePath("isp.lib");
            }
        }

        [Browsable(false)]
        public FileInfo Get_IspDebugCodePath
        {
            get
            {
                var individualPath = this.IspDebugCodePath;
                // Resolves isp_debug.c the same way, returning a FileInfo or null.
                if (individualPath != null && File.Exists(individualPath)) return new FileInfo(individualPath);

                return FindFilePath("isp_debug.c");
            }
        }

        [Browsable(false)]
        public FileInfo Get_IspHeaderPath
        {
            get
            {
                var individualPath = this.IspHeaderPath;
                // Resolves isp.h the same way, returning a FileInfo or null.
                if (individualPath != null && File.Exists(individualPath)) return new FileInfo(individualPath);

                return FindFilePath("isp.h");
            }
        }

        [Browsable(false)]
        public FileInfo Get_IspUiPath
        {
            get
            {
                var individualPath = this.IspUiPath;
                // Resolves ispui.jar the same way, returning a FileInfo or null.
                if (individualPath != null && File.Exists(individualPath)) return new FileInfo(individualPath);

                return FindFilePath("ispui.jar");
            }
        }

        [Browsable(false)]
        public string Get_JavaPath
        {
            get
            {
                var individualPath = this.JavaPath;
                // Unlike the file paths, the Java setting is not checked for existence. Any
                // non-empty string is returned as typed, and otherwise the bare name "java" is
                // returned.
                if (!string.IsNullOrEmpty(individualPath)) return individualPath;
                return "java";
            }
        }

        [Browsable(false)]
        public string Get_MpishimPath
        {
            get
            {
                // A non-empty user setting is returned as typed, without checking that the file
                // exists.
                var individualPath = this.MpishimPath;
                if (!string.IsNullOrEmpty(individualPath)) return individualPath;
                try
                {
                    // dte.FullName is the path of the running IDE executable. If the service is
                    // unavailable, dte is null and the next lines throw. The empty catch below
                    // then swallows that, and the bare name is returned.
                    var dte = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(Microsoft.VisualStudio.Shell.Interop.SDTE)) as EnvDTE80.DTE2;

                    var basePaths = new List<string>();
                    // The first candidate is the "Remote Debugger" folder beside the IDE
                    // executable.
                    basePaths.Add(Path.Combine(new FileInfo(dte.FullName).Directory.FullName, "Remote Debugger"));
                    // The second candidate drops " (x86)" from the IDE directory, so a path under
                    // "Program Files (x86)" is also tried under "Program Files". If the directory
                    // has no " (x86)", both entries are equal and the same folder is checked
                    // twice.
                    basePaths.Add(Path.Combine(new FileInfo(dte.FullName).Directory.FullName.Replace(" (x86)", ""), "Remote Debugger"));

                    foreach (var basePath in basePaths)
                    {
                        // Only the x86 subfolder of each candidate is searched, and the first
                        // existing mpishim.exe is returned.
                        var mpShim = Path.Combine(Path.Combine(basePath, "x86"), "mpishim.exe");
                        if (File.Exists(mpShim))
                        {
                            return mpShim;
                        }
                    }
                }
                catch
                {
                }

                // Reached when neither candidate has the file or when any step above threw; the
                // caller receives a bare command name rather than a full path.
                return "mpishim";
            }
        }

        /// <summary>
        /// Looks only in the directory that holds the currently executing assembly, with no
        /// subfolder search. It returns a FileInfo for an existing file or null when the file is
        /// absent.
        /// </summary>
        FileInfo FindFilePath(string file)
        {
            var asm = new FileInfo(Assembly.GetExecutingAssembly().Location);

            var path = new FileInfo(Path.Combine(asm.Directory.FullName, file));
            if (path.Exists)
            {
                return path;
            }

            return null;
        }

        /// <summary>
        /// These four assignments match the non-zero, non-false DefaultValue attributes (true,
        /// true, 9999, true). The remaining properties rely on the field defaults, which already
        /// equal their declared defaults.
        /// </summary>
        public ToolsOptions()
        {
            this._showIspCompileDialog = true;
            this._useIssueOrder = true;
            _ispPort = 9999;
            this._ispFib = true;
        }

        #region editors

        /// <summary>
        /// Shared base for the path editors. Despite its name it reports the Modal style, so the
        /// grid shows a "..." button that opens a file dialog instead of a drop-down.
        /// </summary>
        class DropDownEditor : UITypeEditor
        {
            string _fileFilter;
            /// <summary>
            /// Stored by the constructor; EditValue does not read it.
            /// </summary>
            string _defaultString;

            public DropDownEditor(string fileFilter, string defaultString)
                : base()
            {
                this._fileFilter = fileFilter;
                this._defaultString = defaultString;
            }

            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // The grid supplies this service when it hosts the editor. Without it there is
                // nothing to show the dialog against, so the base editor is used, which returns
                // the value unchanged.
                IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                if (editorService == null)
                {
                    return base.EditValue(context, provider, value);
                }
                else
                {
                    using (OpenFileDialog dlg = new OpenFileDialog())
                    {
                        // Pre-fills the dialog with the current path; a non-string value becomes
                        // null through the as cast.
                        dlg.FileName = (value == null ? "" : value as string);
                        // Each filter is "description|pattern" with the exact file name in both
                        // halves, so the dialog lists only files with that one name.
                        dlg.Filter = _fileFilter;
                        dlg.Multiselect = false;
                        // CheckFileExists makes the dialog refuse names of files that do not
                        // exist, so a confirmed choice points at an existing file at that moment.
                        dlg.CheckFileExists = true;

                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            return dlg.FileName;
                        }
                    }

                    // Reached on Cancel or on closing the dialog; the base editor hands back the
                    // original value, so the setting is left as it was.
                    return base.EditValue(context, provider, value);
                }
            }
        }

        /// <summary>
        /// Each nested browser only fixes the filter for one file name and passes null as the
        /// unused second argument. The Editor attributes on the path properties refer to these
        /// classes by type.
        /// </summary>
        class IspExecutableBrowser : DropDownEditor
        {
            public IspExecutableBrowser()
                : base("isp.exe|isp.exe", null)
            { }
        }

        class IspHeaderBrowser : DropDownEditor
        {
            public IspHeaderBrowser()
                : base("isp.h|isp.h", null)
            {
            }
        }

        class MpiNetISPBrowser : DropDownEditor
        {
            /// <summary>
            /// The pattern half is "Mpi.dll" while the description says "MPI.dll". Windows
            /// file-name matching ignores case, so MPI.dll still appears in the list.
            /// </summary>
            public MpiNetISPBrowser()
                : base("MPI.dll|Mpi.dll", null)
            {
            }
        }

        class IspDllBrowser : DropDownEditor
        {
            public IspDllBrowser()
                : base("isp.dll|isp.dll", null)
            {
            }
        }

        class IspLibraryBrowser : DropDownEditor
        {
            public IspLibraryBrowser()
                : base("isp.lib|isp.lib", null)
            {
            }
        }

        class IspDebugCodeBrowser : DropDownEditor
        {
            public IspDebugCodeBrowser()
                : base("isp_debug.c|isp_debug.c", null)
            {
            }
        }

        class IspUiBrowser : DropDownEditor
        {
            public IspUiBrowser()
                : base("ispui.jar|ispui.jar", null)
            {
            }
        }

        /// <summary>
        /// Lets the user pick a java.exe, whose full path Get_JavaPath then returns as typed.
        /// </summary>
        class JavaBrowser : DropDownEditor
        {
            public JavaBrowser()
                : base("java.exe|java.exe", null)
            {
            }
        }

        /// <summary>
        /// Picks mpishim.exe. A path chosen here bypasses the Remote Debugger search in
        /// Get_MpishimPath.
        /// </summary>
        class MpishimBrowser : DropDownEditor
        {
            public MpishimBrowser()
                : base("mpishim.exe|mpishim.exe", null)
            { }
        }

        /// <summary>
        /// Filters for jgraph.jar; no property in this class names this editor in an Editor
        /// attribute.
        /// </summary>
        class JgraphBrowser : DropDownEditor
        {
            public JgraphBrowser()
                : base("jgraph.jar|jgraph.jar", null)
            {
            }
        }
        #endregion
    }
}
