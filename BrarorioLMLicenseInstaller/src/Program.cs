/*
 * Checks the license file path given as the first argument, then copies that file into the install
 * folder read from the registry, and reports the result in message boxes. Main rejects a missing
 * argument, a missing file or a wrong extension before calling CopyLicense. CopyLicense first
 * proves the file deserializes as LicenseInfo, then reads InstallPath and copies the file with the
 * Windows shell file operation. Each failure shows its own message and returns, so no exception
 * leaves Main. On success Main adds a restart reminder if a process with the checked name is
 * running.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using Brarorio.LM.Core.Common;
using Microsoft.Win32;
using Brarorio.LM.Core.Licenses;

namespace Brarorio.LM.LicenseInstaller
{
    static class Program
    {
        /// <summary>
        /// Values for the shell operation's wFunc field; only FO_COPY is used here.
        /// </summary>
        public enum FO_Func : uint
        {
            FO_MOVE = 0x0001,
            FO_COPY = 0x0002,
            FO_DELETE = 0x0003,
            FO_RENAME = 0x0004
        }

        /// <summary>
        /// Field order and types mirror the native shell structure, and the Unicode charset matches
        /// the LPWStr strings and the Unicode import below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public FO_Func wFunc;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pFrom;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pTo;
            /// <summary>
            /// Zero sets no flags, so the shell keeps its default prompts and progress window.
            /// </summary>
            public ushort fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpszProgressTitle;
        }

        /// <summary>
        /// Returns zero on success and a nonzero error code otherwise.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern int SHFileOperation([In] ref SHFILEOPSTRUCT lpFileOp);

        /// <summary>
        /// Punto de entrada principal de la aplicación
        /// Argumento 0 - Archivo de Licencia
        /// </summary>
        /// <param name="args"></param>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Only args[0] is used; any further arguments are ignored.
            if (args.Length == 0)
            {
                MessageBox.Show("Must specify the license file", Properties.Resources.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string arg = args[0];

            if (!File.Exists(arg))
            {
                MessageBox.Show("The specified file doesn't exist", Properties.Resources.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Lowercasing makes the check case-insensitive, so "Key.KIL" is accepted.
            if (Path.GetExtension(arg).ToLower() != ".kil")
            {
                MessageBox.Show("The specified file is not an KiGoo License", Properties.Resources.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        
            // CopyLicense has already shown any error, so a false result just ends the program.
            if (CopyLicense(arg))
            { 
                if (IsOutlookRunning())
                {
                    MessageBox.Show("The KiGoo License file has been successfully installed.\nDon't forget to close Outlook and open it again", Properties.Resources.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("The KiGoo License file has been successfully installed", Properties.Resources.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        internal static bool IsOutlookRunning()
        {
            Process[] procs = Process.GetProcessesByName("outlook");

            // True if at least one process with that name is found.
            return (procs.Length > 0);
        }

        /// <summary>
        /// Copiar Licencia al Path de Instalación
        /// </summary>
        /// <param name="fileName"></param>
        internal static bool CopyLicense(string fileName)
        {
            // The deserialized object is only a validity test and is never used afterwards.
            object o = null;

            try
            {
                // Any exception, including a failed cast, is reported as "not a license".
                o = (LicenseInfo)SerializationHelper.DeserializeXmlFromFile(fileName, typeof(LicenseInfo));
            }
            catch
            {
                MessageBox.Show("The specified file is not an KiGoo License", Properties.Resources.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            RegistryKey rk = null;

            try
            {
                // Opened read-only; the finally block closes the key on every path after this.
                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Brarorio\Insight", false);

                if (rk == null)
                {
                    MessageBox.Show("Couldn't detect the installation directory for KiGoo", Properties.Resources.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                string instalacionFolder = rk.GetValue("InstallPath", null) as string;

                if (string.IsNullOrEmpty(instalacionFolder) || !Directory.Exists(instalacionFolder))
                {
                    MessageBox.Show("Couldn't detect the installation directory for KiGoo", Properties.Resources.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // Case-insensitive test for copying a file onto itself: source C:\App\a.kil with
                // InstallPath C:\App gives the same path, so it is refused.
                if (fileName.ToUpper() == Path.Combine(instalacionFolder, Path.GetFileName(fileName)).ToUpper())
                {
                    MessageBox.Show("The KiGoo License is already installed", Properties.Resources.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                SHFILEOPSTRUCT fileop = new SHFILEOPSTRUCT();
                // Passed as the owner window for any dialogs the shell shows.
                fileop.hwnd = Process.GetCurrentProcess().MainWindowHandle;
                fileop.wFunc = FO_Func.FO_COPY;
                // The shell needs each list to end in two nulls. The target is only the folder, so
                // the copy keeps the source file name.
                fileop.pFrom = string.Format("{0}{1}", fileName, "\0\0");
                fileop.pTo = string.Format("{0}{1}", instalacionFolder, "\0\0");
                fileop.fFlags = 0;
                fileop.fAnyOperationsAborted = false;

                int ret = SHFileOperation(ref fileop);

                if (ret != 0)
                {
                    // The shell's return code is shown as eight hexadecimal digits.
                    MessageBox.Show(string.Format("The KiGoo License couldn't be installed.\n{0:X8}", ret), Properties.Resources.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                // Catches failures from the registry, the path or the directory calls, which would
                // otherwise end the program.
                MessageBox.Show("The specified file cannot be copied", Properties.Resources.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                }
            }
        }
    }
}
