using System;
using LanleDor.Net.Mail;
using LanleDor.Core.Data;

namespace LanleDor.BeltaBex.Service.Mail.Alerts {
	/// <summary>Base class for EmailGroups that contain one sensor.</summary>
	public class SingleSensorEmailGroup : EmailGroup {

        #region Constructor

        /// <summary>Constructs a new instance.</summary>
        public SingleSensorEmailGroup(String uniqueID, String name) : base(name)  {
			// Alert tasks compare this ID with the readout's UniqueID string; Readout stays null
			// until a matching readout arrives.
			UniqueID = uniqueID;
		}

		/// <summary>Constructs a new instance.</summary>
        public SingleSensorEmailGroup(String uniqueID, String name, DaySpan[] dailyAllowances) : base(name, dailyAllowances) {
			UniqueID = uniqueID;
		}

        #endregion

		#region Public Properties

        /// <summary>Gets the unique ID of the group.</summary>
		public String UniqueID { get; protected set; }

        /// <summary>Gets the most recent Readout of the group.</summary>
        public SensorReadout Readout { get; set; }

		#endregion
	}
}
