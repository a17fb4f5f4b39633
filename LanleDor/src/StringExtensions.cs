namespace LanleDor
{
    public static class StringExtensions
    {
        /// <summary>
        /// Whether the text is a number in the current culture's format.
        /// </summary>
        public static bool IsDecimal(this string value)
        {
            decimal number;
            return decimal.TryParse(value, out number);
        }
    }
}
