/*
 * Reports whether a string parses as a Guid; a null string gives false.
 */
using System;

namespace LanleDor
{
    public static class StringUtilities
    {
        public static bool IsGuid(string value)
        {
            Guid guid;
            return Guid.TryParse(value, out guid);
        }
    }
}
