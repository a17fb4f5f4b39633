/*
 * Takes each queued readout, stores it on the single-sensor groups with the matching unique ID,
 * and sends a Test Passed email when the test status is Passed. ActiveMessageOptions is set once
 * the email goes out and is cleared only by an InProgress status, so each new test run can produce
 * one email. Any other status leaves the state unchanged.
 */
using System;

using LanleDor.Net.Mail;
using LanleDor.Core.Data;
using LanleDor.Core.Hardware;

namespace LanleDor.BeltaBex.Service.Mail.Alerts {
	/// <summary>Worker to send email alerts based on the test status of readouts.</summary>
	public class TestPassedEmailAlertTask : EmailAlertTask {
		#region Constructor

		/// <summary>Constructs a new instance.</summary>
		public TestPassedEmailAlertTask(SingleSensorEmailGroup[] groups, MailServerSettings mailServerSettings) : base(mailServerSettings) { 
			EmailGroups = groups;
		}

		#endregion
	
		#region Worker Overrides

		protected override void OnRun() {
			while (DataStore.IsEmpty == false) {
				SensorReadout readout = DataStore.Next();

				lock (EmailGroups) {
					foreach (SingleSensorEmailGroup group in EmailGroups) {
						if (group.UniqueID == readout.UnitReadout.UniqueID) {
							group.Readout = readout;
							TestStatus status = group.Readout.UnitReadout.TestResult.Status;
							if (status == TestStatus.Passed) {
								// Outside the allowed time no email is sent and nothing is
								// recorded, so a later Passed readout inside the window still
								// sends.
								if (group.IsCurrentTimeOKToSendEmail()) {
									EmailMessageOptions options = null;

									//Find the required EmailMessageOptions - if found - generate message
									//Transmit & Store The Message.
									if (group.ActiveMessageOptions == null && group.MessageOptions.TryGetValue(AlertMessageOptionKeys.TestPassed, out options)) {
										if (options.ActivatedMessage.UseDynamicSubject) {
											options.ActivatedMessage.Subject = String.Format("{0} at TEST PASSED at {1}", group.Name, DateTime.Now.ToShortTimeString());
										}

                                        TransmitEmail(options.ActivatedMessage);
                                        group.ActiveMessageOptions = options;
									}
								}
							}
							else if(status == TestStatus.InProgress) {
								// Only InProgress re-arms the group; Failed or Aborted results
								// keep an earlier Passed email from repeating.
								group.ActiveMessageOptions = null;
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
