// Part of the stand-in for the phone control library (Telerik.Windows.Controls); not the real thing.
// The list with item taps and check mode, the pickers, the busy indicator and the context menu.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public class ListBoxItemTapEventArgs : EventArgs
    {
        internal ListBoxItemTapEventArgs(RadDataBoundListBoxItem item)
        {
            this.Item = item;
        }

        /// <summary>
        /// The container tapped; its Content and DataContext are the data item.
        /// </summary>
        public RadDataBoundListBoxItem Item { get; private set; }
    }

    public class ItemCheckedStateChangedEventArgs : EventArgs
    {
    }

    public class IsCheckModeActiveChangedEventArgs : EventArgs
    {
    }

    public class ValueChangedEventArgs<T> : EventArgs
    {
        internal ValueChangedEventArgs(T newValue)
        {
            this.NewValue = newValue;
        }

        /// <summary>
        /// This holds only the new value; Telerik's class of this name also gives OldValue.
        /// </summary>
        public T NewValue { get; private set; }
    }

    public class RadDataBoundListBoxItem : ContentControl
    {
        /// <summary>
        /// Tapping an item checks or unchecks it in check mode; otherwise it selects it and the
        /// list raises ItemTap.
        /// </summary>
        internal override void OnTapped()
        {
            for (DependencyObject d = this.TreeParent; d != null; d = d.TreeParent)
            {
                RadDataBoundListBox list = d as RadDataBoundListBox;
                if (list != null)
                {
                    list.OnItemTapped(this);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// The checked items of a list: adding or removing one checks or unchecks it (entering check
    /// mode where needed) and raises ItemCheckedStateChanged.
    /// </summary>
    public sealed class CheckedItemsCollection : Collection<object>
    {
        private readonly RadDataBoundListBox owner;

        internal CheckedItemsCollection(RadDataBoundListBox owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, object item)
        {
            if (this.Contains(item))
            {
                return;
            }

            this.owner.IsCheckModeActive = true;
            base.InsertItem(index, item);
            this.owner.OnItemCheckedStateChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.owner.OnItemCheckedStateChanged();
        }

        protected override void ClearItems()
        {
            while (this.Count > 0)
            {
                this.RemoveItem(this.Count - 1);
            }
        }
    }

    public class RadDataBoundListBox : Selector
    {
        public static readonly DependencyProperty IsCheckModeEnabledProperty = DependencyProperty.Register("IsCheckModeEnabled", typeof(bool), typeof(RadDataBoundListBox), null);
        public static readonly DependencyProperty IsCheckModeActiveProperty = DependencyProperty.Register("IsCheckModeActive", typeof(bool), typeof(RadDataBoundListBox), null);

        public RadDataBoundListBox()
        {
            this.CheckedItems = new CheckedItemsCollection(this);
        }

        public event EventHandler<ListBoxItemTapEventArgs> ItemTap;

        public event EventHandler<IsCheckModeActiveChangedEventArgs> IsCheckModeActiveChanged;

        public event EventHandler<ItemCheckedStateChangedEventArgs> ItemCheckedStateChanged;

        public bool IsCheckModeEnabled
        {
            get { return (bool)this.GetValue(IsCheckModeEnabledProperty); }
            set { this.SetValue(IsCheckModeEnabledProperty, value); }
        }

        public bool IsCheckModeActive
        {
            get { return (bool)this.GetValue(IsCheckModeActiveProperty); }
            set { this.SetValue(IsCheckModeActiveProperty, value); }
        }

        public CheckedItemsCollection CheckedItems { get; private set; }

        internal override DependencyObject GetContainerForItem()
        {
            return new RadDataBoundListBoxItem();
        }

        internal void OnItemTapped(RadDataBoundListBoxItem container)
        {
            object item = this.ItemFromContainer(container);
            if (this.IsCheckModeActive)
            {
                if (this.CheckedItems.Contains(item))
                {
                    this.CheckedItems.Remove(item);
                }
                else
                {
                    this.CheckedItems.Add(item);
                }

                return;
            }

            this.SelectedItem = item;
            EventHandler<ListBoxItemTapEventArgs> handler = this.ItemTap;
            if (handler != null)
            {
                handler(this, new ListBoxItemTapEventArgs(container));
            }
        }

        internal void OnItemCheckedStateChanged()
        {
            EventHandler<ItemCheckedStateChangedEventArgs> handler = this.ItemCheckedStateChanged;
            if (handler != null)
            {
                handler(this, new ItemCheckedStateChangedEventArgs());
            }
        }

        internal override void OnItemsChanged()
        {
            // Items that left the list are no longer checked.
            for (int i = this.CheckedItems.Count - 1; i >= 0; i--)
            {
                if (!this.Items.Contains(this.CheckedItems[i]))
                {
                    this.CheckedItems.RemoveAt(i);
                }
            }

            base.OnItemsChanged();
        }

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChangedInternal(e);
            if (e.Property == IsCheckModeActiveProperty)
            {
                // Leaving check mode unchecks every item.
                if (!(bool)e.NewValue)
                {
                    this.CheckedItems.Clear();
                }

                EventHandler<IsCheckModeActiveChangedEventArgs> handler = this.IsCheckModeActiveChanged;
                if (handler != null)
                {
                    handler(this, new IsCheckModeActiveChangedEventArgs());
                }
            }
        }
    }

    /// <summary>
    /// A picker shows its selected item through the ItemTemplate; the list opens only to pick.
    /// </summary>
    public class RadListPicker : Selector
    {
        private readonly ContentControl selectionBox = new ContentControl();

        public RadListPicker()
        {
            this.AddLogicalChild(this.selectionBox);
        }

        internal override bool SelectsFirstItem
        {
            get { return true; }
        }

        internal override void CollectChildren(List<DependencyObject> children)
        {
            children.Add(this.selectionBox);
        }

        internal override void GenerateContainers()
        {
            this.selectionBox.ContentTemplate = this.ItemTemplate;
        }

        internal override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            this.selectionBox.Content = this.SelectedItem;
            base.OnSelectionChanged(e);
        }
    }

    public abstract class RadDateTimePicker : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(RadDateTimePicker), null);

        public event EventHandler<ValueChangedEventArgs<object>> ValueChanged;

        public DateTime? Value
        {
            get { return (DateTime?)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            EventHandler<ValueChangedEventArgs<object>> handler = this.ValueChanged;
            if (e.Property == ValueProperty && handler != null)
            {
                handler(this, new ValueChangedEventArgs<object>(e.NewValue));
            }
        }
    }

    public class RadDatePicker : RadDateTimePicker
    {
    }

    public class RadTimePicker : RadDateTimePicker
    {
    }

    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsRunningProperty = DependencyProperty.Register("IsRunning", typeof(bool), typeof(RadBusyIndicator), null);

        public bool IsRunning
        {
            get { return (bool)this.GetValue(IsRunningProperty); }
            set { this.SetValue(IsRunningProperty, value); }
        }
    }

    public class RadContextMenu : ItemsControl
    {
        /// <summary>
        /// The attached property is only registered, and nothing watches it. So a menu attached
        /// here never opens, where Telerik's opens when the element is held.
        /// </summary>
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu), null);
    }

    public class RadContextMenuItem : ContentControl
    {
    }
}
