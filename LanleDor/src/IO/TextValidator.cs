namespace LanleDor.IO
{
    /// <summary>
    /// Base for field validators: a subclass decides validity in IsValid and sets TextOnInvalid,
    /// normally in its constructor, as the message shown when a value fails.
    /// </summary>
    public abstract class TextValidator
    {
        private string textOnInvalid;

        /// <summary>
        /// Determines whether the specified string value is valid.
        /// </summary>
        public abstract bool IsValid(string s);

        /// <summary>
        /// Gets or sets the text to display to the user when the value is invalid.
        /// </summary>
        public string TextOnInvalid
        {
            get { return textOnInvalid; }
            set { textOnInvalid = value; }
        }
    }
}
