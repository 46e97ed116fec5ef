/*
 * Code-behind for the action selection control, exposing a DisablePause dependency property.
 */
using SimulationNotifier.Config;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Schmidt.Fundamental;

namespace SimulationNotifier.Controls;

public partial class ActionSelectionView
{
    /// <summary>
    /// Registered without metadata, so its default is false and it can be bound from XAML.
    /// </summary>
    public static readonly DependencyProperty DisablePauseProperty = DependencyProperty.Register(
        nameof(DisablePause), typeof (bool), typeof(ActionSelectionView));

    public bool DisablePause
    {
        get => (bool) GetValue(DisablePauseProperty);
        set => SetValue(DisablePauseProperty, value);
    }

    public ActionSelectionView()
    {
        InitializeComponent();
    }
}
