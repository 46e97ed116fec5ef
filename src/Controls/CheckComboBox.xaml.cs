/*
 * Multi-select drop-down: a toggle button opens a popup of check boxes built from ItemsSource, and
 * the checked items are mirrored into the bound SelectedItems list and joined with
 * DisplaySeparator as the button text. Both bound lists are read through private InternalItem
 * wrappers; replacing or changing either list rebuilds all wrappers, while toggling a check box
 * writes back into SelectedItems and refreshes the text. Escape closes the popup, Space toggles
 * the focused row and a letter key jumps to the first item starting with it.
 */
using Schmidt.Fundamental;
using Schmidt.Fundamental.Collections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SimulationNotifier.Controls
{
	public partial class CheckComboBox : UserControl
	{
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IList), typeof(CheckComboBox), new UIPropertyMetadata(null, ItemsSourceChanged));
		public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(CheckComboBox), new UIPropertyMetadata(null, SelectedItemsChanged));
		public static readonly DependencyProperty DisplaySeparatorProperty = DependencyProperty.Register(nameof(DisplaySeparator), typeof(string), typeof(CheckComboBox), new UIPropertyMetadata(", ", DisplaySeparatorChanged));

		/// <summary>
		/// Wrappers for the current ItemsSource, replaced as a whole by RefreshInternalItems; null
		/// while ItemsSource is null.
		/// </summary>
		private InternalObservableCollection<InternalItem>? internalItems;

		/// <summary>
		/// Pairs one source item with its check state; IsSelected is bound two-way to the CheckBox
		/// in the list's item template.
		/// </summary>
		private sealed class InternalItem(object item) : BindingBase
		{
			private bool isSelected;

			public object Item { get; } = item;
			public bool IsSelected { get => isSelected; set => SetAndRaise(ref isSelected, value); }
		}

		public IList? ItemsSource { get => (IList?)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
		public IList? SelectedItems { get => (IList?)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }
		public string DisplaySeparator { get => (string)GetValue(DisplaySeparatorProperty); set => SetValue(DisplaySeparatorProperty, value); }

		public event EventHandler? DropDownOpened;

		public CheckComboBox()
		{
			InitializeComponent();

			// Focus moves into the list each time the popup opens, so keys reach the item rows at
			// once.
			PART_Popup.Opened += (s, e) =>
			{
				PART_ListView.Focus();
				DropDownOpened?.Invoke(this, EventArgs.Empty);
			};

			RefreshText();
		}

		private void ItemsSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs nccea)
		{
			RefreshInternalItems();
		}

		private static void ItemsSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dpcea)
		{
			CheckComboBox checkComboBox = (CheckComboBox)dependencyObject;
			// Unhooking the old collection stops a replaced list from still rebuilding this
			// control when it changes.
			if (dpcea.OldValue is INotifyCollectionChanged oldCollection) { oldCollection.CollectionChanged -= checkComboBox.ItemsSourceCollectionChanged; }
			if (dpcea.NewValue is INotifyCollectionChanged newCollection) { newCollection.CollectionChanged += checkComboBox.ItemsSourceCollectionChanged; }
			checkComboBox.RefreshInternalItems();
		}

		private void SelectedItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs nccea)
		{
			RefreshInternalItems();
		}

		private static void SelectedItemsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dpcea)
		{
			CheckComboBox checkComboBox = (CheckComboBox)dependencyObject;
			if (dpcea.OldValue is INotifyCollectionChanged oldCollection) { oldCollection.CollectionChanged -= checkComboBox.SelectedItemsCollectionChanged; }
			if (dpcea.NewValue is INotifyCollectionChanged newCollection) { newCollection.CollectionChanged += checkComboBox.SelectedItemsCollectionChanged; }
			checkComboBox.RefreshInternalItems();
		}

		private static void DisplaySeparatorChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs _)
		{
			((CheckComboBox)dependencyObject).RefreshText();
		}

		private void InternalItemChanged(object? sender, ItemChangedEventArgs e)
		{
			RefreshSelectedItems();
			RefreshText();
		}

		/// <summary>
		/// Reorders target in place to match source with few edits. Example: target [A,B,C], source
		/// [B,C]: at index 0, B is found at 1, moved to 0 giving [B,A,C]; at index 1, C is moved
		/// from 2 giving [B,C,A]; the trailing loop then trims to [B,C].
		/// </summary>
		private static void SyncLists(IList target, IList source)
		{
			for (int index = 0; index < source.Count; index++)
			{
				if (index >= target.Count) { target.Add(source[index]); }
				else if (target[index] != source[index])
				{
					int itemIndex = target.IndexOf(source[index]!);
					if (itemIndex > index)
					{
						target.RemoveAt(itemIndex);
						target.Insert(index, source[index]);
					}
					else
					{
						target.Insert(index, source[index]);
					}
				}
			}

			while (target.Count > source.Count) { target.RemoveAt(target.Count - 1); }
		}

		private void RefreshSelectedItems()
		{
			if (SelectedItems is not null)
			{
				// Takes only checked wrappers in ItemsSource order, so SelectedItems follows the
				// source order rather than the order of clicks.
				List<object?> items = [.. internalItems!.Where(ii => ii.IsSelected).Select(ii => ii.Item)];
				SyncLists(SelectedItems, items);
			}
		}

		private void RefreshText()
		{
			// Prefers the bound SelectedItems; without one the checked wrappers supply the text,
			// so an unbound control still shows its selection.
			IEnumerable<object?>? selected = SelectedItems?.Cast<object?>() ?? internalItems?.Where(i => i.IsSelected).Select(i => i.Item);
			if (selected?.Any() ?? false)
			{
				PART_TextBlock.Text = string.Join(DisplaySeparator, selected.Select(i => i!.ToString()));
			}
			else
			{
				PART_TextBlock.Text = "";
			}
		}

		private void RefreshInternalItems()
		{
			if (internalItems is not null)
			{
				internalItems.ItemChanged -= InternalItemChanged;
				internalItems = null;
			}

			if (ItemsSource is not null)
			{
				// Distinct collapses duplicate source items to one row, and each wrapper starts
				// checked only when SelectedItems contains its item.
				internalItems = new(ItemsSource.Cast<object?>().Distinct().Select(i => new InternalItem(i!) { IsSelected = SelectedItems?.Contains(i) ?? false }));
			}

			if (internalItems is not null)
			{
				internalItems.ItemChanged += InternalItemChanged;
			}

			PART_ListView.ItemsSource = internalItems;

			RefreshText();
		}

		private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				PART_Popup.IsOpen = false;
				e.Handled = true;
				return;
			}

			if (e.Key == Key.Space)
			{
				// Space toggles the row holding keyboard focus and is marked handled even when no
				// row is focused.
				if ((Keyboard.FocusedElement as ListViewItem)?.DataContext is InternalItem focusedItem)
				{
					focusedItem.IsSelected = !focusedItem.IsSelected;
				}
				e.Handled = true;
				return;
			}

			// Only A to Z map to a letter; digits and all other keys yield null and pass through
			// unhandled.
			char? character = e.Key switch
			{
				Key.A => 'a',
				Key.B => 'b',
				Key.C => 'c',
				Key.D => 'd',
				Key.E => 'e',
				Key.F => 'f',
				Key.G => 'g',
				Key.H => 'h',
				Key.I => 'i',
				Key.J => 'j',
				Key.K => 'k',
				Key.L => 'l',
				Key.M => 'm',
				Key.N => 'n',
				Key.O => 'o',
				Key.P => 'p',
				Key.Q => 'q',
				Key.R => 'r',
				Key.S => 's',
				Key.T => 't',
				Key.U => 'u',
				Key.V => 'v',
				Key.W => 'w',
				Key.X => 'x',
				Key.Y => 'y',
				Key.Z => 'z',
				_ => null,
			};

			if (character is not null)
			{
				// Matches the lower-cased first character of each item's text: pressing G over
				// "Altitude", "Gear", "Gs" focuses "Gear", and pressing it again stays there
				// rather than moving on.
				InternalItem? item = PART_ListView.Items?.Cast<InternalItem>().FirstOrDefault(ii => char.ToLower(ii.Item.ToString()![0], CultureInfo.InvariantCulture) == character.Value);
				if (item is not null)
				{
					PART_ListView.ScrollIntoView(item);
					(PART_ListView.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem)?.Focus();
				}
				e.Handled = true;
				return;
			}
		}
	}
}
