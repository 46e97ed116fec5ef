/*
 * Stand-in for the maker's own Schmidt.Fundamental library, which is not to be fetched: the base of
 * every bindable class, raising PropertyChanged for a property whose value really changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Schmidt.Fundamental;

public abstract class BindingBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetAndRaise<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
