using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace LanleDor.Core.Data {
  /// <summary>
  /// Encapsulate the Unit identifier used to compile TGA files.
  /// </summary>
  public sealed class UniqueId : IComparable {
    #region Constants
    public const short Length = 6;
    public const short MinUnitId = 0;
    public const short MaxUnitId = 9999;
    #endregion

    #region Variables
    static readonly Regex uniqueIDRegex = new Regex(@"[A-Z]{2}[0-9]{4}");
    readonly string uniqueIdString;
    #endregion

    #region Public Properties
    public static readonly UniqueId Default = new UniqueId("TG0000");
    public static readonly UniqueId DefaultUnitId = new UniqueId("FL0000");
    #endregion

    #region Constructors
    public static bool IsValid(string uniqueIdString) {
        // The pattern has no anchors, but with the length fixed at six a match must cover the
        // whole string, so both checks are needed.
        return !string.IsNullOrEmpty(uniqueIdString) && uniqueIdString.Length == Length && uniqueIDRegex.IsMatch(uniqueIdString);
    }

    /// <summary>
    /// Construct UniqueId from a state id string and unit id string.
    /// </summary>
    /// <param name="stateId">The state id string.</param>
    /// <param name="unitId">The unit id string.</param>
    public UniqueId(string stateId, string unitId) {
        // Only the joined string is checked, so the split of the six characters between the two
        // arguments is not enforced, and a null part joins as empty.
        string uniqueIdString = stateId + unitId;
        if (IsValid(uniqueIdString)) {
            this.uniqueIdString = uniqueIdString;
        } else {
            throw new ArgumentException($"The values '{stateId}' and '{unitId}' are not valid for a unique ID.");
        }
    }

    /// <summary>
    /// Construct UniqueId from a string.  Valid if the State ID contains 2 upper case
    /// letters and the Unit ID contains four numbers.
    /// </summary>
    /// <param name="uniqueIdString">Any 6 character string who's first two characters
    /// are upper case and last four are numbers.</param>
    public UniqueId(string uniqueIdString) {
        if (IsValid(uniqueIdString)) {
            this.uniqueIdString = uniqueIdString;
        } else {
            throw new ArgumentException($"The unique Id '{uniqueIdString}' is invalid.");
        }
    }
    #endregion

    #region Overloaded Operators

    public static bool operator ==(UniqueId left, UniqueId right) {
        if (ReferenceEquals(left, right)) {
            return true;
        }
        // The casts to object keep these null checks from calling this operator again.
        if (((object)left == null) || ((object)right == null)) {
            return false;
        }
        return left.uniqueIdString == right.uniqueIdString;
    }

    public static bool operator !=(UniqueId left, UniqueId right) {
        return !(left == right);
    }

    /// <summary>
    /// The readouts and the callers that compare IDs with settings hold the ID as a string.
    /// </summary>
    public static implicit operator string(UniqueId uniqueId) {
        return (object)uniqueId == null ? null : uniqueId.uniqueIdString;
    }
    #endregion

    #region Public Methods
    public override bool Equals(object obj) {
      return obj is UniqueId && Equals((UniqueId)obj);
    }

    public bool Equals(UniqueId uniqueId) {
      return this == uniqueId;
    }

    public override int GetHashCode() {
      int hashCode = 0;
      // XOR of the UTF-16 bytes agrees with == because equal strings give equal bytes. The result
      // always lies in 0..255; "TG0000" gives 0x54 ^ 0x47 = 19, since the four '0' bytes cancel.
      byte[] unsignedBytes = Encoding.Unicode.GetBytes(uniqueIdString);
      unchecked {
        for (int i = 0; i < unsignedBytes.Length; i++) {
          hashCode ^= unsignedBytes[i];
        }
      }
      return hashCode;
    }

    #region IComparable Members
    public int CompareTo(Object obj) {
        if (obj is UniqueId) {
        var other = (UniqueId)obj;
        // This uses the current culture's string comparison, not ordinal order.
        return string.Compare(uniqueIdString, other.uniqueIdString);
      } else {
        // A null argument also reaches this branch.
        throw new InvalidCastException("The object being compared was not of type 'UniqueId'");
      }
    }
    #endregion IComparable Members

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the unique identifier as it would appear in a TGA file.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String"/> that represents the unique identifier.
    /// </returns>
    public override string ToString() {
      return uniqueIdString;
    }
    #endregion

    #region Public Properties
    public string StateId {
        // Every instance holds a validated six-character string, so both substrings are always in
        // range.
        get { return uniqueIdString.Substring(0, 2); }
    }

    public string UnitId {
        get { return uniqueIdString.Substring(2, 4); }
    }
    #endregion
  }
}
