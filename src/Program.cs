using System.ServiceProcess;

namespace TimecheckDataProcess
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            // Only one service is hosted in this process.
            ServicesToRun = new ServiceBase[] 
			{ 
				new TimeCheckDataProcessService()
			};
            // Blocks until the service stops, and only works when the service control manager
            // starts the process.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
