using System;
using System.Windows.Forms;
using LandaRix.Forms;

namespace BackupTypeExample
{
    /// <summary>
    /// Shows the backup type dialog ("BackupTypeExample --no-mirror" greys the mirror types) and
    /// prints the chosen type when OK is pressed.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            using (BackupTypeForm form = new BackupTypeForm())
            {
                form.Title = "Choose a backup type";
                form.MirrorDisabled = Array.IndexOf(args, "--no-mirror") >= 0;
                if (form.ShowDialog() == DialogResult.OK)
                    Console.WriteLine(form.BackupType);
                else
                    Console.WriteLine("cancelled");
            }
        }
    }
}
