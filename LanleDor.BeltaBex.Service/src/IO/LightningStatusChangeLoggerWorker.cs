using System;
using LanleDor.Core.Data;

namespace LanleDor.BeltaBex.Service.IO {
	/// <summary>Worker to manage logging lightning status changes of sensor readouts.</summary>
	public class LightningStatusChangeLoggerWorker : Worker<SensorReadout> {
		#region Constructor

		/// <summary>Constructs a new instance.</summary>
		public LightningStatusChangeLoggerWorker(LightningStatusChangeLogger logger) {
			// A logger is required because every queued readout is passed to it.
			Logger = logger ?? throw new ArgumentNullException("logger");
		}

		#endregion

		#region Worker Overrides

		/// <summary>The functionality code for the worker.</summary>
		protected override void OnRun() {
			while (DataStore.IsEmpty == false) {
				SensorReadout readout = DataStore.Next();
				// Null readouts are skipped; the whole queue is drained before the worker pauses.
				if (readout != null) {
					Logger.Log(readout);
				}
			}

			Pause();
		}
		#endregion

		#region Public Properties

		/// <summary>Gets the logger.</summary>
		public LightningStatusChangeLogger Logger { get; private set; }

		#endregion
	}
}
