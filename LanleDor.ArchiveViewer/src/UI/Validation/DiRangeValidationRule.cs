/*
 * Validates a WPF-bound DI value, given as a string or Double, against the 0.0 to 9.9 limits also
 * used by the filter view model. Strings are parsed as decimals and the number is checked with
 * Range.ContainsValue. Any exception, including an unsupported value type, is reported and
 * returned as a failed result rather than thrown.
 */
namespace LanleDor.ArchiveViewer.UI.Validation
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;
    using LanleDor.Collections;
    using LanleDor.Diagnostics;

    public sealed class DiRangeValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                double numericalValue = 0.0;

                // First, parse the input as a value.
                if (value is string)
                {
                    double result;
                    // Parsing uses the current culture, so a decimal DI such as "4.5" is accepted.
                    bool parsed = Double.TryParse(value as string, out result);

                    if (!parsed)
                    {
                        return new ValidationResult(false, "DI must be a valid decimal value.");
                    }

                    numericalValue = result;
                }
                else if (value is Double)
                {
                    // Only a boxed Double is accepted here. A boxed Int32 or Single is not unboxed
                    // and goes to the exception branch.
                    numericalValue = (Double)value;
                }
                else
                {
                    // A null value also reaches this branch, where GetType throws. The catch below
                    // handles both cases the same way.
                    throw new ArgumentException(String.Format("Expected value to be of type System.String or System.Double. Value was of type '{0}'.", value.GetType().ToString()));
                }

                if (Range.ContainsValue(0.0, 9.9, numericalValue))
                {
                    return ValidationResult.ValidResult;
                }
                else
                {
                    // The F1 format shows both bounds with one decimal, so the message reads '0.0'
                    // to '9.9' even though the first argument is the integer 0.
                    return new ValidationResult(false, String.Format("DI must be a value from '{0:F1}' to '{1:F1}'.", 0, 9.9));
                }
            }
            catch (Exception exception)
            {
                // Reports the exception and returns a generic failure, so the binding always
                // receives a result.
                ErrorReporting.GetResponse(exception, false, true, ErrorResolutionContext.UI, UserDamageLevel.Normal);
                return new ValidationResult(false, "An error occurred during validation.");
            }
        }
    }
}
