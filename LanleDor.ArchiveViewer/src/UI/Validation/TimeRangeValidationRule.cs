/*
 * Validates a time value from a WPF binding. It accepts a string parsed as a TimeSpan or a boxed
 * TimeSpan, and checks it against ArchiveEntryFilter.TimeFloor and TimeCeiling, the same bounds
 * quoted in the failure message. Exceptions are reported through ErrorReporting and return a
 * generic failure result.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using LanleDor.ArchiveViewer.Data;
using LanleDor.ArchiveViewer.Data.Filtering;
using LanleDor.Collections;
using LanleDor.Diagnostics;

namespace LanleDor.ArchiveViewer.UI.Validation
{
    public sealed class TimeRangeValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // Every path that reaches the range check overwrites this initial value.
                var output = TimeSpan.MinValue;
                if (value is string)
                {
                    // TimeSpan.TryParse accepts more forms than the 'HH:MM:SS' in the message: "5"
                    // parses as five days and "1.02:03:04" as one day plus hours, so such input is
                    // rejected only if it falls outside the range.
                    if (!TimeSpan.TryParse(value as string, out output))
                    {
                        return new ValidationResult(false, "Time must be a value formatted as 'HH:MM:SS'.");
                    }
                }
                else if (value is TimeSpan)
                {
                    output = (TimeSpan)value;
                }
                else
                {
                    // A null value also ends up here, where value.GetType() throws; the catch
                    // below handles it.
                    throw new ArgumentException($"Expected value to be of type {typeof(string)} or {typeof(TimeSpan)}. Value was of type '{value.GetType()}'.");
                }
                if (Range.ContainsValue(ArchiveEntryFilter.TimeFloor, ArchiveEntryFilter.TimeCeiling, output))
                {
                    return ValidationResult.ValidResult;
                }
                else
                {
                    return new ValidationResult(false, $"Time must be a value from '{ArchiveEntryFilter.TimeFloor}' to '{ArchiveEntryFilter.TimeCeiling}'.");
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
