using System;

namespace LanleDor.Core.Data
{
    /// <summary>
    /// This class represents a sensor energy reading.
    /// </summary>
    [Serializable]
    public class Energy
    {
        /// <summary>
        /// Represents the maximum energy level that a sensor can detect.
        /// </summary>
        public const double Max = 6500;
        #region Fields

        private EnergyPolarity polarity;
        private short level;

        #endregion Fields

        #region Constructor(s)

        /// <summary>
        /// Constructor.
        /// </summary>
        public Energy()
        {
            // Level defaults to 0.
            this.polarity = EnergyPolarity.Positive;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Energy(EnergyPolarity polarity, short level)
        {
            this.polarity = polarity;
            this.level = level;
        }

        #endregion Constructor(s)
        #region Properties

        /// <summary>
        /// The energy's polarity direction.
        /// </summary>
        public EnergyPolarity Polarity
        {
            get
            {
                return this.polarity;
            }
            set
            {
                this.polarity = value;
            }
        }

        /// <summary>
        /// The energy's arbitrary numeric level.
        /// </summary>
        public short Level
        {
            get
            {
                return this.level;
            }
            set
            {
                this.level = value;
            }
        }

        #endregion Properties
    } // End Class Energy
} // End Namespace LanleDor.Core.Data
