using System;
using LanleDor.Core.Data;
using LanleDor.Core.Hardware;

namespace LanleDor.BeltaBex.Service.Mail.Alerts {
	/// <summary>Email group for EmergencyEmailAlertTask.</summary>
	public sealed class EmergencyEmailGroup : MultiSensorEmailGroup {

		#region Constructor

		/// <summary>Constructs a new instance.</summary>
		public EmergencyEmailGroup(String[] uniqueIDs, String name) : base(uniqueIDs, name) {}

		/// <summary>Constructs a new instance.</summary>
		public EmergencyEmailGroup(String[] uniqueIDs, String name, DaySpan[] dailyAllowances) : base(uniqueIDs, name, dailyAllowances) {}

		#endregion

		#region Public Properties

		/// <summary>Gets the emergency state of all readouts sent to this group.</summary>
		public EmergencyState EmergencyState {
			// The first emergency among the stored readouts; None when there is none or no readouts.
			get {
				EmergencyState emergencyState = EmergencyState.None;

				lock (Readouts) {
					foreach (SensorReadout readout in Readouts) {
						if (readout.UnitReadout.EmergencyState != EmergencyState.None) {
							emergencyState = readout.UnitReadout.EmergencyState;
							break;
						}
					}
				}

				return emergencyState;
			}
		}

		#endregion
	}
}
