/*
 * Runs the startup steps in order, then hosts the Windows service; any exception is reported, not
 * rethrown.
 */
using System;
using System.ServiceProcess;

using LanleDor.Diagnostics;

namespace LanleDor.BeltaBex.Service {

	public static class Program {

		public static void Main(params string[] args) {
			try {
				Startup.RegisterErrorListeners();
				Startup.ConfigureAppDomainVariables();
				Startup.RunRequiredMigrations();

				ServiceBase.Run(new BeltaBexService());
			}
			catch (Exception ex) {
				ErrorReporting.Report(ex);
			}
		}
	}
}
