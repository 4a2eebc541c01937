using System.ServiceProcess;

namespace CyneVio
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main()
		{

			// Only one service is hosted; its address and port come from shared global values.
			ServiceBase[] ServicesToRun;
			ServicesToRun = new ServiceBase[]
			{
				new CyneVio(LandaRix.Global_Vars.BACKUPIP, LandaRix.Global_Vars.BACKUPPORT)
			};
			ServiceBase.Run(ServicesToRun);
		}
	}
}
