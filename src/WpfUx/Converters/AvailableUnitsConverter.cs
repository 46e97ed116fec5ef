/*
 * One-way WPF converter that turns a Variable into the units Variables.GetAvailableUnits gives for
 * its default unit; other input yields UnsetValue, and converting back throws.
 */
namespace SimulationNotifier.WpfUx.Converters;

using System.Globalization;
using System.Windows;
using System.Windows.Data;
using SimulationNotifier.Sim;

public class AvailableUnitsConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Variable variable)
        {
            return Variables.GetAvailableUnits(variable.DefaultUnit);
        }

        return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
