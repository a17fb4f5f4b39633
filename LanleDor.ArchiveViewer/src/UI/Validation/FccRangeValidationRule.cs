/*
 * Validates an FCC value from a WPF binding. It accepts a string parsed as an integer or a boxed
 * int, then checks the number against 0 and 9999 with Range.ContainsValue. Any exception is
 * reported through ErrorReporting and becomes a generic failure result.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using LanleDor.ArchiveViewer.Data;
using LanleDor.Collections;
using LanleDor.Diagnostics;

namespace LanleDor.ArchiveViewer.UI.Validation
{
    public sealed class FccRangeValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                var output = 0;
                if (value is string)
                {
                    // Surrounding whitespace and a sign are accepted by int.TryParse, so "-1"
                    // parses here and is rejected only by the range check.
                    if (!int.TryParse(value as string, out output))
                    {
                        return new ValidationResult(false, "FCC must be a valid integer value.");
                    }
                }
                else if (value is int)
                {
                    output = (int)value;
                }
                else
                {
                    // A null value also lands here, and value.GetType() throws; the catch below
                    // handles both cases.
                    throw new ArgumentException($"Expected value to be of type {typeof(string)} or {typeof(int)}. Value was of type '{value.GetType()}'.");
                }
                if (Range.ContainsValue(0, 9999, output))
                {
                    return ValidationResult.ValidResult;
                }
                else
                {
                    // Example: "10000" parses but is above 9999, so it gets this message.
                    return new ValidationResult(false, $"FCC must be a value from '{0}' to '{9999}'.");
                }
            }
            catch (Exception exception)
            {
                ErrorReporting.GetResponse(exception, false, true, ErrorResolutionContext.UI, UserDamageLevel.Normal);
                return new ValidationResult(false, "An error occurred during validation.");
            }
        }
    }
}
