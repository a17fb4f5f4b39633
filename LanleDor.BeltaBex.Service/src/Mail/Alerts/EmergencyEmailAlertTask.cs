using System;

using LanleDor.Core.Data;
using LanleDor.Core.Hardware;
using LanleDor.Net.Mail;

namespace LanleDor.BeltaBex.Service.Mail.Alerts {
	/// <summary>Worker to send email alerts based on the emergency status of readouts.</summary>
	public sealed class EmergencyEmailAlertTask : EmailAlertTask {
		
		#region Constructor

		/// <summary>Constructs a new instance.</summary>
		public EmergencyEmailAlertTask(EmergencyEmailGroup[] groups, MailServerSettings mailServerSettings) : base(mailServerSettings) { 
			EmailGroups = groups;
		}

		#endregion

		#region Worker Overrides

		/// <summary>The functionality code for the worker.</summary>
		protected override void OnRun() {
			while (DataStore.IsEmpty == false) {
				SensorReadout readout = DataStore.Next();

				lock (EmailGroups) {
					//Find Any Emergency Email Groups That Share The Unique ID And Group The Readout
					foreach (EmergencyEmailGroup group in EmailGroups) {
						// Each readout updates every group that lists its ID, so one sensor can
						// feed several groups.
						if (group.HasUniqueID(readout.UnitReadout.UniqueID)) {
							group.AddOrUpdateReadout(readout);

							//We're Good
							if (group.EmergencyState == EmergencyState.None) {
                                // The cleared email is sent only after an emergency email went
                                // out, and it ignores the allowed sending times.
                                if (group.ActiveMessageOptions != null) {
                                    if (group.ActiveMessageOptions.DeactivatedMessage.UseDynamicSubject) {
                                        group.ActiveMessageOptions.DeactivatedMessage.Subject = String.Format("{0} at EMERGENCY CLEARED at {1}", group.Name, DateTime.Now.ToShortTimeString());
                                    }

                                    TransmitEmail(group.ActiveMessageOptions.DeactivatedMessage);
                                    group.ActiveMessageOptions = null;
                                }
							}
							else if (group.IsCurrentTimeOKToSendEmail()) {
								EmailMessageOptions options = null;

								// options stays null unless the state is an emergency and the group has
								// an "Emergency" entry.
								if (group.EmergencyState != EmergencyState.None &&
									group.MessageOptions.TryGetValue(AlertMessageOptionKeys.Emergency, out options)) {
									if (options.ActivatedMessage.UseDynamicSubject) {
										options.ActivatedMessage.Subject = String.Format("{0} at EMERGENCY at {1}", group.Name, DateTime.Now.ToShortTimeString());
									}
								}

								// Comparing against the active options sends the emergency email
								// once per episode rather than on every readout.
								if (options != null && group.ActiveMessageOptions != options) {
									TransmitEmail(options.ActivatedMessage);
									group.ActiveMessageOptions = options;
								}
							}
						}
					}
				}
			}

			Pause();
		}

		#endregion

        public EmergencyEmailGroup[] EmailGroups { get; private set; }
	}
}
