/*
 * One-way WPF converter that shows a Variable by its Title, falling back to a "Select variable"
 * prompt when the title is null or empty; non-Variable input yields UnsetValue, so the binding
 * uses its fallback.
 */
namespace SimulationNotifier.WpfUx.Converters;

using System.Globalization;
using System.Windows;
using System.Windows.Data;
using SimulationNotifier.Sim;

public class VariablePresentationConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Variable variable)
        {
            if (!string.IsNullOrEmpty(variable.Title))
            {
                return variable.Title;
            }

            return "Select variable";
        }

        return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
