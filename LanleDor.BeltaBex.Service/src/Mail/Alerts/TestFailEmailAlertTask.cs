using System;

using LanleDor.Net.Mail;
using LanleDor.Core.Data;
using LanleDor.Core.Hardware;

namespace LanleDor.BeltaBex.Service.Mail.Alerts {
	/// <summary>Worker to send email alerts based on the test status of readouts.</summary>
	public class TestFailEmailAlertTask : EmailAlertTask {
		#region Constructor

		/// <summary>Constructs a new instance.</summary>
		public TestFailEmailAlertTask(SingleSensorEmailGroup[] groups, MailServerSettings mailServerSettings) : base(mailServerSettings) { 
			EmailGroups = groups;
		}

		#endregion

		#region Worker Overrides

		/// <summary>The functionality code for the worker.</summary>
		protected override void OnRun() {
			while (DataStore.IsEmpty == false) {
				SensorReadout readout = DataStore.Next();

				lock (EmailGroups) {
					//Find matching group
					foreach (SingleSensorEmailGroup group in EmailGroups) {
						if (group.UniqueID == readout.UnitReadout.UniqueID) {
							group.Readout = readout;
							
							// Aborted readouts neither send nor re-arm, so an aborted test leaves
							// the alert state unchanged.
							if (group.Readout.UnitReadout.TestResult.Status != TestStatus.Aborted) {	//Don't Care About Aborted
								if (group.Readout.UnitReadout.TestResult.IsInFailureMode) {
									if (group.IsCurrentTimeOKToSendEmail()) {
										// Uses the "TestFailed" entry and sends one email per
										// failure, until a result that is not failing and not
										// aborted clears it.
										EmailMessageOptions options = null;

										//Find the required EmailMessageOptions - if found - generate message
										//Transmit & Store The Message.
										if (group.ActiveMessageOptions == null &&
                                            group.MessageOptions.TryGetValue(AlertMessageOptionKeys.TestFailed, out options)) {
											if (options.ActivatedMessage.UseDynamicSubject) {
												options.ActivatedMessage.Subject = String.Format("{0} at TEST FAILED at {1}", group.Name, DateTime.Now.ToShortTimeString());
											}
											TransmitEmail(options.ActivatedMessage);
											group.ActiveMessageOptions = options;
										}
									}
								}
								else {
									// Re-arms the alert so the next failure sends again.
									group.ActiveMessageOptions = null;
								}
							}
						}
					}
				}
			}

			Pause();
		}

		#endregion

		#region Public Properties

		/// <summary>Gets the single sensor email groups of the task.</summary>
		public SingleSensorEmailGroup[] EmailGroups { get; private set; }

		#endregion
	}
}
