using LanleDor.IO;

namespace LanleDor.Core.Data
{
    /// <summary>
    /// Text validator that is used for enforcing that, when a field is typed, it displays the proper
    /// text on invalid input.
    /// </summary>
    public sealed class UniqueIdTextValidator : LanleDor.IO.TextValidator
    {
        /// <summary>
        /// Constructs a new UniqueIdTextValidator.
        /// </summary>
        public UniqueIdTextValidator()
        {
            // The message is fixed here; the actual format rule lives in UniqueId.IsValid, so a
            // change to either must be mirrored in the other.
            TextOnInvalid = "The unique ID must follow the format XX0000. Examples: TG0000 or IL9943.";
        }

        /// <summary>
        /// Determines whether the specified string value is valid.
        /// </summary>
        /// <param name="s">The string to validate.</param>
        public override bool IsValid(string s)
        {
            return UniqueId.IsValid(s);
        }
    }
}
