/*
 * Validates a WPF-bound AD value, given as a string or Int32, against the 0 to 10 limits also used
 * by the filter view model. Strings must parse as integers, and the number is then checked with
 * Range.ContainsValue. Any exception, including an unsupported value type, is reported and turned
 * into a failed result, so the rule does not throw to the binding.
 */
namespace LanleDor.ArchiveViewer.UI.Validation
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;
    using LanleDor.Collections;
    using LanleDor.Diagnostics;

    public sealed class AdRangeValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                int numericalValue = 0;

                // First, parse the input as a value.
                if (value is String)
                {
                    int result;
                    // TryParse returns false both for non-integer text such as "3.5" and for
                    // values outside the Int32 range, so both get the "valid integer" message.
                    bool parsed = Int32.TryParse(value as String, out result);

                    if (!parsed)
                    {
                        return new ValidationResult(false, "AD must be a valid integer value.");
                    }

                    numericalValue = result;
                }
                else if (value is Int32)
                {
                    numericalValue = (Int32)value;
                }
                else
                {
                    // A null value also lands here, and there GetType throws. Either way the catch
                    // below reports the exception and returns a failed result.
                    throw new ArgumentException(String.Format("Expected value to be of type System.String or System.Int32. Value was of type '{0}'.", value.GetType().ToString()));
                }

                if (Range.ContainsValue(0, 10, numericalValue))
                {
                    return ValidationResult.ValidResult;
                }
                else
                {
                    // The bounds in the message are literals. Keep them in step with the
                    // ContainsValue call above and with the AD limits in
                    // ArchiveEntryFilterViewModel.
                    return new ValidationResult(false, String.Format("AD must be a value from '{0}' to '{1}'.", 0, 10));
                }
            }
            catch (Exception exception)
            {
                // The exception is reported first, and then a generic failure is shown in place of
                // a range message.
                ErrorReporting.GetResponse(exception, false, true, ErrorResolutionContext.UI, UserDamageLevel.Normal);
                return new ValidationResult(false, "An error occurred during validation.");
            }
        }
    }
}
