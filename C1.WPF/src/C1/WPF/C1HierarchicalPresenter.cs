namespace C1.WPF
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Represents an <see cref="ItemsControl"/> which items is also C1HierarchicalPresenter.
    /// </summary>
    /// <remarks>
    /// It can be used to creates hierarchical multilayer ItemsControl.
    /// </remarks>
    [TemplatePart(Name = HeaderPresenterElementName, Type = typeof(ContentPresenter))]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    public partial class C1HierarchicalPresenter : ItemsControl
    {
        internal const string HeaderPresenterElementName = "HeaderPresenter";

        /// <summary>
        /// Identifies the <see cref="C1HierarchicalPresenter.Header"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(C1HierarchicalPresenter), new PropertyMetadata((d, e) => (d as C1HierarchicalPresenter).OnHeaderChanged(e.OldValue)));
        /// <summary>
        /// Identifies the <see cref="C1HierarchicalPresenter.HeaderTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(C1HierarchicalPresenter), null);

        private C1HierarchicalPresenter owner;
        private TypeConverter itemConverter;
        private IList treeContainers;
        private EventHandler<ItemPreparedEventArgs> itemPreparedEvent;
        private EventHandler<ItemPreparedEventArgs> itemClearedEvent;

        private C1HierarchicalPresenter parentPresenter;

        static C1HierarchicalPresenter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1HierarchicalPresenter), new FrameworkPropertyMetadata(typeof(C1HierarchicalPresenter)));
        }

        /// <summary>
        /// Represents the event handler that occurs after an item was prepared, that is a container. You can use it to modify the container preparation behavior.
        /// </summary>
        public event EventHandler<ItemPreparedEventArgs> ItemPrepared
        {
            add { itemPreparedEvent += value; }
            remove { itemPreparedEvent -= value; }
        }
        /// <summary>
        /// Raises the <see cref="C1HierarchicalPresenter.ItemPrepared"/> event.
        /// </summary>
        /// <param name="e"><see cref="ItemPreparedEventArgs"/> instance containing the event data.</param>
        protected internal virtual void OnItemPrepared(ItemPreparedEventArgs e)
        {
            if (itemPreparedEvent != null)
            {
                itemPreparedEvent(this, e);
            }
        }
        /// <summary>
        /// Occurs when the item being cleared, that is the container is ready to be recycled.
        /// </summary>
        public event EventHandler<ItemPreparedEventArgs> ItemCleared
        {
            add { itemClearedEvent += value; }
            remove { itemClearedEvent -= value; }
        }
        /// <summary>
        /// Raises the <see cref="C1HierarchicalPresenter.ItemCleared"/> event.
        /// </summary>
        /// <param name="e"><see cref="ItemPreparedEventArgs"/> instance containing the event data.</param>
        protected internal virtual void OnItemCleared(ItemPreparedEventArgs e)
        {
            if (itemClearedEvent != null)
            {
                itemClearedEvent(this, e);
            }
        }
        /// <summary>
        /// Gets or sets the <see cref="TypeConverter"/>, that is using for converting <see cref="C1HierarchicalPresenter.Items"/> to an object.
        /// </summary>
        public TypeConverter ItemConverter
        {
            internal get { return itemConverter ?? new PresenterTypeConverter(); }
            set
            {
                itemConverter = value;
            }
        }
        /// <summary>
        /// Gets a collection of children (<see cref="C1HierarchicalPresenter.Items"/>) of the parent presenter (<see cref="C1HierarchicalPresenter.ParentPresenter"/>).
        /// </summary>
        public IList ParentCollection
        {
            get
            {
                if (ParentPresenter != null)
                    return ParentPresenter.Items;

                // With no parent presenter this returns the item collection of a new, detached
                // ItemsControl, so callers always get an empty, non-null list that is not
                // connected to any tree.
                return new ItemsControl().Items;
            }
        }
        /// <summary>
        /// Gets source collection of parent presenter.
        /// </summary>
        public IEnumerable ParentItemsSource
        {
            get
            {
                if (ParentPresenter != null)
                    return ParentPresenter.ItemsSource;

                // A root presenter has no parent source, so callers must handle null here, unlike
                // ParentCollection.
                return null;
            }
        }

        /// <summary>
        /// Determines whether this presenter is an ancestor of the specified presenter.
        /// </summary>
        /// <param name="descendant">The presenter to check.</param>
        /// <returns>True if this presenter is one of the parents of the descendant; false otherwise.</returns>
        public bool IsAncestorOf(C1HierarchicalPresenter descendant)
        {
            // This walks the parents of the descendant; a presenter is never its own ancestor
            // unless it shows up in that chain.
            return Extensions.GetAllParents(descendant).Any(parent => parent.Equals(this));
        }

        /// <summary>
        /// Initializes the RootPresenter and ParentPresenter properties of this item, starting from the specified root presenter.
        /// </summary>
        /// <param name="rootPresenter">The root presenter.</param>
        public void InitializeItem(C1HierarchicalPresenter rootPresenter)
        {
            // The walk starts at the root with no parent and stops as soon as this presenter is
            // reached, so only the presenters visited before it on that path get their parent and
            // root set again.
            InitializeItemProperties(rootPresenter, null, this, rootPresenter);
        }

        /// <summary>
        /// Gets all the descendant containers of this presenter.
        /// </summary>
        /// <typeparam name="T">The type of the containers.</typeparam>
        /// <returns>The list of descendant containers.</returns>
        public IList<T> ToList<T>() where T : C1HierarchicalPresenter
        {
            IList<T> list = new List<T>();
            CollectContainers<T>(list, this);
            return list;
        }

        /// <summary>
        /// Gets the parent presenter.
        /// </summary>
        internal C1HierarchicalPresenter ParentPresenter
        {
            get
            {
                return this.parentPresenter;
            }

            set
            {
                this.parentPresenter = value;
            }
        }

        /// <summary>
        /// Gets or sets the root presenter.
        /// </summary>
        internal C1HierarchicalPresenter RootPresenter
        {
            get
            {
                // The root is cached lazily from the parent chain, so once set it is not
                // recomputed if the presenter is later moved under a different parent unless
                // RootPresenter is assigned again.
                if (owner == null && ParentPresenter != null)
                {
                    owner = ParentPresenter.RootPresenter;
                }
                return owner;
            }
            set 
            {
                owner = value;
            }
        }
        /// <summary>
        /// Gets the container for the item.
        /// </summary>
        /// <param name="item">The data item object.</param>
        /// <returns>The container for the item.</returns>
        internal C1HierarchicalPresenter GetContainer(object item)
        {
            // Items that are their own containers have no generated container, so the item itself
            // is used as a fallback; the result is null for items that are not yet realized or are
            // of another type.
            return ItemContainerGenerator.ContainerFromItem(item) as C1HierarchicalPresenter ?? item as C1HierarchicalPresenter;
        }
        /// <summary>
        /// Iterates through the descendants of the specified presenter.
        /// </summary>
        /// <param name="action">The action calls for each item.</param>
        /// <param name="arg">The argument which one will passed in action.</param>
        /// <param name="presenter">The parent presenter.</param>
        internal void ApplyToDescendants(Action<C1HierarchicalPresenter, object> action, object arg, C1HierarchicalPresenter presenter)
        {
            foreach (var item in presenter.Items)
            {
                var container = presenter.GetContainer(item);
                // The action and the recursion both get the container; an item that is not yet
                // realized has no container and is skipped together with its descendants.
                if (container == null)
                    continue;
                action(container, arg);

                ApplyToDescendants(action, arg, container);
            }
        }
        /// <summary>
        /// Gets the first presenter descendant that corresponds to the specified predicate.
        /// </summary>
        /// <param name="predicate">The predicate for finding an item that must be enumerated.</param>
        /// <param name="arg">This parameter will pass in to the predicate delegate.</param>
        /// <param name="presenter">The parent presenter.</param>
        /// <returns>
        /// If this method returns true for a given item, that item is returned, and no further descendants are enumerated.
        /// </returns>
        internal object FindDescendant(Func<C1HierarchicalPresenter, object, bool> predicate, object arg, C1HierarchicalPresenter presenter)
        {
            object result = null;
            foreach (var item in presenter.Items)
            {
                var container = presenter.GetContainer(item);
                if (container == null)
                    continue;
                // The search is depth-first and pre-order: a matching item is returned before its
                // own children are looked at, and a sibling is tried only when the whole subtree
                // before it has no match.
                if (predicate(container,arg))
                {
                    result = container;
                }
                else
                {
                    result = FindDescendant(predicate, arg, container);
                }

                if (result != null)
                {
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Gets all the descendants that corresponds to the specified predicate.
        /// </summary>
        /// <param name="presenter">The parent presenter.</param>
        /// <param name="predicate">The predicate for finding an item that must be enumerated.</param>
        /// <param name="arg">This parameter will pass in to the predicate delegate.</param>
        /// <returns>Returns ILIst of matched descendants.</returns>
        internal IList<C1HierarchicalPresenter> FindDescendants(Func<C1HierarchicalPresenter, object, bool> predicate, object arg, C1HierarchicalPresenter presenter)
        {
            var result = new List<C1HierarchicalPresenter>();
            TreeEnumeratorHelper(result, predicate, arg, presenter);
            return result;
        }        
        /// <summary>
        /// Sets the ParentPresenter and RootPresenter properties.
        /// </summary>
        /// <param name="rootPresenter">The root presenter</param>
        /// <param name="presenter">The parent presenter.</param>
        internal void SetParentAndRoot(C1HierarchicalPresenter rootPresenter, C1HierarchicalPresenter presenter)
        {
            ParentPresenter = presenter;
            RootPresenter = rootPresenter;
        }
        /// <summary>
        /// Gets an IList&lt;T&gt; generic collection of the parent's containers.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>IList&lt;T&gt; generic collection of containers</returns>
        internal IList<T> GetParentContainers<T>()
        {
            if (ParentPresenter == null)
            {
                return new List<T>();
            }
            else
            {
                return ParentPresenter.GetContainers<T>();
            }
        }
        
        /// <summary>
        /// Iterates through the descendants of the specified presenter and initializes the RootPresenter (<see cref="C1HierarchicalPresenter.RootPresenter"/>) and ParentPresenter (<see cref="C1HierarchicalPresenter.ParentPresenter"/>) properties.
        /// </summary>
        /// <param name="rootPresenter">The root presenter</param>
        /// <param name="oldPresenter">The parent for previous</param>
        /// <param name="newPresenter">The parent for current</param>
        /// <param name="presenter">The parent presenter.</param>
        private bool InitializeItemProperties(C1HierarchicalPresenter rootPresenter, C1HierarchicalPresenter oldPresenter, C1HierarchicalPresenter newPresenter, C1HierarchicalPresenter presenter)
        {
            bool found = false;

            // The root keeps its own parent and root as they are; every other node on the walk
            // gets its parent set to the presenter it was reached through.
            if (rootPresenter != presenter)
            {
                presenter.SetParentAndRoot(rootPresenter, oldPresenter);
            }

            // Returning true stops every enclosing loop, so subtrees after the target are never
            // visited.
            if (presenter == newPresenter)
            {
                found = true;
            }
            else
            {
                foreach (var item in presenter.Items)
                {
                    var container = presenter.GetContainer(item);
                    found = InitializeItemProperties(rootPresenter, presenter, newPresenter, container);

                    if (found)
                    {
                        break;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Gets the containers of the items of this presenter that are of the specified type.
        /// </summary>
        /// <typeparam name="T">The type of the containers.</typeparam>
        /// <returns>The list of containers.</returns>
        private IList<T> GetContainers<T>()
        {
            // The same list instance is reused and cleared on each call, so a list returned
            // earlier is emptied and refilled by the next call; copy it if it must be kept.
            if (treeContainers != null)
            {
                treeContainers.Clear();
            }
            else
            {
                // The backing list is created with the T of the first call; a later call with a
                // different T fails at the final cast.
                treeContainers = new List<T>();
            }

            for (int i = 0; i < Items.Count; i++)
            {
                object container = GetContainer(Items[i]);
                if (container != null && container is T)
                {
                    treeContainers.Add((T)container);
                }
            }

            return (IList<T>)treeContainers;
        }

        /// <summary>
        /// Recursively adds the containers of the descendants of the specified presenter to the list.
        /// </summary>
        /// <param name="list">The resulting list.</param>
        /// <param name="presenter">The parent presenter.</param>
        /// <returns>The resulting list.</returns>
        private IList<T> CollectContainers<T>(IList<T> list, C1HierarchicalPresenter presenter) where T : C1HierarchicalPresenter
        {
            if (presenter != null)
            {
                for (int i = 0; i < presenter.Items.Count; i++)
                {
                    var container = presenter.GetContainer(presenter.Items[i]);
                    if (container != null)
                    {
                        // When the container is not a T, the cast gives null and a null entry is
                        // added, yet its children are still collected.
                        list.Add(container as T);
                        CollectContainers<T>(list, container);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Controls.ItemsControl.ClearContainerForItemOverride"/> event.
        /// </summary>
        /// <param name="element">The container element.</param>
        /// <param name="item">The corresponding item.</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            OnItemCleared(new ItemPreparedEventArgs { Element = element, Item = item});
        }

        /// <summary>
        /// Responsible for preparing container with model.
        /// </summary>
        /// <param name="element">The element which is used to display the given item. </param>
        /// <param name="item">Specified item.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The branches go from the most specific container type to the least, because
            // C1HeaderedContentControl is a ContentControl and C1HierarchicalPresenter is an
            // ItemsControl, so putting a broader type first would hide the more specific one.
            base.PrepareContainerForItemOverride(element, item);

            var container = element as C1HeaderedContentControl;
            if (container != null)
            {
                HeaderedContentControl_PrepareHeaderedContentControl(container, item);
            }
            else
            {
                var item_ = element as ContentControl;
                if (item_ != null)
                {
                    ContentControl_PrepareContentControl(item_, item);
                }
                else
                {
                    var elem = element as ContentPresenter;
                    if (elem != null)
                    {
                        PrepareContentPresenterForItem(elem, item);
                    }
                    else
                    {
                        var presenter = element as C1HierarchicalPresenter;
                        if (presenter != null)
                        {
                            presenter.ApplyItemContainerSettings(this, presenter, item, ItemTemplate, ItemTemplateSelector, ItemContainerStyle, ItemContainerStyleSelector);    
                        }
                        else
                        {
                            var itemspresenter = element as ItemsControl;
                            // An element that is none of the handled types reaches this with a
                            // null control, and only item equality is checked before
                            // control.ItemTemplate is used.
                            ItemsControl_PrepareItemsControl(itemspresenter, item);    
                        }
                    }
                }
            }

            // A style set in the container branches above, or set locally beforehand, wins;
            // ItemContainerStyle comes before the selector, and the selector runs only when no
            // style is set.
            if (element.GetValue(StyleProperty) == null)
            {
                Style itemStyle = this.ItemContainerStyle;
                if (itemStyle == null && this.ItemContainerStyleSelector != null)
                {
                    itemStyle = this.ItemContainerStyleSelector.SelectStyle(item, element);
                }

                if (itemStyle != null)
                {
                    element.SetValue(FrameworkElement.StyleProperty, itemStyle);
                }
            }

            // ItemPrepared is raised last, so handlers see the container with its template, header
            // and style already applied.
            OnItemPrepared(new ItemPreparedEventArgs { Element = element, Item = item });
        }
        /// <summary>
        /// The result depends on if the item is a ContainerType.
        /// </summary>
        /// <param name="item">The object that to return.</param>
        /// <returns>
        /// True if the item is a container; false otherwise.
        /// </returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are themselves presenters are shown directly, so mixing data items and
            // presenter instances in one Items collection is supported.
            return item is C1HierarchicalPresenter;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1HierarchicalPresenter();
        }
        /// <summary>
        /// Initializes the distination presenter.
        /// </summary>
        /// <param name="parent">The parent presenter.</param>
        /// <param name="destination">The presenter which will be initialized.</param>
        /// <param name="item">The ifrom which initialization will be performed.</param>
        /// <param name="itemtemplate">The data template.</param>
        /// <param name="selector">The template selector.</param>
        /// <param name="style">The container style.</param>
        /// <param name="styleSelector">The style selector.</param>
        internal void ApplyItemContainerSettings(C1HierarchicalPresenter parent, C1HierarchicalPresenter destination, object item, DataTemplate itemtemplate, DataTemplateSelector selector, Style style, StyleSelector styleSelector)
        {
            // The root is read from the parent before ParentPresenter is set, so this presenter's
            // cached root follows the parent's root even when parent is null.
            RootPresenter = parent != null ? parent.RootPresenter : null;
            ParentPresenter = parent;

            // Skipped when the item is its own container, so a presenter added directly keeps its
            // own header and template.
            if (destination != item && this != item)
            {
                bool useItemAsHeader = true;

                if (itemtemplate != null)
                {
                    // A hierarchical template also sets the child ItemsSource binding and child
                    // template, and the template becomes this presenter's HeaderTemplate, so each
                    // level can feed the next.
                    SetItemsSourceBinding(itemtemplate, this);

                    // A child template taken from a hierarchical template wins over the inherited
                    // item template, which is used only when nothing set ItemTemplate.
                    if (ItemTemplate == null)
                    {
                        ItemTemplate = itemtemplate;
                    }
                }
                else if (selector != null)
                {
                    DataTemplate template = selector.SelectTemplate(item, this);
                    SetItemsSourceBinding(template, this);

                    ItemTemplateSelector = selector;
                }
                else if (!string.IsNullOrEmpty(DisplayMemberPath))
                {
                    var b = new Binding(DisplayMemberPath);
                    this.SetBinding(C1HierarchicalPresenter.HeaderProperty, b);
                    // With DisplayMemberPath the header is bound to that member, relative to the
                    // DataContext, so assigning the raw item would overwrite the binding.
                    useItemAsHeader = false;
                }

                if (useItemAsHeader)
                {
                    Header = item;
                }
            }

            if (style != null)
            {
                ItemContainerStyle = style;
            }

            if (styleSelector != null)
            {
                ItemContainerStyleSelector = styleSelector;

            }
        }
        /// <summary>
        /// Initializes ContentPresenter part.
        /// </summary>
        /// <param name="contentPresenter">The content presenter.</param>
        /// <param name="item">The item to prepare.</param>
        private void PrepareContentPresenterForItem(ContentPresenter contentPresenter, object item)
        {
            // An item that is its own container must not be made its own content.
            if (contentPresenter != item) 
            {
                bool useItemAsContent = true;

                if (ItemTemplate != null)
                {
                    contentPresenter.ContentTemplate = ItemTemplate;
                }
                else if (ItemTemplateSelector != null)
                {
                    DataTemplate template = ItemTemplateSelector.SelectTemplate(item, contentPresenter);

                    if (template != null)
                    {
                        contentPresenter.ContentTemplate = template;
                    }
                }
                else if (!string.IsNullOrEmpty(DisplayMemberPath))
                {
                    var b = new Binding(DisplayMemberPath);
                    contentPresenter.SetBinding(ContentPresenter.ContentProperty, b);
                    // The content stays bound to DisplayMemberPath instead of being set to the
                    // item directly.
                    useItemAsContent = false;
                }

                if (useItemAsContent)
                {
                    contentPresenter.Content = item;
                }
            }
        }
        /// <summary>
        /// Initializes ContentControl part.
        /// </summary>
        /// <param name="contentControl">The content control.</param>
        /// <param name="item">The item to prepare.</param>
        private void ContentControl_PrepareContentControl(ContentControl contentControl, object item)
        {
            if (contentControl != item)
            {
                bool useItemAsContent = true;

                if (ItemTemplate != null)
                {
                    contentControl.ContentTemplate = ItemTemplate;
                }
                else if (ItemTemplateSelector != null)
                {
                    DataTemplate template = ItemTemplateSelector.SelectTemplate(item, contentControl);

                    if (template != null)
                    {
                        contentControl.ContentTemplate = template;
                    }
                }
                else if (!string.IsNullOrEmpty(DisplayMemberPath))
                {
                    var b = new Binding(DisplayMemberPath);
                    contentControl.SetBinding(ContentControl.ContentProperty, b);
                    useItemAsContent = false;
                }

                if (useItemAsContent)
                {
                    contentControl.Content = item;
                }
            }
        }
        /// <summary>
        /// Initializes HeaderedContentControl part.
        /// </summary>
        /// <param name="container">The content control.</param>
        /// <param name="item">The item to prepare.</param>
        private void HeaderedContentControl_PrepareHeaderedContentControl(C1HeaderedContentControl container, object item)
        {
            if (container != item)
            {
                if (ItemTemplate != null)
                {
                    container.HeaderTemplate = ItemTemplate;
                }
                else if (ItemTemplateSelector != null)
                {
                    DataTemplate template = ItemTemplateSelector.SelectTemplate(item, container);

                    if (template != null)
                    {
                        container.HeaderTemplate = template;
                    }
                }

                // Content and Header are set only while empty, so values set in the container
                // style or by the item itself are kept.
                if (container.Content == null)
                    container.Content = item;

                // A UIElement item is already used as Content, and an element can have only one
                // visual parent, so it is not also used as the header.
                if (!(item is UIElement) && container.Header == null)
					container.Header = item;
            }
        }
        /// <summary>
        /// Initializes ItemControl part.
        /// </summary>
        /// <param name="control">The items control.</param>
        /// <param name="item">The item to prepare.</param>
        private void ItemsControl_PrepareItemsControl(ItemsControl control, object item)
        {
            if (control != item && this != item)
            {
                if (ItemTemplate != null)
                {
                    control.ItemTemplate = ItemTemplate;
                }
            }
        }
        /// <summary>
        /// Initializes SetItemsSourceBinding part.
        /// </summary>
        /// <param name="template">The data template.</param>
        /// <param name="presenter">The hierarchical presenter.</param>
        private void SetItemsSourceBinding(DataTemplate template, C1HierarchicalPresenter presenter)
        {
            if (template != null)
            {
                DataTemplate t = template;

                // Both checks run: the C1 and WPF hierarchical template types are looked at
                // separately, and a template of either type supplies its child source and
                // template.
                var cdt = template as C1HierarchicalDataTemplate;
                if (cdt != null)
                {
                    if (cdt.ItemsSource != null)
                    {
                        presenter.SetBinding(ItemsSourceProperty, cdt.ItemsSource);
                    }
                    if (cdt.ItemTemplate != null)
                    {
                        presenter.ItemTemplate = cdt.ItemTemplate;
                    }
                }

                var hdt = template as HierarchicalDataTemplate;
                if (hdt != null)
                {
                    if (hdt.ItemsSource != null)
                    {
                        presenter.SetBinding(ItemsSourceProperty, hdt.ItemsSource);
                    }
                    if (hdt.ItemTemplate != null)
                    {
                        presenter.ItemTemplate = hdt.ItemTemplate;
                    }
                }

                presenter.HeaderTemplate = t;
            }
        }

        private void InitParts()
        {
        }
        /// <summary>
        /// Recursively collects the descendants that match the predicate.
        /// </summary>
        /// <param name="list">The resulting list.</param>
        /// <param name="predicate">The predicate</param>
        /// <param name="arg">Value to pass in predicate</param>
        /// <param name="presenter">The parent presenter.</param>
        private void TreeEnumeratorHelper(List<C1HierarchicalPresenter> list, Func<C1HierarchicalPresenter, object, bool> predicate, object arg, C1HierarchicalPresenter presenter)
        {
            foreach (var item in presenter.Items)
            {
                var container = presenter.GetContainer(item);

                // Unlike FindDescendant, this keeps walking into the children of a match, so
                // nested matches are all collected in pre-order.
                if (predicate(container, arg))
                {
                    list.Add(container);
                }
                
                TreeEnumeratorHelper(list, predicate, arg, container);
            }
        }
        /// <summary>
        /// Gets or sets the header.
        /// </summary>
		public object Header
		{
			get
			{
                return GetValue(C1HierarchicalPresenter.HeaderProperty);
			}
			set
			{
                SetValue(C1HierarchicalPresenter.HeaderProperty, value);
			}
		}
        /// <summary>
        /// Called when <see cref="C1HierarchicalPresenter.Header"/> is changed.
        /// </summary>
		/// <param name="oldValue">The old value.</param>
        protected virtual void OnHeaderChanged(object oldValue)
        {
			// Before the template is applied there is no header presenter, and OnApplyTemplate
			// copies the header into it later.
			if(_elementHeaderPresenter != null)
			{
                _elementHeaderPresenter.Content = Header;
			}
		}
		/// <summary>
        /// Initializes the <see cref="C1HierarchicalPresenter._elementHeaderPresenter"/> part.
        /// </summary>
        private void InitializeHeaderPresenterPart()
        {
            _elementHeaderPresenter.Content = Header;
        }
		/// <summary>
        /// Gets or sets the header template of <see cref="C1HierarchicalPresenter.Header"/>.
		/// </summary>
		public DataTemplate HeaderTemplate
		{
			get 
			{
				return (DataTemplate)GetValue(HeaderTemplateProperty);
			}
			set 
			{
				SetValue(HeaderTemplateProperty, value);
			}
		}
    }
}
