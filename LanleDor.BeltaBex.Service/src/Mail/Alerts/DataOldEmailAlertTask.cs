using System;
using System.Threading;

using LanleDor.Core.Data;
using LanleDor.Net.Mail;

namespace LanleDor.BeltaBex.Service.Mail.Alerts {
	/// <summary>Worker to send email alerts based on the isdataold attribute of the XML.</summary>
	public class DataOldEmailAlertTask : EmailAlertTask {

		#region Constructor

		/// <summary>Constructs a new instance.</summary>
		public DataOldEmailAlertTask(SingleSensorEmailGroup[] groups, MailServerSettings mailServerSettings) : base(mailServerSettings) { 
			EmailGroups = groups;
		}

		#endregion

		#region Worker Overrides

		/// <summary>The functionality code for the worker.</summary>
		protected override void OnRun() {
			// The queue is drained first, keeping only the latest readout per group, and staleness
			// is checked once per run.
			while (DataStore.IsEmpty == false) {
				SensorReadout readout = DataStore.Next();

				lock (EmailGroups) {
					foreach (SingleSensorEmailGroup group in EmailGroups) {
						if (group.UniqueID == readout.UnitReadout.UniqueID) {
							group.Readout = readout;
						}
					}
				}
			}

			lock (EmailGroups) {
				foreach (SingleSensorEmailGroup group in EmailGroups) {
					if (group.Readout != null && group.Readout.IsExpired) {	// Data Does Indeed Appear To Be Old. 
						if (group.IsCurrentTimeOKToSendEmail()) {
							EmailMessageOptions options = null;

							//Find the required EmailMessageOptions with the key "DataOld" - if found - generate message
							//Transmit & Store The Message.
							if (group.ActiveMessageOptions == null &&
								group.MessageOptions.TryGetValue(AlertMessageOptionKeys.DataOld, out options)) {
								if (options.ActivatedMessage.UseDynamicSubject) {
									options.ActivatedMessage.Subject = String.Format("{0} at DATA OLD at {1}", group.Name, DateTime.Now.ToShortTimeString());
								}
								TransmitEmail(options.ActivatedMessage);
								group.ActiveMessageOptions = options;
							}
						}
					}
					else {	//Data Appears To Be Up To Date.
						// Clearing this re-arms the alert for the next time the data goes stale.
						group.ActiveMessageOptions = null;
					}
				}
			}
			Thread.Sleep(1000); // We don't want to eat CPU cycles.
		}

		#endregion

		#region Public Properties

		/// <summary>Gets the single sensor email groups of the task.</summary>
		public SingleSensorEmailGroup[] EmailGroups { get; private set; }

		#endregion
	}
}
