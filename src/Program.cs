using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

internal class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        string tempMsi = Path.Combine(Path.GetTempPath(), "dravolia-tally_1.8.2_x86_64.msi");
        try
        {
            using (Stream res = Assembly.GetExecutingAssembly().GetManifestResourceStream("payload.msi"))
            {
                if (res == null)
                {
                    MessageBox.Show("Embedded installer payload missing.", "Dravolia Tally Setup",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 1;
                }
                // FileMode.Create overwrites any file left by an earlier run.
                using (FileStream fs = new FileStream(tempMsi, FileMode.Create, FileAccess.Write))
                {
                    res.CopyTo(fs);
                }
            }

            // Arguments are joined verbatim with single spaces and no added quoting.
            string passthrough = args.Length > 0 ? " " + String.Join(" ", args) : "";
            ProcessStartInfo psi = new ProcessStartInfo(
                "msiexec.exe", "/i \"" + tempMsi + "\"" + passthrough);
            psi.UseShellExecute = true;
            Process proc = Process.Start(psi);
            if (proc != null)
            {
                proc.WaitForExit();
                return proc.ExitCode;
            }
            // Without a process handle there is nothing to wait on, so 0 is reported.
            return 0;
        }
        catch (Exception ex)
        {
            MessageBox.Show("Setup failed: " + ex.Message, "Dravolia Tally Setup",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            return 1;
        }
        finally
        {
            // Runs even after the returns above; deletion errors are swallowed so cleanup never
            // changes the exit code.
            try { if (File.Exists(tempMsi)) File.Delete(tempMsi); } catch { }
        }
    }
}
