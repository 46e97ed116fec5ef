/*
 * Validates a phone number for a WPF binding: null and empty values pass, other strings must
 * satisfy OnMatchCanDo.IsValidPhoneNumber, and anything else fails.
 */
namespace SimulationNotifier.WpfUx.Validation;

using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using SimulationNotifier.Config;

public class PhoneNumberValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        value = GetBoundValue(value);

        if (value is null)
        {
            return new ValidationResult(true, null);
        }

        if (value is string phoneNumber)
        {
            // Empty ( on reset ) OR a valid number
            if (string.IsNullOrEmpty(phoneNumber) || OnMatchCanDo.IsValidPhoneNumber(phoneNumber))
            {
                return new ValidationResult(true, null);
            }
        }

        return new ValidationResult(false, "Invalid phone number");
    }

    private object GetBoundValue(object value)
    {
        // WPF passes the BindingExpression itself when the rule runs at the UpdatedValue or
        // CommittedValue step; the source value is then read by reflection, so the path must name
        // one public property of the data item.
        if (value is BindingExpression binding)
        {
            var dataItem = binding.DataItem;
            var path = binding.ParentBinding.Path.Path;

            return dataItem.GetType().GetProperty(path).GetValue(dataItem, null);
        }

        return value;
    }
}
