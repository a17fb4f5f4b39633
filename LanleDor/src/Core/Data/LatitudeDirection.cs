using System;
using System.Globalization;

namespace LanleDor.Core.Data
{
    /// <summary>
    /// This class represents a latitudinal direction value.
    /// </summary>
    public sealed class LatitudeDirection
    {
        /// <summary>
        /// North.
        /// </summary>
        public static readonly LatitudeDirection North = new LatitudeDirection('N');
        /// <summary>
        /// South.
        /// </summary>
        public static readonly LatitudeDirection South = new LatitudeDirection('S');

        /// <summary>
        /// Attempts to parse a valid latitudinal direction from the supplied value.
        /// </summary>
        /// <param name="value">
        /// The value to parse.
        /// </param>
        /// <param name="direction">
        /// The parsed value for use upon success.
        /// </param>
        public static bool TryParse(string value, out LatitudeDirection direction)
        {
            // Parse throws on null as well as on an unknown token, so null also gives false.
            try
            {
                direction = LatitudeDirection.Parse(value);
                return true;
            }
            catch
            {
                direction = null;
                return false;
            }
        }

        /// <summary>
        /// Parses a valid latitudinal direction from the supplied value.
        /// </summary>
        /// <param name="value">
        /// The value to parse. Acceptable tokens are 'N' or 'North' for a north latitudinal
        /// heading and 'S' or 'South' for a south latitudinal heading.
        /// </param>
        public static LatitudeDirection Parse(string value)
        {
            // The invariant upper-casing makes "north", "n" and "North" all match, regardless of
            // the current culture.
            switch (value.ToUpper(CultureInfo.InvariantCulture))
            {
                case "N":
                case "NORTH":
                    return LatitudeDirection.North;
                case "S":
                case "SOUTH":
                    return LatitudeDirection.South;
                default:
                    throw new ArgumentException(
                        string.Format("The direction value {0} could not be parsed.", value));
            }
        }

        /// <summary>
        /// Determines whether the provided value is a valid
        /// latitudinal value.
        /// </summary>
        /// <param name="direction">
        /// The direction to validate.
        /// </param>
        public static bool IsValid(string direction)
        {
            // Unlike Parse, this accepts only the single letters "N" and "S", not "North" or
            // "South". It throws on null.
            return direction.ToUpper(CultureInfo.InvariantCulture) == "N"
                || direction.ToUpper(CultureInfo.InvariantCulture) == "S";
        }

        #region Fields

        private char dirAsChar;

        #endregion Fields

        #region Constructor(s)

        /// <summary>
        /// The constructor is private, so North and South are the only instances and reference
        /// equality can be used.
        /// </summary>
        private LatitudeDirection(char dirAsChar)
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
    } // End Class LatitudeDirection
} // End Namespace LanleDor.Core.Data
