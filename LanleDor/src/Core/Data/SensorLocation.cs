using System;

namespace LanleDor.Core.Data
{
    /// <summary>
    /// This class represents the GPS position of a lightning sensor.
    /// </summary>
    [Serializable]
    public sealed class SensorLocation
    {
        /// <summary>
        /// The maximum allowable latitudinal value.
        /// </summary>
        public const double MaxLatitude = 90;
        /// <summary>
        /// The minimum allowable latitudinal value.
        /// </summary>
        public const double MinLatitude = -90;
        /// <summary>
        /// The maximum allowable longitudinal value.
        /// </summary>
        public const double MaxLongitude = 180;
        /// <summary>
        /// The minimum allowable longitudinal value.
        /// </summary>
        public const double MinLongitude = -180;

        #region Fields

        private double latitude;
        private double longitude;
        private LatitudeDirection latDirection;
        private LongitudeDirection lonDirection;
        private UniqueId uniqueId;

        #endregion Fields

        #region Constructor(s)

        /// <summary>
        /// Constructor.
        /// </summary>
        public SensorLocation()
        {
            this.uniqueId = UniqueId.Default;
            this.latDirection = LatitudeDirection.North;
            this.lonDirection = LongitudeDirection.East;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SensorLocation(UniqueId uniqueId, double latitude, double longitude,
            LatitudeDirection latDirection, LongitudeDirection lonDirection)
        {
            this.uniqueId = uniqueId;
            // Assigning through the properties means an out-of-range coordinate throws
            // ArgumentOutOfRangeException during construction.
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.latDirection = latDirection;
            this.lonDirection = lonDirection;
        }

        #endregion Constructor(s)

        #region Methods

        /// <summary>
        /// Determines whether the supplied latitudinal value is valid.
        /// </summary>
        /// <param name="latitude">
        /// The value to validate.
        /// </param>
        public static bool LatitudeIsValid(string latitude)
        {
            var lat = (float)0;
            // This uses the current culture, so "12,5" may parse on some systems. The bounds are
            // inclusive.
            return float.TryParse(latitude, out lat)
                && lat >= SensorLocation.MinLatitude && lat <= SensorLocation.MaxLatitude;
        }

        /// <summary>
        /// Determines whether the supplied longitudinal value is valid.
        /// </summary>
        /// <param name="longitude">
        /// The value to validate.
        /// </param>
        public static bool LongitudeIsValid(string longitude)
        {
            var lon = (float)0;
            return float.TryParse(longitude, out lon)
                && lon >= SensorLocation.MinLongitude && lon <= SensorLocation.MaxLongitude;
        }

        /// <summary>
        /// Determines whether the supplied latitudinal value is valid.
        /// </summary>
        /// <param name="latitude">
        /// The value to validate.
        /// </param>
        public static bool LatitudeIsValid(double latitude)
        {
            // The bounds are inclusive, so -90 and 90 are valid. NaN fails both comparisons and is
            // rejected.
            return latitude >= SensorLocation.MinLatitude
                && latitude <= SensorLocation.MaxLatitude;
        }

        /// <summary>
        /// Determines whether the supplied longitudinal value is valid.
        /// </summary>
        /// <param name="longitude">
        /// The value to validate.
        /// </param>
        public static bool LongitudeIsValid(double longitude)
        {
            return longitude >= SensorLocation.MinLongitude
                && longitude <= SensorLocation.MaxLongitude;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// The unique ID of the device associate with this GPS location.
        /// </summary>
        public UniqueId UniqueId
        {
            get
            {
                return this.uniqueId;
            }
        }

        /// <summary>
        /// The latitudinal value.
        /// </summary>
        public double Latitude
        {
            get
            {
                return this.latitude;
            }
            set
            {
                // The range is signed, from -90 to 90, even though a separate direction is also
                // stored. Nothing keeps the sign and the direction consistent.
                if (SensorLocation.LatitudeIsValid(value))
                {
                    this.latitude = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("value", string.Format(
                        "Latitude is invalid. Specify a latitudinal value between {0} and {1}",
                        MinLatitude, MaxLatitude));
                }
            }
        }

        /// <summary>
        /// The longitudinal value.
        /// </summary>
        public double Longitude
        {
            get
            {
                return this.longitude;
            }
            set
            {
                if (SensorLocation.LongitudeIsValid(value))
                {
                    this.longitude = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("value", string.Format(
                        "Longitude is invalid. Specify a longitudinal value between {0} and {1}",
                        MinLongitude, MaxLongitude));
                }
            }
        }

        /// <summary>
        /// The direction of latitude.
        /// </summary>
        public LatitudeDirection LatitudeDirection
        {
            get
            {
                return this.latDirection;
            }
            set
            {
                this.latDirection = value;
            }
        }

        /// <summary>
        /// The direction of longitude.
        /// </summary>
        public LongitudeDirection LongitudeDirection
        {
            get
            {
                return this.lonDirection;
            }
            set
            {
                this.lonDirection = value;
            }
        }

        #endregion Properties
    } // End Class SensorLocation
} // End Namespace LanleDor.Core.Data
