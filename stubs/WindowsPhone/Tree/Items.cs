// Part of the stand-in for Silverlight for Windows Phone (System.Windows.Controls); not the real thing.
// Items controls: items from Items or ItemsSource (followed through INotifyCollectionChanged),
// one container per item made from the ItemTemplate, in a panel made from the ItemsPanel;
// selection for the selectors.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>
    /// This carries no AddedItems or RemovedItems, unlike Silverlight's, which lists the items that
    /// entered and left the selection. Handlers must read SelectedItem from the sender instead.
    /// </summary>
    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    /// <summary>
    /// The items of an items control: its own when no ItemsSource is set, else a copy of the
    /// source's that the control keeps in step.
    /// </summary>
    public sealed class ItemCollection : Collection<object>
    {
        private readonly ItemsControl owner;

        internal ItemCollection(ItemsControl owner)
        {
            this.owner = owner;
        }

        internal bool IsSyncing { get; set; }

        /// <summary>
        /// Silverlight throws InvalidOperationException when Items is changed while ItemsSource is
        /// set. This stub takes the change, and the next SyncItems from the source clears it away.
        /// </summary>
        protected override void InsertItem(int index, object item)
        {
            base.InsertItem(index, item);
            this.Changed();
        }

        protected override void SetItem(int index, object item)
        {
            base.SetItem(index, item);
            this.Changed();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.Changed();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            this.Changed();
        }

        private void Changed()
        {
            if (!this.IsSyncing)
            {
                this.owner.OnItemsChanged();
            }
        }
    }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), null);
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl), null);
        public static readonly DependencyProperty ItemsPanelProperty = DependencyProperty.Register("ItemsPanel", typeof(ItemsPanelTemplate), typeof(ItemsControl), null);

        private readonly List<DependencyObject> containers = new List<DependencyObject>();
        private Panel itemsHost;

        public ItemsControl()
        {
            this.Items = new ItemCollection(this);
        }

        public ItemCollection Items { get; private set; }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)this.GetValue(ItemTemplateProperty); }
            set { this.SetValue(ItemTemplateProperty, value); }
        }

        public ItemsPanelTemplate ItemsPanel
        {
            get { return (ItemsPanelTemplate)this.GetValue(ItemsPanelProperty); }
            set { this.SetValue(ItemsPanelProperty, value); }
        }

        /// <summary>
        /// The container made for an item (the item itself where it is its own container).
        /// </summary>
        internal DependencyObject ContainerFromItem(object item)
        {
            int index = this.Items.IndexOf(item);
            return index < 0 || index >= this.containers.Count ? null : this.containers[index];
        }

        internal object ItemFromContainer(DependencyObject container)
        {
            int index = this.containers.IndexOf(container);
            return index < 0 ? null : this.Items[index];
        }

        internal override void CollectChildren(List<DependencyObject> children)
        {
            if (this.itemsHost != null)
            {
                children.Add(this.itemsHost);
            }
        }

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == ItemsSourceProperty)
            {
                INotifyCollectionChanged old = e.OldValue as INotifyCollectionChanged;
                if (old != null)
                {
                    old.CollectionChanged -= this.OnSourceCollectionChanged;
                }

                INotifyCollectionChanged source = e.NewValue as INotifyCollectionChanged;
                if (source != null)
                {
                    source.CollectionChanged += this.OnSourceCollectionChanged;
                }

                this.SyncItems();
            }
            else if (e.Property == ItemTemplateProperty)
            {
                this.GenerateContainers();
            }
            else if (e.Property == ItemsPanelProperty)
            {
                this.RemoveLogicalChild(this.itemsHost);
                this.itemsHost = null;
                this.GenerateContainers();
            }
        }

        /// <summary>
        /// Whether an item is its own container (an element put in the items directly).
        /// </summary>
        internal virtual bool IsItemItsOwnContainer(object item)
        {
            return item is UIElement;
        }

        internal virtual DependencyObject GetContainerForItem()
        {
            // Silverlight's ItemsControl makes a ContentPresenter for each item here, while this
            // stub makes a ContentControl. GenerateContainers relies on that when it casts the
            // container.
            return new ContentControl();
        }

        internal virtual void OnItemsChanged()
        {
            this.GenerateContainers();
        }

        /// <summary>
        /// Makes the containers anew for the items as they are now.
        /// </summary>
        internal virtual void GenerateContainers()
        {
            if (this.itemsHost == null)
            {
                // With no ItemsPanel, every control here gets a plain StackPanel, while a
                // Silverlight ListBox defaults to a VirtualizingStackPanel. Every call makes one
                // container per item at once, with no virtualizing.
                this.itemsHost = this.ItemsPanel == null ? new StackPanel() : (Panel)this.ItemsPanel.LoadContent(this);
                this.AddLogicalChild(this.itemsHost);
            }

            this.itemsHost.Children.Clear();
            this.containers.Clear();
            foreach (object item in this.Items)
            {
                DependencyObject container = this.IsItemItsOwnContainer(item) ? (DependencyObject)item : this.GetContainerForItem();
                if (container != item)
                {
                    ContentControl control = (ContentControl)container;
                    control.DataContext = item;
                    control.ContentTemplate = this.ItemTemplate;
                    control.Content = item;
                }

                this.containers.Add(container);
                this.itemsHost.Children.Add((UIElement)container);
            }
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.SyncItems();
        }

        /// <summary>
        /// Silverlight reads the source in place and updates containers per change. Here any
        /// CollectionChanged action, Reset included, copies the whole source again and rebuilds
        /// every container.
        /// </summary>
        private void SyncItems()
        {
            this.Items.IsSyncing = true;
            try
            {
                this.Items.Clear();
                if (this.ItemsSource != null)
                {
                    foreach (object item in this.ItemsSource)
                    {
                        this.Items.Add(item);
                    }
                }
            }
            finally
            {
                this.Items.IsSyncing = false;
            }

            this.OnItemsChanged();
        }
    }

    public class ListBoxItem : ContentControl
    {
        /// <summary>
        /// Tapping an item selects it in its list.
        /// </summary>
        internal override void OnTapped()
        {
            for (DependencyObject d = this.TreeParent; d != null; d = d.TreeParent)
            {
                ListBox list = d as ListBox;
                if (list != null)
                {
                    list.SelectedItem = list.ItemFromContainer(this);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Selection is single only: there is no SelectionMode or SelectedItems, which Silverlight's
    /// ListBox has.
    /// </summary>
    public class ListBox : Selector
    {
        internal override bool IsItemItsOwnContainer(object item)
        {
            return item is ListBoxItem;
        }

        internal override DependencyObject GetContainerForItem()
        {
            return new ListBoxItem();
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    /// <summary>
    /// An items control with one selected item; SelectedItem and SelectedIndex follow each other
    /// and each change raises SelectionChanged once.
    /// </summary>
    public abstract class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), null);
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector), new PropertyMetadata(-1));

        private bool isSelecting;

        public event SelectionChangedEventHandler SelectionChanged;

        public object SelectedItem
        {
            get { return this.GetValue(SelectedItemProperty); }
            set { this.SetValue(SelectedItemProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)this.GetValue(SelectedIndexProperty); }
            set { this.SetValue(SelectedIndexProperty, value); }
        }

        // Pivots and pickers always show one of their items.
        internal virtual bool SelectsFirstItem
        {
            get { return false; }
        }

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChangedInternal(e);
            if (this.isSelecting)
            {
                return;
            }

            if (e.Property == SelectedItemProperty)
            {
                int index = e.NewValue == null ? -1 : this.Items.IndexOf(e.NewValue);

                // An item that is not in the list selects nothing new.
                this.Select(index < 0 && e.NewValue != null ? this.Items.IndexOf(e.OldValue) : index, e.OldValue);
            }
            else if (e.Property == SelectedIndexProperty)
            {
                int index = (int)e.NewValue;
                this.Select(index < this.Items.Count ? index : (int)e.OldValue, this.SelectedItem);
            }
        }

        internal override void OnItemsChanged()
        {
            base.OnItemsChanged();
            this.EnsureSelection();
        }

        /// <summary>
        /// Keeps the selection on an item that is still there, or on the first item where one
        /// must be selected.
        /// </summary>
        internal void EnsureSelection()
        {
            object selected = this.SelectedItem;
            int index = selected == null ? -1 : this.Items.IndexOf(selected);
            if (index < 0 && this.SelectsFirstItem && this.Items.Count > 0)
            {
                index = 0;
            }

            this.Select(index, selected);
        }

        private void Select(int index, object oldItem)
        {
            object item = index < 0 ? null : this.Items[index];
            this.isSelecting = true;
            try
            {
                this.SetValueCore(SelectedIndexProperty, index);
                this.SetValueCore(SelectedItemProperty, item);
            }
            finally
            {
                this.isSelecting = false;
            }

            if (!object.Equals(oldItem, item))
            {
                this.OnSelectionChanged(new SelectionChangedEventArgs());
            }
        }

        internal virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            SelectionChangedEventHandler handler = this.SelectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
