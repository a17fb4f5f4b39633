using System;
using System.Linq;
using LanleDor.Core.Data;

namespace LanleDor.BeltaBex.Service.Mail.Alerts {
	/// <summary>Email group for LightningEmailAlertTask.</summary>
	public sealed class LightningEmailGroup : MultiSensorEmailGroup {

		#region Constructor

		/// <summary>Constructs a new instance.</summary>
		public LightningEmailGroup(String[] uniqueIDs, String name) : base(uniqueIDs, name) {}

		/// <summary>Constructs a new instance.</summary>
		public LightningEmailGroup(String[] uniqueIDs, String name, DaySpan[] dailyAllowances) : base(uniqueIDs, name, dailyAllowances) {}

        #endregion

        #region Public Properties

        /// <summary>Gets the lightning alert level of all readouts sent to this group.</summary>
        public LightningAlert LightningAlert {
            // Highest alert value across the group's latest readouts; Max throws
            // InvalidOperationException when there are no readouts.
            get { return Readouts.Max(r => r.WeatherReadout.LightningAlert); }
        }

        #endregion
	}
}
