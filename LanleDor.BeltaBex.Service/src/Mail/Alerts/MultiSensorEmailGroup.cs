using System;
using LanleDor.Net.Mail;
using LanleDor.Core.Data;
using System.Collections.Generic;

namespace LanleDor.BeltaBex.Service.Mail.Alerts {
	/// <summary>Base class for EmailGroup that holds multiple sensors.</summary>
	public class MultiSensorEmailGroup : EmailGroup {
		/// <summary>
		/// Holds at most one readout per unique ID: the latest one received.
		/// </summary>
		private readonly List<SensorReadout> readouts = new List<SensorReadout>();

		#region Constructor

		/// <summary>Constructs a new instance.</summary>
		public MultiSensorEmailGroup(String[] uniqueIDs, String name) : base(name) { 
			UniqueIDs = uniqueIDs;
		}

		/// <summary>Constructs a new instance.</summary>
        public MultiSensorEmailGroup(String[] uniqueIDs, String name, DaySpan[] dailyAllowances) : base(name, dailyAllowances) {
			UniqueIDs = uniqueIDs;
		}

		#endregion

		#region Public Methods

		/// <summary>Sorts the given readout into the grouping list.</summary>
		public void AddOrUpdateReadout(SensorReadout readout) {
			// Replaces the stored readout with the same unique ID, otherwise appends. UniqueIDs is
			// not checked here, so callers filter with HasUniqueID first.
			Boolean replaced = false;
			
			for (Int32 i = 0; i < readouts.Count && !replaced; i++) {
				if (readouts[i].UnitReadout.UniqueID == readout.UnitReadout.UniqueID) {
					readouts[i] = readout;
					replaced = true;
				}
			}

            if (!replaced) { 
                readouts.Add(readout); 
            }
		}

		/// <summary>Determines if this grouping has the unique ID.</summary>
		public Boolean HasUniqueID(String uniqueID) {
			lock (UniqueIDs) {
				foreach (String id in UniqueIDs) {
					// The comparison is ordinal and case-sensitive.
					if (id == uniqueID) { return true; }
				}
			}

			return false;
		}

		#endregion

		#region Public Properties

		/// <summary>Gets the unique IDs of the group.</summary>
		public String[] UniqueIDs { get; private set; }

		#region Protected Properties

		/// <summary>Gets the readouts of the group.</summary>
        protected SensorReadout[] Readouts {
            // Returns a copy, so callers can enumerate it while the list changes.
            get { return readouts.ToArray();
            }
        }

		#endregion

		#endregion
	}
}
