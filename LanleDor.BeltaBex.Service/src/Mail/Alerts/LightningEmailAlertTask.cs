/*
 * Takes each queued sensor readout whose lightning alert is not Unknown and adds it to every
 * lightning group that lists its unique ID. Each group then sends one activation email per level
 * change: Warning unless a Red Alert is already active, Red Alert on any change into it, and an
 * All Clear deactivation email when an alert had been sent. The group's ActiveMessageOptions holds
 * the options last sent and stops repeats, and the groups array is locked while it is read and
 * changed. Once the queue is empty the worker pauses.
 */
using System;
using System.Diagnostics;
using System.Linq;

using LanleDor.Net.Mail;
using LanleDor.Core.Data;

namespace LanleDor.BeltaBex.Service.Mail.Alerts {
	/// <summary>Worker to send email alerts based on the status of a LightningAlert.</summary>
	public class LightningEmailAlertTask : EmailAlertTask {
		/// <summary>
		/// Separate from the base class's trace source; carries only the verbose progress messages
		/// of this task.
		/// </summary>
		private static readonly TraceSource Trace = new TraceSource("EmailAlerts");

        #region Constructor

		/// <summary>Constructs a new instance.</summary>
        public LightningEmailAlertTask(LightningEmailGroup[] groups, MailServerSettings mailServerSettings) : base (mailServerSettings) { 
			EmailGroups = groups;
		}

		#endregion

		#region Worker Overrides

		/// <summary>The functionality code for the worker.</summary>
		protected override void OnRun() {
			while (DataStore.IsEmpty == false) {
                SensorReadout readout = DataStore.Next();
                // Unknown readouts never enter a group, so they cannot raise or lower the group's
                // level.
                if(readout.WeatherReadout.LightningAlert != LightningAlert.Unknown) {
				    lock (EmailGroups) {
					    //Find Any Lightning Email Groups That Share The Unique ID
					    foreach (LightningEmailGroup group in EmailGroups.Where((g) => { return g.HasUniqueID(readout.UnitReadout.UniqueID); })) {
						    // Replaces the stored readout with the same unique ID, so the group's
						    // level is computed from the newest readout of each sensor.
						    group.AddOrUpdateReadout(readout);
						    // The group level is the maximum alert over its stored readouts.
						    if (group.LightningAlert == LightningAlert.AllClear) {
								// No email if nothing was sent before or the time window is
								// closed, yet ActiveMessageOptions is still cleared below, so an
								// All Clear outside the window is never sent later.
								if (group.ActiveMessageOptions != null&& group.IsCurrentTimeOKToSendEmail()) {
									Trace.TraceEvent(TraceEventType.Verbose, 0, String.Format("Entity {0} is at ALL CLEAR. Creating message...", group.Name));
                                    if (group.ActiveMessageOptions.DeactivatedMessage.UseDynamicSubject) {
                                        group.ActiveMessageOptions.DeactivatedMessage.Subject = String.Format("{0} at ALL CLEAR at {1}", group.Name, DateTime.Now.ToShortTimeString());
                                    }

									Trace.TraceEvent(TraceEventType.Verbose, 0, String.Format("Entity {0} is at ALL CLEAR. Sending message...", group.Name));
									TransmitEmail(group.ActiveMessageOptions.DeactivatedMessage);
								}

								// Clearing re-arms the group so the next Warning or Red Alert
								// sends a fresh email.
								group.ActiveMessageOptions = null;
						    }
						    else if (group.IsCurrentTimeOKToSendEmail()) {
                                EmailMessageOptions options = null;
                                // generate is set only after TryGetValue succeeds, so options is
                                // never null when it is used below.
                                Boolean generate = false;

							    switch (group.LightningAlert) {
								    // A Warning while Red Alert options are active sends nothing
								    // and keeps Red Alert as the active state.
								    case LightningAlert.Warning:
									    //If We Have The Message Options, And Active Message Options Are Not Red Alert
									    if (group.MessageOptions.TryGetValue(AlertMessageOptionKeys.Warning, out options) &&
										    group.ActiveMessageOptions != options && !IsActiveMessageOptionsRedAlert(group)) {
										    Trace.TraceEvent(TraceEventType.Verbose, 0, String.Format("Entity {0} is at WARNING. Generating message...", group.Name));
										    if (options.ActivatedMessage.UseDynamicSubject) {
											    options.ActivatedMessage.Subject = String.Format("{0} at WARNING at {1}", group.Name, DateTime.Now.ToShortTimeString());
										    }

										    generate = true;   
									    }
									    break;
								    // Sends on any change into Red Alert, including an upgrade
								    // from an active Warning.
								    case LightningAlert.RedAlert:
									    if (group.MessageOptions.TryGetValue(AlertMessageOptionKeys.RedAlert, out options) && group.ActiveMessageOptions != options) {
										    Trace.TraceEvent(TraceEventType.Verbose, 0, String.Format("Entity {0} is at RED ALERT. Generating message...", group.Name));
										    if (options.ActivatedMessage.UseDynamicSubject) {
											    options.ActivatedMessage.Subject = String.Format("{0} at RED ALERT at {1}", group.Name, DateTime.Now.ToShortTimeString());
										    }

										    generate = true;
									    }
									    break;
							    }

							    //Transmit & Store The Message.
							    if (generate) {
								    Trace.TraceEvent(TraceEventType.Verbose, 0, String.Format("Sending message for entity {0}...", group.Name));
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

		#region Private Methods
		
		/// <summary>
		/// False when the group has no Red Alert entry; otherwise true only if that same options
		/// object is the active one.
		/// </summary>
		private Boolean IsActiveMessageOptionsRedAlert(EmailGroup group) {
			EmailMessageOptions options;
			return group.MessageOptions.TryGetValue(AlertMessageOptionKeys.RedAlert, out options) && options == group.ActiveMessageOptions;
		}

		#endregion

        #region Public Properties

        public LightningEmailGroup[] EmailGroups { get; private set; }

        #endregion
	}
}
