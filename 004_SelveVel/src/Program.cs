using System;
using System.Windows.Forms;
using LandaRix;
using INI;

namespace SelveVel
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// The settings and temp folders come from KeyFolders.ini beside the executable.
			INIReader keyFolders = new INIReader(Application.StartupPath + @"\KeyFolders.ini");
			keyFolders.ReadFile();
			string settingDir = (string)keyFolders.GetVar("SettingDir");
			string tempDir = (string)keyFolders.GetVar("TempDir");
			string settingsFile = settingDir + Application_Settings.APPSETTINGSFILE;

			Application_Settings settings = new Application_Settings(settingsFile, settingDir, tempDir);
			BackupHandler handler = new BackupHandler(settings.Service, settingDir, tempDir, false, "SelveVel");

			AppSettingsForm form = new AppSettingsForm(settings);
			Application.Run(form);
			if (form.DialogResult == DialogResult.OK)
			{
				settings.SaveSettings(settingsFile);
				handler.RefreshBackups(settings);
			}
			handler.SaveSettings();
			handler.Dispose();
		}
	}
}
