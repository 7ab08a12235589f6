/*
 * Validation attribute accepting only a boxed double from 8.0 to 10.0 inclusive; any other value,
 * including null or an int, fails with the type message rather than passing.
 */
using System.ComponentModel.DataAnnotations;

namespace NORMEMEX.Helpers
{
    public class MaxDimVolBetween8And10Validation : ValidationAttribute
    {
        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {
            if (value is double maxDimVol)
            {
                // Both bounds are included: 8.0 and 10.0 pass, 10.01 fails.
                if (maxDimVol >= 8.0 && maxDimVol <= 10.0)
                {
                    return ValidationResult.Success;
                }
                else
                {
                    return new ValidationResult("Max Dim Voltage must be between 8.0V and 10.0V.");
                }
            }
            return new ValidationResult("Invalid value type.");
        }
    }
}
