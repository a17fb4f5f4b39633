using System;
using System.Globalization;

namespace LanleDor.Core.Data
{
    /// <summary>
    /// This class represents a longitudinal direction value.
    /// </summary>
    public sealed class LongitudeDirection
    {
        /// <summary>
        /// East.
        /// </summary>
        public static readonly LongitudeDirection East = new LongitudeDirection('E');
        /// <summary>
        /// West.
        /// </summary>
        public static readonly LongitudeDirection West = new LongitudeDirection('W');

        /// <summary>
        /// Attempts to parse a valid longitudinal direction from the supplied value.
        /// </summary>
        /// <param name="value">
        /// The value to parse.
        /// </param>
        /// <param name="direction">
        /// The parsed value for use upon success.
        /// </param>
        public static bool TryParse(string value, out LongitudeDirection direction)
        {
            // Parse throws on null as well as on an unknown token, so null also gives false.
            try
            {
                direction = LongitudeDirection.Parse(value);
                return true;
            }
            catch
            {
                direction = null;
                return false;
            }
        }

        /// <summary>
        /// Parses a valid longitudinal direction from the supplied value.
        /// </summary>
        /// <param name="value">
        /// The value to parse. Acceptable values are 'E' or 'East' for an east longitudinal
        /// heading and 'W' or 'West' for a west longitudinal heading.
        /// </param>
        public static LongitudeDirection Parse(string value)
        {
            switch (value.ToUpper(CultureInfo.InvariantCulture))
            {
                case "E":
                case "EAST":
                    return LongitudeDirection.East;
                case "W":
                case "WEST":
                    return LongitudeDirection.West;
                default:
                    throw new ArgumentException(
                        string.Format("The direction value {0} could not be parsed.", value));
            }
        }

        /// <summary>
        /// Determines whether the provided value is a valid
        /// longitudinal value.
        /// </summary>
        /// <param name="direction">
        /// The direction to validate.
        /// </param>
        public static bool IsValid(string direction)
        {
            // Unlike Parse, this accepts only the single letters "E" and "W". It throws on null.
            return direction.ToUpper(CultureInfo.InvariantCulture) == "W"
                || direction.ToUpper(CultureInfo.InvariantCulture) == "E";
        }

        #region Fields

        private char dirAsChar;

        #endregion Fields

        #region Constructor(s)

        /// <summary>
        /// The constructor is private, so East and West are the only instances.
        /// </summary>
        private LongitudeDirection(char dirAsChar)
        {
            this.dirAsChar = dirAsChar;
        }

        #endregion Constructor(s)

        #region Methods

        /// <summary>
        /// Returns the current direction value as a character string.
        /// </summary>
        public override string ToString()
        {
            return this.dirAsChar.ToString();
        }

        #endregion Methods
    } // End Class LongitudeDirection
} // End Namespace LanleDor.Core.Data
