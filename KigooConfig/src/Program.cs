using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;
using Google;
using Storage;

namespace KigooConfig
{
    static class Program
    {
        private const string OUTLOOK_PROCESS_NAME = "OUTLOOK";
        private const string OUTLOOK03_PATH = @"SOFTWARE\Microsoft\Office\11.0\Outlook\InstallRoot\";
        private const string OUTLOOK07_PATH = @"SOFTWARE\Microsoft\Office\12.0\Outlook\InstallRoot\";
        private const int OUTLOOK_EXIT_TIMEOUT = 30000;
        
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Ensure only one instance is running at a time
            bool isFirstInstance;
            // The mutex is named after the assembly, so any second copy of this tool finds it
            // already owned and exits at once, including a "-r" run.
            Mutex mutex = new Mutex(true, Assembly.GetExecutingAssembly().GetName().Name, out isFirstInstance);
            if (!isFirstInstance)
                return;

            // If "-r" was used, remove the stored credentials and exit
            if (args.Length > 0 && args[0] == "-r")
            {
                // The removal runs under the mutex too, so it never overlaps a running form.
                ConfigurationStorage.RemoveCredentials();
                return;
            }

            // Otherwise, run the full form
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            GoogleCredentialsForm form = new GoogleCredentialsForm();
            // The remember-me choice is hidden here because saving the credentials is the whole
            // point of this tool.
            form.DisableRememberMeOption();
            if (form.ShowDialog() == DialogResult.OK)
            {
                Credentials credentials = new Credentials();
                credentials.User = form.User;
                credentials.Password = form.Password;
                ConfigurationStorage.StoreConfiguration(credentials);

                // Offer to restart Outlook if it's running
                Process[] processes = Process.GetProcessesByName(OUTLOOK_PROCESS_NAME);
                // Any count above zero counts as running, and every matching process is closed
                // below.
                if (processes != null && processes.Length > 0)
                {
                    DialogResult result = MessageBox.Show("Operation successful. The changes will be applied "
                        + "the next time you start Outlook.\nDo you want to restart it now?", 
                        "KiGoo Login", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                    if (result == DialogResult.Yes)
                    {
                        // Close Outlook
                        bool isClosed = true;
                        foreach (Process p in processes)
                        {
                            // Every process gets the close request; the wait for one that accepted it
                            // ends after OUTLOOK_EXIT_TIMEOUT at the latest.
                            if (p.CloseMainWindow())
                                p.WaitForExit(OUTLOOK_EXIT_TIMEOUT);
                            else
                                isClosed = false;
                        }

                        // Restart Outlook
                        if (isClosed)
                        {
                            // Restart happens only when every Outlook window accepted the close
                            // request; the returned folder is joined with OUTLOOK.EXE.
                            string path = getOutlookPath();
                            if (!string.IsNullOrEmpty(path))
                                Process.Start(Path.Combine(path, "OUTLOOK.EXE"));
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Operation successful.", "KiGoo Login", 
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            // This must be kept in the end to avoid premature GC
            GC.KeepAlive(mutex);
        }

        // Finds and returns Outlook's installation path
        private static string getOutlookPath()
        {
            // The Outlook 2003 key is tried before the 2007 one, so with both installed the 2003
            // path wins.
            RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(OUTLOOK03_PATH);
            if (rootKey == null)
                rootKey = Registry.LocalMachine.OpenSubKey(OUTLOOK07_PATH);
            
            if (rootKey != null)
                using (rootKey)
                    return (string)rootKey.GetValue("Path");
            else
                return null;
        }
    }
}
