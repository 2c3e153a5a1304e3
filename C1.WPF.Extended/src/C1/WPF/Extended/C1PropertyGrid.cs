/*
 * Shows the public properties and methods of a selected object as rows of editors that the user
 * can change, in a WPF control. A selection comes in through SelectedObject or through the
 * SelectedObjects collection, and two flags keep the two in step without looping. Almost every
 * setting change ends in RefreshAll. A full refresh rebuilds the PropertyBox and MethodBox
 * children and the category expanders. A refresh for a new object of the same runtime type instead
 * rebinds the existing property boxes in place. Property lists come from reflection and from
 * attached dependency properties, are merged with user-supplied PropertyAttributes, then filtered,
 * sorted by PropertySort and grouped. Nothing is built until OnApplyTemplate finds the Properties
 * template part, and load counters then decide when the aggregate loaded events fire and when the
 * shared label width is published.
 */
using C1.Util.Licensing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace C1.WPF.Extended
{
    /// <summary>
    /// Represents a control similar to Microsoft's popular PropertyGrid.
    /// </summary>
    [LicenseProvider]
    [TemplatePart(Name = PropertiesElementName, Type = typeof(ItemsControl))]
    [TemplatePart(Name = MethodsElementName, Type = typeof(ItemsControl))]
    [TemplatePart(Name = DescriptionElementName, Type = typeof(TextBlock))]
    [TemplatePart(Name = DescriptionAreaElementName, Type = typeof(Border))]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [StyleTypedProperty(Property = "LabelStyle", StyleTargetType = typeof(TextBlock))]
    [StyleTypedProperty(Property = "CategoryContainerStyle", StyleTargetType = typeof(C1Expander))]
    [StyleTypedProperty(Property = "ScrollBarStyle", StyleTargetType = typeof(ScrollBar))]
    public class C1PropertyGrid : Control
    {
        #region Automation Peers

        /// <summary>
        /// Creates the peer through AutomationPeerFactory on the first call and caches it. If the
        /// factory returns null, the field stays null, so the base Control peer is returned and the
        /// factory is asked again on the next call.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (_automationPeer == null)
            {
                _automationPeer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1PropertyGrid));
            }

            if (_automationPeer == null)
            {
                return base.OnCreateAutomationPeer();
            }

            return _automationPeer;
        }


        #endregion Automation Peers

        #region Public/Protected Properties

        /// <summary>
        /// Holds the editor instances that SetPropertyBox assigns to every new PropertyBox, so all
        /// boxes share this same list object. Init fills it with ten built-in editors. An editor
        /// added here before a full refresh is therefore visible to the boxes that refresh creates.
        /// </summary>
        public List<ITypeEditorControl> AvailableEditors { get; internal set; }

        #endregion Public/Protected Properties

        #region Events

        /// <summary>
        /// Occurs the PropertyGrid value changed.
        /// </summary>
        public event PropertyChangedEventHandler ValueChanged;

        /// <summary>
        /// Occurs when category container added.
        /// </summary>
        public event CategoryContainerChangedEventHandler CategoryContainerAdded;

        /// <summary>
        /// Occurs when category container removed.
        /// </summary>
        public event CategoryContainerChangedEventHandler CategoryContainerRemoved;

        /// <summary>
        /// Occurs when adding property box just before the property is loaded.
        /// </summary>
        public event ChangingPropertyBoxEventHandler AddingPropertyBox;

        /// <summary>
        /// Raised from OnPropertyBoxLoaded when a box's Loaded event fires, not when the box is
        /// inserted into the items. It fires only while the pending load counter is above zero.
        /// </summary>
        public event PropertyBoxChangedEventHandler PropertyBoxAdded;

        /// <summary>
        /// Raised for each old box during a full rebuild in RefreshAll, after DetachUIHandlers has
        /// run on that box. Clearing the grid because SelectedObjects became empty does not raise
        /// it.
        /// </summary>
        public event PropertyBoxChangedEventHandler PropertyBoxRemoved;

        /// <summary>
        /// Raised once per rebuild, when the load counter set in RefreshProperties reaches zero. At
        /// that moment CurrentLabelWidth has just been set to the widest label seen.
        /// </summary>
        public event EventHandler PropertyBoxesLoaded;

        /// <summary>
        /// Raised when _methodBoxesLoadCount, which RefreshMethods sets to the number of method
        /// boxes created, is decremented to exactly zero.
        /// </summary>
        public event EventHandler MethodBoxesLoaded;

        /// <summary>
        /// Raised immediately after PropertyBoxesLoaded, from the same place in
        /// OnPropertyBoxLoaded.
        /// </summary>
        [Obsolete("Please use PropertyBoxAdded or PropertyBoxesLoaded events.")]
        public event EventHandler PropertyBoxChanged;

        /// <summary>
        /// Raised immediately after MethodBoxesLoaded, from the same place in OnMethodBoxLoaded.
        /// </summary>
        [Obsolete("Please use MethodBoxesLoaded events.")]
        public event EventHandler MethodBoxChanged;

        /// <summary>
        /// Occurs before property is being resetting.
        /// </summary>
        public event PropertyBoxChangedEventHandler PropertyResetting;

        /// <summary>
        /// Occurs when property is reset.
        /// </summary>
        public event PropertyBoxChangedEventHandler PropertyReset;



        #endregion Events

        #region Public/Protected Fields

        /// <summary>
        /// Returns the live dictionary of category expanders, keyed by category name. A full
        /// rebuild clears and refills it, so expanders obtained earlier are no longer the ones on
        /// screen after a refresh.
        /// </summary>
        public Dictionary<string, C1Expander> CategoryContainers => _categoryContainerList;

        #endregion Public/Protected Fields
        #region Public/Protected Methods

        /// <summary>
        /// Finds the box through the indexer and returns its current editor. Returns null when no
        /// box has that member name.
        /// </summary>
        public ITypeEditorControl GetEditorControl(string propertyName)
        {
            PropertyBox presenter = this[propertyName];
            if (presenter != null)
            {
                return presenter.CurrentEditor;
            }
            return null;
        }

        /// <summary>
        /// Finds the box through the indexer and returns its label TextBlock, or null when no box
        /// has that member name.
        /// </summary>
        public TextBlock GetLabel(string propertyName)
        {
            PropertyBox presenter = this[propertyName];

            if (presenter != null)
            {
                return presenter.Label;
            }
            return null;
        }

        /// <summary>
        /// Searches PropertyBoxes linearly and returns the first box whose member name equals
        /// propertyName, using an ordinal, case-sensitive comparison. The result is null for a null
        /// or empty list, or when nothing matches. A dotted name such as "Font.Size" must match the
        /// stored member name exactly.
        /// </summary>
        public PropertyBox this[string propertyName]
        {
            get
            {
                if (PropertyBoxes is not null && PropertyBoxes.Count > 0)
                {
                    foreach (var presenter in PropertyBoxes)
                    {
                        if (presenter.PropertyAttribute.MemberName.Equals(propertyName))
                        {
                            return presenter;
                        }
                    }
                }

                return null;
            }
        }

        #endregion Public/Protected Methods

        #region Private/Internal Fields

        /// <summary>
        /// Points the default style key at this type so the theme style defined for C1PropertyGrid
        /// is applied.
        /// </summary>
        static C1PropertyGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1PropertyGrid), new FrameworkPropertyMetadata(typeof(C1PropertyGrid)));
        }

        /// <summary>
        /// Order matters here. Assigning SelectedObjects, PropertyAttributes and MethodAttributes
        /// fires their property-changed callbacks, and those call RefreshAll. RefreshAll only
        /// resets CurrentLabelWidth and then returns, because no template part has been found yet.
        /// That early return is why the box lists and the category dictionary can be created after
        /// these assignments.
        /// </summary>
        private void Init()
        {
            LicenseHelper.License(typeof(C1PropertyGrid), this);
            this.AvailableEditors = new List<ITypeEditorControl>();
            this.SelectedObjects = new ObservableCollection<object>();
            // The changed callback for SelectedObjects has already subscribed this handler.
            // Removing it before adding it leaves exactly one subscription, so each collection
            // change refreshes once through this path.
            SelectedObjects.CollectionChanged -= new NotifyCollectionChangedEventHandler(SelectedObjectsChanged);
            SelectedObjects.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectedObjectsChanged);

            this.AvailableEditors.Add(new PropertyGrid.BoolEditor());
            this.AvailableEditors.Add(new PropertyGrid.ColorEditor());
            this.AvailableEditors.Add(new PropertyGrid.BrushEditor());
            this.AvailableEditors.Add(new PropertyGrid.ColorPaletteEditor());
            this.AvailableEditors.Add(new PropertyGrid.EnumEditor());
            this.AvailableEditors.Add(new PropertyGrid.NumericEditor());
            this.AvailableEditors.Add(new PropertyGrid.StringEditor());
            this.AvailableEditors.Add(new PropertyGrid.ImageSourceEditor());
            this.AvailableEditors.Add(new PropertyGrid.UriEditor());
            // The collection editor is the only built-in editor given a reference to this grid.
            this.AvailableEditors.Add(new PropertyGrid.CollectionEditor(this));

            // PropertyAttributes and MethodAttributes have getters only, so these two SetValue
            // calls are where their collections are created.
            SetValue(PropertyAttributesProperty, new ObservableCollection<PropertyAttribute>());
            SetValue(MethodAttributesProperty, new ObservableCollection<MethodAttribute>());

            MethodBoxes = new List<MethodBox>();
            PropertyBoxes = new List<PropertyBox>();

            // register collection changed event
            PropertyAttributes.CollectionChanged += new NotifyCollectionChangedEventHandler(PropertyAttributes_CollectionChanged);
            MethodAttributes.CollectionChanged += new NotifyCollectionChangedEventHandler(MethodAttributes_CollectionChanged);

            // Routes every LabelWidth change to the instance handler OnLabelWidthChanged, which
            // writes 0 to the grid's PropertyBox.DesiredLabelWidth value. The chain is: the
            // LabelWidth setter, then the static callback raises LabelWidthChanged, then this
            // handler runs.
            LabelWidthChanged += new EventHandler<PropertyChangedEventArgs<double>>(OnLabelWidthChanged);

            _categoryContainerList = new Dictionary<string, C1Expander>();
        }

        /// <summary>
        /// Change to the correct visual state for the control.
        /// </summary>
        /// <param name="useTransitions">True to use transitions when updating the visual state, false to snap directly to the new visual state.</param>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            // Disabled takes priority over every other common state. ForceMouseOver lets internal
            // code show the MouseOver state even when the pointer is not over the control.
            if (IsEnabled)
            {
                if (IsMouseOver || ForceMouseOver)
                {
                    VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
                }
                else
                {
                    VisualStateHelper.GoToState(this, "Normal", useTransitions);
                }
            }
            else
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }
        }

        /// <summary>
        /// Change to the correct visual state for the control.
        /// </summary>
        /// <param name="useTransitions">True to use transitions when updating the visual state, false to snap directly to the new visual state.</param>
        protected void ChangeVisualStateFocus(bool useTransitions)
        {
            // The focus group is independent of the common group. Both methods are called together
            // on load and when the template is applied.
            if (IsFocused)
            {
                VisualStateHelper.GoToState(this, "Focused", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
            }
        }

        /// <summary>
        /// Property changed event hanlder for SelectedObjects
        /// </summary>
        /// <param name="sender">property grid</param>
        /// <param name="e">new value</param>
        private void SelectedObjectsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset action, such as Clear, empties the selection. SelectedObject is nulled only
            // when the clear did not come from SelectedObjectChanging; that case is marked by
            // selectedObjectsChanging. Otherwise clearing the collection while a new
            // SelectedObject is being set would wipe that new object.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                if (SelectedObject is not null && !selectedObjectsChanging)
                {
                    selectedObjectChanging = true;
                    SelectedObject = null;
                    selectedObjectChanging = false;
                }
            }
            else
            {
                // We only support one item selection
                if (SelectedObjects.Count > 0 && (SelectedObject is null || SelectedObjects[0] != SelectedObject))
                {
                    // The flag tells SelectedObjectChanging that this assignment came from the
                    // collection, so it must not clear SelectedObjects in response. For example,
                    // adding X to an empty collection sets SelectedObject to X and keeps X in the
                    // list.
                    selectedObjectChanging = true;
                    SelectedObject = SelectedObjects[0];
                    selectedObjectChanging = false;
                }
            }


            // Runs after every collection change, in addition to any refresh that the
            // SelectedObject assignment above already triggered. Adding a second object therefore
            // only refreshes here, and the properties of both objects are then grouped together.
            RefreshAll();
        }

        /// <summary>
        /// Find the property display for the specified property
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public PropertyBox GetPropertyPresenter(string propertyName)
        {
            // Returns the first box whose member name matches exactly (ordinal), or null.
            return PropertyBoxes.FirstOrDefault(p => p.PropertyAttribute.MemberName.Equals(propertyName));
        }

        /// <summary>
        /// Find the method display for the specified method
        /// </summary>
        /// <param name="methodName"></param>
        /// <returns></returns>
        public MethodBox GetMethodPresenter(string methodName)
        {
            // Returns the first method box whose member name matches exactly (ordinal), or null.
            // Overloads share a name, so only the first box in the alphabetical order is found.
            return MethodBoxes.FirstOrDefault(p => p.MethodAttribute.MemberName.Equals(methodName));
        }

        /// <summary>
        /// Event to handle SelectedObject change
        /// </summary>
        /// <param name="oldObject">the old objct</param>
        private void SelectedObjectChanged(object oldObject)
        {
            // Called when the whole SelectedObjects collection is replaced. It always performs a
            // full rebuild.
            RefreshAll(true);
        }

        /// <summary>
        /// Handle property grid refresh
        /// </summary>
        /// <param name="oldObject">old object for refresh</param>
        private void SelectedObjectChanging(object oldObject)
        {
            // Trace for setting SelectedObject to B while SelectedObjects is [A]. The collection
            // is cleared, and the Reset handler leaves B alone because selectedObjectsChanging is
            // set. B is then added below, and the Add handler sees that the first item already
            // equals SelectedObject. Last comes the type-based refresh further down.
            if (SelectedObjects.Count > 0)
            {
                selectedObjectsChanging = true;
                if (!selectedObjectChanging) // only clear when canged by property, not by seltected objects changed
                {
                    SelectedObjects.Clear(); // only support single selection
                }
                selectedObjectsChanging = false;
            }

            // Keeps the collection holding the newly selected object. A null SelectedObject leaves
            // the collection empty, which makes RefreshAll clear the grid.
            if (SelectedObject is not null && !SelectedObjects.Contains(SelectedObject))
            {
                SelectedObjects.Add(SelectedObject);
            }

            // The exact runtime types must match, so a subclass counts as a different type.
            // Switching between two Button instances keeps the boxes and rebinds them in place.
            // Switching from a Button to a TextBox rebuilds everything. The first selection, where
            // oldObject is null, always rebuilds.
            if (oldObject is not null && SelectedObject is not null &&
                GetObjectType(oldObject).Equals(GetObjectType(SelectedObject)))
            {
                RefreshAll(false);
            }
            else
            {
                RefreshAll(true);
            }
        }

        /// <summary>
        /// Handle AttributedPropertyes collection change
        /// </summary>
        /// <param name="oldPropertyAttribute">old attributes</param>
        private void PropertyAttributesChanging(ObservableCollection<PropertyAttribute> oldPropertyAttribute)
        {
            // Runs only when the PropertyAttributes dependency property receives a different
            // collection. Edits inside the collection reach RefreshAll through
            // PropertyAttributes_CollectionChanged instead.
            RefreshAll();
        }

        /// <summary>
        /// Handle AttributedMethode collection change
        /// </summary>
        /// <param name="oldMethodAttribute">old attributes</param>
        private void MethodAttributesChanging(ObservableCollection<MethodAttribute> oldMethodAttribute)
        {
            // Runs only when MethodAttributes receives a different collection. Edits inside it go
            // through MethodAttributes_CollectionChanged.
            RefreshAll();
        }

        /// <summary>
        /// Handle property grid refresh
        /// </summary>
        /// <param name="oldValue">old value</param>
        private void AutoGeneratePropertiesChanging(bool oldValue)
        {
            // Switching auto-generation changes which members are listed at all, so a full rebuild
            // is needed.
            RefreshAll();
        }

        /// <summary>
        /// Handle property grid refresh
        /// </summary>
        /// <param name="oldValue">old value</param>
        private void AutoGenerateMethodsChanging(bool oldValue)
        {
            // A full rebuild, so that method boxes are regenerated or reduced to the user-supplied
            // list.
            RefreshAll();
        }

        /// <summary>
        /// Refreshes the methods panel.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        private void MethodsPanelChanging(ItemsPanelTemplate oldValue)
        {
            // Applied only after the template parts were found. ApplyTemplateSettings calls this
            // again once they exist, so a value set earlier still takes effect. A null value
            // leaves the current panel in place.
            if (_isLoaded && MethodsPanel is not null)
            {
                _elementMethods.ItemsPanel = MethodsPanel;
            }
        }

        /// <summary>
        /// Refreshes the properties panel.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        private void PropertiesPanelChanging(ItemsPanelTemplate oldValue)
        {
            // Updates only the top-level list. Category expanders take PropertiesPanel when
            // AddProperyCategoryContainer creates them, so existing expanders keep their old panel
            // until the next full rebuild.
            if (_isLoaded && PropertiesPanel is not null)
            {
                _elementProperties.ItemsPanel = PropertiesPanel;
            }
        }

        /// <summary>
        /// Sorting decides whether category expanders are created and in what order boxes are
        /// placed, so a full rebuild is needed.
        /// </summary>
        private void PropertySortChanging(PropertySort oldValue)
        {
            RefreshAll();
        }

        /// <summary>
        /// Handle property grid refresh
        /// </summary>
        /// <param name="oldValue">old value</param>
        private void DefaultCategoryNameChanging(string oldValue)
        {
            // The default category name decides where uncategorized properties are placed and
            // which expander always exists, so a full rebuild is needed.
            RefreshAll();
        }

        /// <summary>
        /// Refresh the whole property grid
        /// </summary>
        private void RefreshAll()
        {
            // Shorthand for a full rebuild, used by every setting change except a switch to a new
            // object of the same type.
            RefreshAll(true);
        }

        /// <summary>
        /// Refresh the whole property grid
        /// </summary>
        /// <param name="containerNeedRefresh">recreate the containers</param>
        private void RefreshAll(bool containerNeedRefresh)
        {
            // Reset before any early return, so every bound box sees 0 until OnPropertyBoxLoaded
            // publishes the widest measured label.
            CurrentLabelWidth = 0;

            // Without the Properties template part nothing can be shown. This covers every call
            // made during Init and before OnApplyTemplate.
            if (_elementProperties is null)
                return;

            // With nothing selected, the visible items and both box lists are cleared. No removal
            // events are raised on this path, and the category dictionary is left as it is.
            if (SelectedObjects.Count < 1)
            {
                _elementProperties.Items.Clear();
                _elementMethods?.Items.Clear();
                MethodBoxes.Clear();
                PropertyBoxes.Clear();
                return;
            }

            // For a full rebuild, Loaded is unhooked from the old method boxes. Otherwise a late
            // Loaded event from a discarded box could decrement the counter for the new boxes.
            if (containerNeedRefresh)
            {
                _elementMethods?.Items.Clear();
                foreach (var method in MethodBoxes)
                {
                    method.Loaded -= OnMethodBoxLoaded;
                }
                MethodBoxes.Clear();

                _elementProperties.Items.Clear();
                foreach (var p in PropertyBoxes)
                {
                    // Unhooks the old box before announcing its removal, so a box that loads late
                    // cannot raise PropertyBoxAdded or change the label-width tally.
                    DetachUIHandlers(p);
                    OnPropertyBoxRemoved(p);
                }

                PropertyBoxes.Clear();

                // Each expander is announced as removed before the dictionary is cleared, so
                // handlers can still reach its content.
                foreach (var c in _categoryContainerList.Values)
                {
                    OnCategoryContainerRemoved(c);
                }
                _categoryContainerList.Clear();

                // Both counters start from zero. RefreshProperties and RefreshMethods then set
                // them to the number of boxes each one creates.
                _propertyBoxesLoadCount = _methodBoxesLoadCount = 0;
            }

            // Properties are refreshed before methods. Methods are handled only when the optional
            // Methods part exists.
            RefreshProperties(containerNeedRefresh);

            if (_elementMethods is not null)
            {
                RefreshMethods(containerNeedRefresh);
            }

            // Each list collapses when it ends up empty, for example when every property was
            // filtered out.
            _elementProperties.Visibility = _elementProperties.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            if (_elementMethods is not null)
            {
                _elementMethods.Visibility = _elementMethods.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }

            if (_elementDescription is not null)
            {
                // Cleared because the box whose description was shown may no longer exist.
                _elementDescription.Text = null;
            }
        }

        /// <summary>
        /// Returns the runtime type, not the declared type. Callers check for null first, because
        /// calling GetType on null throws.
        /// </summary>
        internal static Type GetObjectType(object obj)
        {
            return obj.GetType();
        }

        /// <summary>
        /// Get all properties, including CLR properties and dependency properties
        /// </summary>
        /// <param name="obj">the object</param>
        /// <param name="attachedOnly">include every attached property, not only those owned by the parent type</param>
        /// <returns>collection of all properties</returns>
        private PropertyInfo[] GetAllProperties(object obj, bool attachedOnly)
        {
            // Get CLR properties
            PropertyInfo[] properties = GetObjectType(obj).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            // Get dependency properties
            {
                // In auto mode, a CLR property is dropped only when it carries a DisplayAttribute
                // whose AutoGenerateField is false. For example, Secret marked with
                // AutoGenerateField false is removed, while Name with no such attribute stays.
                if (AutoGenerateProperties)
                {
                    List<PropertyInfo> propertyList = new List<PropertyInfo>();

                    for (int i = 0; i < properties.Length; i++) // only CLR properties can be did filtering by Attributes
                    {
                        var property = properties[i];

                        var attrs = property.GetCustomAttributes(true);

                        bool founded = false;
                        bool autogenerateField = false;

                        // Get all the attributes available on this property and iterate through them
                        for (int j = 0; j < attrs.Length; j++)
                        {
                            var a = attrs[j];

                            // See if the attribute is the DisplayAttribute
                            if (a is DisplayAttribute)
                            {
                                founded = true;
                                // The flag is read by name through GetPropertyValue and cast to
                                // bool. If a property carries several DisplayAttributes, the last
                                // one read wins.
                                autogenerateField = (bool)a.GetPropertyValue("AutoGenerateField");
                            }
                        }

                        // Reduces to: no DisplayAttribute was found, or the last one found allows
                        // auto-generation.
                        if (!founded || (founded && autogenerateField))
                        {
                            propertyList.Add(property);
                        }
                    }

                    if (propertyList is not null && propertyList.Count > 0) // when properties is empty, don't override
                    {
                        properties = propertyList.ToArray();
                    }
                }

                // Attached properties are collected only for a FrameworkElement that has a logical
                // parent. Any other object returns just its CLR properties.
                List<PropertyInfo> dependencyPropertyList = new List<PropertyInfo>();

                if (obj is FrameworkElement framework && framework.Parent is not null)
                {
                    var depParent = framework.Parent;
                    // Uses the All filter so that TypeDescriptor also returns descriptors for
                    // attached dependency properties. DependencyPropertyDescriptor then tells
                    // which of them are attached.
                    var dependencyProperties = TypeDescriptor.GetProperties(obj, new Attribute[] { new PropertyFilterAttribute(PropertyFilterOptions.All) });

                    foreach (PropertyDescriptor property in dependencyProperties)
                    {
                        var dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(property);
                        if (dependencyPropertyDescriptor is not null && dependencyPropertyDescriptor.IsAttached && !dependencyPropertyDescriptor.Name.StartsWith("C1")) // it's attached, and not C1 framework Attached property
                        {
                            // When attachedOnly is false, which is the auto-generate path, an
                            // attached property is kept only if its owner type is the parent's
                            // type or one of its base types. A child of a Grid keeps Grid.Row but
                            // drops Canvas.Left. When it is true, which is the explicit-list path,
                            // all are kept and later matched by name.
                            if (attachedOnly || IsTypeOf(dependencyPropertyDescriptor.DependencyProperty.OwnerType, depParent.GetType()))
                            {
                                // The descriptor is wrapped as a PropertyInfo so attached
                                // properties travel in the same array as CLR properties.
                                dependencyPropertyList.Add(new AttachedPropertyInfo(property));
                            }
                        }
                    }
                    // The attached case returns the plain concatenation, without the Distinct pass
                    // that the other branch applies.
                    return properties.Concat(dependencyPropertyList).ToArray();
                }
                else
                {
                    // Removes the entries that PropertyInfoEqualityComparer treats as equal before
                    // returning.
                    return properties.ToList().Distinct(new PropertyInfoEqualityComparer()).ToArray();
                }
            }
        }

        /// <summary>
        /// Check whether the a belongs to the type of b
        /// </summary>
        /// <param name="a">child</param>
        /// <param name="b">possible parent</param>
        /// <returns>whether the a belongs to the type of b</returns>
        private bool IsTypeOf(Type a, Type b)
        {
            // Walks up b's base-type chain. With a = Panel and b = Grid it checks Grid, then
            // Panel, and returns true. With a = Grid and b = Panel it never finds Grid and returns
            // false. Interfaces are not considered.
            while (b != null)
            {
                if (a == b)
                    return true;

                b = b.BaseType;
            }

            return false;
        }

        /// <summary>
        /// Refresh the property grid
        /// </summary>
        /// <param name="containerNeedRefresh">need refresh container or only refresh the child elements</param>
        private void RefreshProperties(bool containerNeedRefresh)
        {
            // Starts from the user-supplied list. Both branches below replace it with attributes
            // generated for the selected objects.
            IEnumerable<PropertyAttribute> newPropertyAttribtues = PropertyAttributes;

            // Get property attributes
            if (AutoGenerateProperties)
            {
                // Creates one PropertyAttribute per selected object and per property without index
                // parameters, so indexers never appear. Two selected objects of the same type
                // yield two attributes for each property, which PropertyGrouping later combines.
                if (SelectedObjects.Count > 0)
                {
                    newPropertyAttribtues = (from x in SelectedObjects.SelectMany(o => GetAllProperties(o, false), (s, i) => new { y = s, z = i })
                                             where x.z.GetIndexParameters().Length == 0
                                             select new PropertyAttribute(x.y, x.z)).ToList();
                }

                // Merge automatically generated property attributes and customer setting property attributes
                MergeMemberAttribute<PropertyAttribute>(newPropertyAttribtues, PropertyAttributes);
            }
            else
            {
                // The explicit path creates a generated attribute for each pairing of a discovered
                // property with a user attribute of the same name. If the user lists "Width" and
                // "Height" for one object, two attributes result. Listing "Width" twice yields two
                // Width attributes, which the merge pairs one-to-one with the two entries.
                var generatedpropertyAttributes = (from x in SelectedObjects.SelectMany(o => GetAllProperties(o, true), (s, i) => new { y = s, z = i })
                                                   select new { x.y, x.z, attr = PropertyAttributes }).SelectMany(
                                       a => from attr in PropertyAttributes
                                            where a.z.GetIndexParameters().Length == 0 && a.z.Name == attr.MemberName
                                            select new PropertyAttribute(a.y, a.z)).ToList();


                MergeMemberAttribute<PropertyAttribute>(generatedpropertyAttributes, PropertyAttributes);
                // The generated list replaces the user list. A user entry naming a member that the
                // object lacks therefore produces no row.
                newPropertyAttribtues = generatedpropertyAttributes;
            }

            if (newPropertyAttribtues is not null)
            {
                // Lazily drops null entries, non-browsable entries, and CLR names that
                // IsPropertyExist cannot resolve on the selection. Attached properties skip the
                // name check.
                newPropertyAttribtues = newPropertyAttribtues.Where(attribute => this.IsPropertyAttributeValid(attribute));
                PropertyGroup[] filteredPropertyAttributes = null;
                // The categorized modes sort only when AddCategoryIfPropertiesContainIt returns
                // true. That happens when some property has a category or DefaultCategoryName is
                // non-empty; otherwise the order is left as generated. The call also creates the
                // expanders as a side effect.
                switch (this.PropertySort)
                {
                    case PropertySort.Alphabetical:
                        // No expanders are created in this mode, so every box is later added
                        // directly to the top-level list in DisplayName order.
                        newPropertyAttribtues = newPropertyAttribtues.OrderBy(attribute => attribute.DisplayName);
                        break;
                    case PropertySort.Categorized:
                        if (this.AddCategoryIfPropertiesContainIt(newPropertyAttribtues))
                        {
                            // Sorts by category, using DefaultCategoryName when a category is
                            // empty, and keeps the incoming order inside each category because
                            // OrderBy is stable. For example, categories Layout, Brush and none,
                            // with default Misc, give Brush, Layout, Misc.
                            newPropertyAttribtues = newPropertyAttribtues.OrderBy(p =>
                             {
                                 if (!string.IsNullOrEmpty(p.Category))
                                 {
                                     return p.Category;
                                 }
                                 else
                                 {
                                     return this.DefaultCategoryName;
                                 }
                             });
                        }
                        break;
                    case PropertySort.CategorizedAlphabetical:

                        if (this.AddCategoryIfPropertiesContainIt(newPropertyAttribtues))
                        {
                            // The default sort mode: by category as above, then by DisplayName
                            // within each category.
                            newPropertyAttribtues = newPropertyAttribtues.OrderBy(p =>
                             {
                                 if (!string.IsNullOrEmpty(p.Category))
                                 {
                                     return p.Category;
                                 }
                                 else
                                 {
                                     return this.DefaultCategoryName;
                                 }
                             }).ThenBy(attribute => attribute.DisplayName);
                        }
                        break;
                    case PropertySort.CategorizedCustom:

                        if (this.AddCategoryIfPropertiesContainIt(newPropertyAttribtues))
                        {
                            // By category, then by each attribute's DisplayIndex within the
                            // category.
                            newPropertyAttribtues = newPropertyAttribtues.OrderBy(p =>
                             {
                                 if (!string.IsNullOrEmpty(p.Category))
                                 {
                                     return p.Category;
                                 }
                                 else
                                 {
                                     return this.DefaultCategoryName;
                                 }
                             }).ThenBy(p => p.DisplayIndex);
                        }
                        break;
                    case PropertySort.Custom:

                        // Expanders are still created, but the order comes from DisplayIndex
                        // alone. An expander appears where its first property falls. For example,
                        // Layout at 1, Brush at 2 and Layout at 3 show the Layout expander holding
                        // both Layout properties, then Brush.
                        this.AddCategoryIfPropertiesContainIt(newPropertyAttribtues);

                        newPropertyAttribtues = newPropertyAttribtues.OrderBy(p => p.DisplayIndex);
                        break;
                }
                // Each resulting group produces one box. Its first entry supplies the box's
                // PropertyAttribute and, when boxes are rebuilt, the PropertyInfo sent with the
                // AddingPropertyBox event.
                filteredPropertyAttributes = PropertyGrouping.GroupProperties(newPropertyAttribtues, this.SelectedObjects.Count);

                // The pending load counter equals the number of groups, and OnPropertyBoxLoaded
                // decrements it once for each box that loads.
                _propertyBoxesLoadCount = filteredPropertyAttributes.Length;
                foreach (var group in filteredPropertyAttributes)
                {
                    PropertyBox box = null;
                    if (containerNeedRefresh)
                    {
                        box = new PropertyBox();
                        // add property box tiggers adding property box event first so that the event subscriber can change the box type if possible
                        ChangingPropertyBoxEventArgs changingPropertyBoxEventArgs = new ChangingPropertyBoxEventArgs(group.Properties[0].PropertyInfo, box);
                        OnAddingPropertyBox(changingPropertyBoxEventArgs);
                        // A handler that sets Cancel skips the group: no box is configured, placed
                        // or added to PropertyBoxes.
                        if (!changingPropertyBoxEventArgs.Cancel)
                        {
                            SetPropertyBox(box, group);
                            C1Expander c;
                            // An empty category falls back to DefaultCategoryName, whose default
                            // is the empty string, so uncategorized properties go straight into
                            // the top-level list.
                            string categroy = string.IsNullOrEmpty(group.category) ? this.DefaultCategoryName : group.category;

                            if (!string.IsNullOrEmpty(categroy))
                            {
                                // An expander exists only if AddCategoryIfPropertiesContainIt
                                // created it during this pass. The expander itself is added to the
                                // top-level list when its first box arrives, so expanders follow
                                // box order and empty ones never appear.
                                if (_categoryContainerList.TryGetValue(categroy, out c))
                                {
                                    ((ItemsControl)c.Content).Items.Add(box);
                                    if (!_elementProperties.Items.Contains(c))
                                    {
                                        _elementProperties.Items.Add(c);
                                    }
                                }
                                else
                                {
                                    _elementProperties.Items.Add(box);
                                }
                            }
                            else
                            {
                                _elementProperties.Items.Add(box);
                            }

                            PropertyBoxes.Add(box);
                        }
                    }
                    else
                    {
                        // The same-type path matches existing boxes by member name and swaps in
                        // the new group while the editor is suspended. A group without a matching
                        // box gets no new box, and boxes without a matching group stay as they
                        // are.
                        box = PropertyBoxes.FirstOrDefault(f => f.Group.memberName.Equals(group.memberName));
                        if (box is not null)
                        {
                            box.SuspendEditor();
                            box.Group = group;
                            box.PropertyAttribute = group.Properties[0];
                            box.ResumeEditor();
                        }
                    }

                    if (box is not null)
                    {
                        // Padding and border are copied on both paths rather than bound, so later
                        // changes to EditorPadding, PropertyBorderBrush or PropertyBorderThickness
                        // show only after the next refresh.
                        box.Padding = EditorPadding;
                        box.BorderBrush = PropertyBorderBrush;
                        box.BorderThickness = PropertyBorderThickness;

                        // Stores the box on the group. Cancelled groups still get the new,
                        // unplaced box here.
                        group.EditorBox = box; // remember it
                    }
                }
            }
        }

        /// <summary>
        /// Wires a new box to the grid. The width settings are bound, so changing LabelWidth or the
        /// limits reaches existing boxes without a refresh. CurrentLabelWidth is shared the same
        /// way, which gives all labels one common width.
        /// </summary>
        private void SetPropertyBox(PropertyBox box, PropertyGroup propertyAttributes)
        {
            box.Group = propertyAttributes;
            box.PropertyAttribute = propertyAttributes.Properties[0];
            box.AvailableEditors = this.AvailableEditors;
            box.LabelStyle = LabelStyle;
            box.SetBinding(PropertyBox.LabelWidthProperty, this, pg => pg.LabelWidth);
            box.SetBinding(PropertyBox.EditorWidthProperty, this, pg => pg.EditorWidth);
            box.SetBinding(PropertyBox.MinLabelWidthProperty, this, pg => pg.MinLabelWidth);
            box.SetBinding(PropertyBox.MinEditorWidthProperty, this, pg => pg.MinEditorWidth);
            box.SetBinding(PropertyBox.MaxLabelWidthProperty, this, pg => pg.MaxLabelWidth);
            box.SetBinding(PropertyBox.MaxEditorWidthProperty, this, pg => pg.MaxEditorWidth);
            box.SetBinding(PropertyBox.CurrentLabelWidthProperty, this, pg => pg.CurrentLabelWidth);


            // The reset button appears only when the grid allows it and the group has a default
            // value. An empty group never shows it.
            if (propertyAttributes.Properties.Count > 0)
            {
                box.ShowResetButton = this.ShowResetButton && propertyAttributes.defaultValue is not null;
            }
            else
            {
                box.ShowResetButton = false;
            }
            // DetachUIHandlers removes the ValueChanged, Loaded and GotFocus subscriptions during
            // a rebuild.
            box.ValueChanged += new PropertyChangedEventHandler(OnPropertyBoxValueChanged);
            box.Loaded += new RoutedEventHandler(OnPropertyBoxLoaded);
            box.GotFocus += new RoutedEventHandler(OnPropertyBoxGotFocus);
            box.PropertyResetting += OnPropertyBoxPropertyReseting;
            box.PropertyReset += OnPropertyBoxReset;
        }

        /// <summary>
        /// A new delegate with the same target and method equals the one subscribed earlier, so
        /// these -= calls remove the original handlers.
        /// </summary>
        private void DetachUIHandlers(PropertyBox box)
        {
            box.ValueChanged -= new PropertyChangedEventHandler(OnPropertyBoxValueChanged);
            box.Loaded -= new RoutedEventHandler(OnPropertyBoxLoaded);
            box.GotFocus -= new RoutedEventHandler(OnPropertyBoxGotFocus);
        }

        /// <summary>
        /// Check whether we should add category according to the customized properties
        /// </summary>
        /// <param name="newPropertyAttribtues">customized properties</param>
        /// <returns>true if any category added</returns>
        private bool AddCategoryIfPropertiesContainIt(IEnumerable<PropertyAttribute> newPropertyAttribtues)
        {
            // Creates one expander per distinct category. AddProperyCategoryContainer ignores
            // repeated names. Enumerating the lazy sequence here runs its filter, and the later
            // sort enumerates it again. Example: categories Brush, Brush and Layout, with an empty
            // default, create two expanders and return true.
            bool anyCategory = false;
            // Get all the category in the property attribute list
            foreach (var attribute in newPropertyAttribtues.Where(p => !string.IsNullOrEmpty(p.Category)))
            {
                AddProperyCategoryContainer(attribute.Category);
                anyCategory = true;
            }

            // Always have the default cateogry, so that any other categroy can be after it.
            if (!string.IsNullOrEmpty(this.DefaultCategoryName))
            {
                // Ensures the default category's expander exists even when no property names it.
                AddProperyCategoryContainer(this.DefaultCategoryName);
                anyCategory = true;
            }

            return anyCategory;
        }

        /// <summary>
        /// Add a new category
        /// </summary>
        /// <param name="category">new category to add</param>
        private void AddProperyCategoryContainer(string category)
        {
            // Keys are compared ordinally and case-sensitively, so "Layout" and "layout" get two
            // separate expanders.
            if (!_categoryContainerList.ContainsKey(category))
            {
                var categoryContainer = new C1Expander();
                // The style is set only at creation, so a later CategoryContainerStyle change
                // reaches only expanders created by the next full rebuild.
                categoryContainer.Style = CategoryContainerStyle;
                var categoryPanel = new ItemsControl();
                // Keeps keyboard focus from stopping on the inner list that holds the boxes.
                categoryPanel.IsTabStop = false;
                if (PropertiesPanel is not null)
                {
                    categoryPanel.ItemsPanel = PropertiesPanel;
                }

                categoryContainer.Content = categoryPanel;
                categoryContainer.Header = category;
                categoryContainer.IsExpanded = true;
                // Body, header, border, hover and expanded colours are bound to the grid's
                // brushes, so changing those brushes restyles existing expanders without a
                // refresh.
                categoryContainer.SetBinding(Control.BackgroundProperty, this, pg => pg.Background);
                categoryContainer.SetBinding(Control.ForegroundProperty, this, pg => pg.Foreground);
                categoryContainer.SetBinding(C1HeaderedContentControl.HeaderBackgroundProperty, this, pg => pg.CategoryBackground);
                categoryContainer.SetBinding(C1HeaderedContentControl.HeaderForegroundProperty, this, pg => pg.CategoryForeground);
                categoryContainer.SetBinding(Control.BorderBrushProperty, this, pg => pg.BorderBrush);
                categoryContainer.SetBinding(C1Expander.MouseOverBrushProperty, this, pg => pg.MouseOverBrush);
                categoryContainer.SetBinding(C1Expander.ExpandedBackgroundProperty, this, pg => pg.PressedBrush);

                // The expander is stored before the event is raised, so a handler already finds it
                // in CategoryContainers.
                _categoryContainerList.Add(category, categoryContainer);

                OnCategoryContainerAdded(categoryContainer);
            }
        }

        /// <summary>
        /// Requires a non-null, browsable attribute. Attached properties skip the name check
        /// because they are not members of the object's type. A dotted name such as "Font.Size" is
        /// resolved one segment at a time.
        /// </summary>
        private bool IsPropertyAttributeValid(PropertyAttribute attribute)
        {
            return attribute is not null && attribute.Browsable && (attribute.IsAttached || this.IsPropertyExist(false, attribute.MemberName));
        }

        /// <summary>
        /// Refresh the methods
        /// </summary>
        /// <param name="containerNeedRefresh">call OnMethodBoxAdded event if they are new container</param>
        private void RefreshMethods(bool containerNeedRefresh)
        {
            // On a full refresh RefreshAll has already emptied the method list. This clears it on
            // a partial refresh, so both paths start with no method boxes.
            if (!containerNeedRefresh)
            {
                _elementMethods.Items.Clear();
                foreach (var method in MethodBoxes)
                {
                    method.Loaded -= OnMethodBoxLoaded;
                }
                MethodBoxes.Clear();
            }

            IEnumerable<MethodAttribute> newMethodAttribtues = MethodAttributes;
            // Get method attributes
            if (AutoGenerateMethods)
            {
                // Lists only the public instance methods declared on the exact runtime type of
                // SelectedObject, so inherited methods are left out. Special-name methods such as
                // property accessors, event accessors and operators are skipped. Other objects in
                // SelectedObjects are not considered.
                newMethodAttribtues = (from x in GetObjectType(SelectedObject).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                                       where !x.IsSpecialName
                                       select new MethodAttribute(SelectedObject, x)).ToList();
                // Merge Methodes into the MethodAttributes.
                MergeMemberAttribute<MethodAttribute>(newMethodAttribtues, MethodAttributes);
            }

            if (newMethodAttribtues is not null)
            {
                // Methods are always sorted by DisplayName, whatever PropertySort says.
                newMethodAttribtues = newMethodAttribtues.Where(m => this.IsMethodAttributeValid(m)).OrderBy(m => m.DisplayName);

                // Set to the number of boxes about to be created, so MethodBoxesLoaded fires after
                // that many Loaded events.
                _methodBoxesLoadCount = newMethodAttribtues.Count();

                foreach (var attr in newMethodAttribtues)
                {
                    // Retargets every attribute, user-supplied ones included, at the current
                    // SelectedObject.
                    attr.SelectedObject = this.SelectedObject;

                    // Method boxes are always recreated, even when containerNeedRefresh is false;
                    // the earlier ones are cleared at the start of RefreshMethods in that case.
                    var box = new MethodBox { MethodAttribute = attr };
                    box.Loaded += new RoutedEventHandler(OnMethodBoxLoaded);
                    _elementMethods.Items.Add(box);
                    MethodBoxes.Add(box);
                }
            }
        }

        /// <summary>
        /// The name check here searches all public methods of the type, inherited and static ones
        /// included. A user-listed inherited method therefore passes even though auto-generation
        /// would not list it.
        /// </summary>
        private bool IsMethodAttributeValid(MethodAttribute attribute)
        {
            return attribute is not null && attribute.Browsable && this.IsPropertyExist(true, attribute.MemberName);
        }

        /// <summary>
        /// Maerges any automatically generated attributes with custom Attributes,
        /// Any Custom Attributes found will repace the automatically generated Attribute.
        /// All automatically generated attributes not replaced with be added to the control list.
        /// </summary>
        /// <typeparam name="f"></typeparam>
        /// <param name="withThis">a reference that can holds the attribute to be merged with the list</param>
        /// <param name="sourceList">the attribute list</param>
        private void MergeMemberAttribute<f>(IEnumerable<f> withThis, IEnumerable<f> sourceList)
            where f : MemberAttribute
        {
            // For each generated attribute, the matching user attributes are found. Normally the
            // first one is taken. When several match and only one object is selected, successive
            // generated attributes take successive unused matches. For example, two generated
            // Width entries pair with the user's first and second Width entries.
            if (withThis is not null && sourceList is not null)
            {
                var addedMembers = new List<f>();

                //then merge the custom attributes into there correct places in the list
                foreach (var a in withThis)
                {
                    // Get all the matching members
                    var matchingSourceMemberList = sourceList.Where(m => this.MemberAttributeEqual(m, a)).ToList();

                    // Retrieving the first element in the list of matching members. This is the default approach for the method.
                    var source = matchingSourceMemberList.FirstOrDefault();

                    // Verifying that there is more than one member in the list of matching members, and that only one selected object has been passed.
                    if (matchingSourceMemberList.Count > 1 && SelectedObjects.Count == 1)
                    {
                        // Retreiving the overloaded method to be bound to the grid.
                        source = matchingSourceMemberList.Where(m => !addedMembers.Contains(m)).FirstOrDefault();

                        // Adding the overloaded method to the ignore list so the indexing will continue from where it last left off
                        addedMembers.Add(source);
                    }

                    // The generated attribute takes the matched user attribute's settings. The
                    // source is null when no user attribute matched.
                    a.CopyFromTransparent(source);
                }
            }
        }

        /// <summary>
        /// if same name, method: same param list, property: always be the same
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private bool MemberAttributeEqual<f>(f a, f b)
            where f : MemberAttribute
        {
            // Names are compared ordinally. Property attributes are equal on the name alone.
            // Method attributes also need parameter lists of the same length whose elements are
            // equal position by position. For example, Foo(int) against Foo(int, string) gives 1
            // against 2, so the result is false.
            bool eqTypeAndName = false;
            if (a is not null && b is not null)
            {
                if (!a.MemberName.Equals(b.MemberName))
                {
                    eqTypeAndName = false;
                }
                else if (typeof(f).Equals(typeof(PropertyAttribute)))
                {
                    eqTypeAndName = true;
                }
                else // method
                {
                    var ma1 = a as MethodAttribute;
                    var ma2 = b as MethodAttribute;
                    var paCount1 = ma1.Parameters is null ? -1 : ma1.Parameters.Length;
                    var paCount2 = ma2.Parameters is null ? -1 : ma2.Parameters.Length;
                    eqTypeAndName = paCount1 == paCount2;

                    if (eqTypeAndName)
                    {
                        for (int i = 0; i < ma2.Parameters.Length; i++)
                        {
                            eqTypeAndName = eqTypeAndName && ma2.Parameters[i].Equals(ma1.Parameters[i]);
                        }
                    }
                }
            }
            return eqTypeAndName;
        }

        /// <summary>
        /// Find out the proeprty or method name exist
        /// </summary>
        /// <param name="isMethod">true if find method, otherwise false</param>
        /// <param name="propertyName">method or property name</param>
        /// <returns>result of the find</returns>
        private bool IsPropertyExist(bool isMethod, string propertyName)
        {
            // Only the first non-null selected object is checked, because both branches return
            // from inside the loop. SelectedObject is used only when the collection is empty.
            if (SelectedObjects.Count > 0) // tricky, there are other properties in selected objects with same call set or object from customized, so we need go through selected objects
            {
                for (int i = 0; i < this.SelectedObjects.Count; i++)
                {
                    if (SelectedObjects[i] is not null)
                    {
                        System.Type a = GetObjectType(SelectedObjects[i]);
                        if (isMethod)
                        {
                            if (a.GetMethods() is not null)
                            {
                                return a.GetMethods().Select(x => x.Name).Contains(propertyName);
                            }
                        }
                        else
                        {
                            return IsPropertyExist(a, propertyName);
                        }
                    }
                }
            }
            else if (SelectedObject is not null)
            {
                System.Type a = GetObjectType(SelectedObject);
                if (isMethod)
                {
                    if (a.GetMethods() is not null)
                    {
                        return a.GetMethods().Select(x => x.Name).Contains(propertyName);
                    }
                }
                else
                {
                    return IsPropertyExist(a, propertyName);
                }
            }
            return false;
        }

        /// <summary>
        /// Find out the proeprty name exist
        /// </summary>
        /// <param name="a">type of the target instance</param>
        /// <param name="propertyName">property name</param>
        /// <returns>result of the find</returns>
        private bool IsPropertyExist(System.Type a, string propertyName)
        {
            // A null type or an empty name is false. A dotted path is resolved through the
            // declared property types. For "Font.Size", it finds Font, then looks for Size on
            // Font's declared type. Names are matched case-sensitively, and the first property
            // with a matching name is used.
            if (a == null || string.IsNullOrEmpty(propertyName))
                return false;
            if (propertyName.Contains("."))
            {
                var propName = propertyName.Substring(0, propertyName.IndexOf('.'));
                var pi = a.GetProperties().FirstOrDefault(p => p.Name.Equals(propName));
                return pi != null ? IsPropertyExist(pi.PropertyType, propertyName.Substring(propertyName.IndexOf('.') + 1)) : false;
            }
            else
            {
                return a.GetProperties().FirstOrDefault(x => x.Name.Equals(propertyName)) is not null;
            }
        }

        /// <summary>
        /// Records the widest desired label width among the loading boxes. When the last pending
        /// box loads, that width goes to CurrentLabelWidth and from there to every box through the
        /// binding. With widths 60, 95 and 80, the counter goes from 3 to 0 and publishes 95.
        /// Loaded events after the counter reaches zero are ignored.
        /// </summary>
        private void OnPropertyBoxLoaded(object sender, RoutedEventArgs e)
        {
            if (_propertyBoxesLoadCount > 0)
            {
                var box = (PropertyBox)sender;

                if (box.DesiredLabelWidth > _maxLabelWidth)
                {
                    _maxLabelWidth = box.DesiredLabelWidth;
                }

                OnPropertyBoxAdded(box);

                _propertyBoxesLoadCount--;

                if (_propertyBoxesLoadCount == 0)
                {
                    CurrentLabelWidth = _maxLabelWidth;
                    OnPropertyBoxesLoaded();
                    OnPropertyBoxChanged();
                }
            }
        }

        /// <summary>
        /// There is no guard. Each Loaded decrements the counter, and the events fire only when it
        /// lands exactly on zero. Later loads push it below zero, so the events do not repeat.
        /// </summary>
        private void OnMethodBoxLoaded(object sender, RoutedEventArgs e)
        {
            _methodBoxesLoadCount--;

            if (_methodBoxesLoadCount == 0)
            {
                OnMethodBoxesLoaded();
                OnMethodBoxChanged();
            }
        }

        /// <summary>
        /// GotFocus is a routed event, so focus moving into any editor inside a box reaches this
        /// handler and shows that property's description.
        /// </summary>
        private void OnPropertyBoxGotFocus(object sender, RoutedEventArgs e)
        {
            PropertyBox box = sender as PropertyBox;
            if (_elementDescription is not null)
            {
                _elementDescription.Text = box.PropertyAttribute.Description;
            }
        }

        /// <summary>
        /// Re-raises the box's reset event with the grid as the sender and the box's event
        /// arguments unchanged.
        /// </summary>
        private void OnPropertyBoxReset(object sender, PropertyBoxChangedEventArgs e)
        {
            if (PropertyReset is not null)
            {
                PropertyReset(this, e);
            }
        }

        /// <summary>
        /// Re-raises the box's resetting event with the grid as the sender and the same arguments.
        /// </summary>
        private void OnPropertyBoxPropertyReseting(object sender, PropertyBoxChangedEventArgs e)
        {
            if (PropertyResetting is not null)
            {
                PropertyResetting(this, e);
            }
        }

        /// <summary>
        /// Acts only after the template parts were found. ApplyTemplateSettings calls it once then,
        /// so a value set earlier is applied. The default false collapses the description area.
        /// </summary>
        private void ShowDescriptionChanging(bool oldValue)
        {
            if (this._isLoaded && _elementDescriptionArea is not null)
            {
                _elementDescriptionArea.Visibility = this.ShowDescription ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Updates the existing boxes directly, without a refresh, using each box attribute's
        /// DefaultValue.
        /// </summary>
        private void ShowResetButtonChanging(bool oldValue)
        {
            if (PropertyBoxes.Count > 0)
            {
                foreach (var p in PropertyBoxes)
                {
                    p.ShowResetButton = this.ShowResetButton && p.PropertyAttribute.DefaultValue is not null;
                }
            }
        }

        /// <summary>
        /// Forwards each box's value change with the grid as the sender and the box's original
        /// arguments.
        /// </summary>
        private void OnPropertyBoxValueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ValueChanged is not null)
            {
                ValueChanged(this, e);
            }
        }

        private void OnMethodBoxesLoaded()
        {
            if (this.MethodBoxesLoaded is not null)
            {
                this.MethodBoxesLoaded(this, new EventArgs());
            }
        }

        private void OnMethodBoxChanged()
        {
            if (this.MethodBoxChanged is not null)
            {
                this.MethodBoxChanged(this, new EventArgs());
            }
        }

        private void OnPropertyBoxesLoaded()
        {
            if (this.PropertyBoxesLoaded is not null)
            {
                this.PropertyBoxesLoaded(this, new EventArgs());
            }
        }

        private void OnPropertyBoxChanged()
        {
            if (this.PropertyBoxChanged is not null)
            {
                this.PropertyBoxChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raised synchronously, so a Cancel that a handler sets is already visible when
        /// RefreshProperties checks it right after this call.
        /// </summary>
        private void OnAddingPropertyBox(ChangingPropertyBoxEventArgs e)
        {
            if (this.AddingPropertyBox is not null)
            {
                this.AddingPropertyBox(this, e);
            }
        }

        private void OnPropertyBoxAdded(PropertyBox b)
        {
            if (this.PropertyBoxAdded is not null)
            {
                this.PropertyBoxAdded(this, new PropertyBoxChangedEventArgs(b));
            }
        }

        private void OnPropertyBoxRemoved(PropertyBox b)
        {
            if (this.PropertyBoxRemoved is not null)
            {
                this.PropertyBoxRemoved(this, new PropertyBoxChangedEventArgs(b));
            }
        }

        private void OnCategoryContainerAdded(C1Expander c)
        {
            if (this.CategoryContainerAdded is not null)
            {
                this.CategoryContainerAdded(this, new CategoryContainerChangedEventArgs(c));
            }
        }

        private void OnCategoryContainerRemoved(C1Expander c)
        {
            if (this.CategoryContainerRemoved is not null)
            {
                this.CategoryContainerRemoved(this, new CategoryContainerChangedEventArgs(c));
            }
        }
        #endregion Private/Internal Fields

        #region Properties/Constants
        #region Properties

        /// <summary>
        /// Gets or sets the SelectedObject.
        /// </summary>
        /// <value>The SelectedObject.</value>
        public object SelectedObject
        {
            get { return (object)GetValue(SelectedObjectProperty); }
            // Setting a value different from the current one runs OnSelectedObjectPropertyChanged
            // and therefore SelectedObjectChanging. Assigning the same object again does not,
            // because dependency properties notify only on change.
            set { SetValue(SelectedObjectProperty, value); }
        }

        /// <summary>
        /// The callback is registered only on this type, so the cast finds the owning grid. The old
        /// value goes to SelectedObjectChanging for the same-type test.
        /// </summary>
        private static void OnSelectedObjectPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var pg = obj as C1PropertyGrid;
            var oldObj = args.OldValue;

            pg.SelectedObjectChanging(oldObj);
        }

        public ObservableCollection<PropertyAttribute> PropertyAttributes
        {
            // No setter is exposed. The collection is created in Init, and adding or removing
            // entries causes a full refresh through PropertyAttributes_CollectionChanged.
            get { return (ObservableCollection<PropertyAttribute>)GetValue(PropertyAttributesProperty); }
        }

        private static void OnPropertyAttributesPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var pg = obj as C1PropertyGrid;
            var oldAttributes = (ObservableCollection<PropertyAttribute>)args.OldValue;

            pg.PropertyAttributesChanging(oldAttributes);
        }

        public ObservableCollection<MethodAttribute> MethodAttributes
        {
            // No setter is exposed. Entries take effect in RefreshMethods, or only supply settings
            // when AutoGenerateMethods is on.
            get { return (ObservableCollection<MethodAttribute>)GetValue(MethodAttributesProperty); }
        }

        private static void OnMethodAttributesPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var pg = obj as C1PropertyGrid;
            var oldAttributes = (ObservableCollection<MethodAttribute>)args.OldValue;

            pg.MethodAttributesChanging(oldAttributes);
        }


        public bool AutoGenerateProperties
        {
            // Defaults to true, from the registration metadata, so properties are discovered by
            // reflection unless this is turned off.
            get { return (bool)GetValue(AutoGeneratePropertiesProperty); }
            set { SetValue(AutoGeneratePropertiesProperty, value); }
        }

        private static void OnAutoGeneratePropertiesPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var pg = obj as C1PropertyGrid;
            var oldValue = (bool)args.OldValue;

            pg.AutoGeneratePropertiesChanging(oldValue);
        }

        public bool AutoGenerateMethods
        {
            // Defaults to false, because the registration gives only a callback, so no method
            // boxes are generated unless this is turned on or MethodAttributes is filled.
            get { return (bool)GetValue(AutoGenerateMethodsProperty); }
            set { SetValue(AutoGenerateMethodsProperty, value); }
        }

        private static void OnAutoGenerateMethodsPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var pg = obj as C1PropertyGrid;
            var oldValue = (bool)args.OldValue;

            pg.AutoGenerateMethodsChanging(oldValue);
        }

        public ItemsPanelTemplate MethodsPanel
        {
            get { return (ItemsPanelTemplate)GetValue(MethodsPanelProperty); }
            set { SetValue(MethodsPanelProperty, value); }
        }

        private static void OnMethodsPanelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var pg = obj as C1PropertyGrid;
            var oldValue = (ItemsPanelTemplate)args.OldValue;

            pg.MethodsPanelChanging(oldValue);
        }

        public ItemsPanelTemplate PropertiesPanel
        {
            get { return (ItemsPanelTemplate)GetValue(PropertiesPanelProperty); }
            set { SetValue(PropertiesPanelProperty, value); }
        }

        private static void OnPropertiesPanelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var pg = obj as C1PropertyGrid;
            var oldValue = (ItemsPanelTemplate)args.OldValue;

            pg.PropertiesPanelChanging(oldValue);
        }

        public List<PropertyBox> PropertyBoxes
        {
            // The list lives in a dependency property with a private setter. Adding to or removing
            // from the list does not notify bindings.
            get { return (List<PropertyBox>)GetValue(PropertyBoxesProperty); }
            private set { SetValue(PropertyBoxesProperty, value); }
        }

        public List<MethodBox> MethodBoxes
        {
            get { return (List<MethodBox>)GetValue(MethodBoxesProperty); }
            private set { SetValue(MethodBoxesProperty, value); }
        }

        public double LabelWidth
        {
            get { return (double)GetValue(LabelWidthProperty); }
            // Defaults to 0. Each change raises LabelWidthChanged through the static callback,
            // which in turn resets the grid's DesiredLabelWidth value.
            set { SetValue(LabelWidthProperty, value); }
        }

        public event EventHandler<PropertyChangedEventArgs<double>> LabelWidthChanged;

        private static void OnLabelWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var grid = obj as C1PropertyGrid;
            // The event is raised only while _allowEvents is true.
            if (grid.LabelWidthChanged is not null && grid._allowEvents)
            {
                grid.LabelWidthChanged.Invoke(grid, new PropertyChangedEventArgs<double>()
                {
                    OldValue = (double)args.OldValue,
                    NewValue = (double)args.NewValue
                });
            }
        }

        /// <summary>
        /// Gets or sets the EditorWidth.
        /// </summary>
        /// <value>The EditorWidth.</value>
        public double EditorWidth
        {
            get { return (double)GetValue(EditorWidthProperty); }
            set { SetValue(EditorWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the label style.
        /// </summary>
        /// <value>The label style.</value>
        public Style LabelStyle
        {
            get { return (Style)GetValue(LabelStyleProperty); }
            set { SetValue(LabelStyleProperty, value); }
        }

        public Style CategoryContainerStyle
        {
            get { return (Style)GetValue(CategoryContainerStyleProperty); }
            set { SetValue(CategoryContainerStyleProperty, value); }
        }

        public PropertySort PropertySort
        {
            get { return (PropertySort)GetValue(PropertySortProperty); }
            // Defaults to CategorizedAlphabetical, from PropertySortProperty.
            set { SetValue(PropertySortProperty, value); }
        }

        private static void OnPropertySortPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var pg = obj as C1PropertyGrid;
            var oldValue = (PropertySort)args.OldValue;

            pg.PropertySortChanging(oldValue);
        }

        public string DefaultCategoryName
        {
            get { return (string)GetValue(DefaultCategoryNameProperty); }
            // Defaults to the empty string, so uncategorized properties sit outside any expander
            // unless a name is set.
            set { SetValue(DefaultCategoryNameProperty, value); }
        }

        private static void OnDefaultCategoryNamePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var pg = obj as C1PropertyGrid;
            var oldValue = (string)args.OldValue;

            pg.DefaultCategoryNameChanging(oldValue);
        }

        public bool ShowDescription
        {
            get { return (bool)GetValue(ShowDescriptionProperty); }
            // Defaults to false, which keeps the description area collapsed.
            set { SetValue(ShowDescriptionProperty, value); }
        }

        private static void OnShowDescriptionPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var pg = obj as C1PropertyGrid;
            var oldValue = (bool)args.OldValue;

            pg.ShowDescriptionChanging(oldValue);
        }



        public bool ShowResetButton
        {
            get { return (bool)GetValue(ShowResetButtonProperty); }
            // Defaults to false, so no reset buttons appear until it is enabled.
            set { SetValue(ShowResetButtonProperty, value); }
        }

        private static void OnShowResetButtonPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var pg = obj as C1PropertyGrid;
            var oldValue = (bool)args.OldValue;

            pg.ShowResetButtonChanging(oldValue);
        }

        internal double CurrentLabelWidth
        {
            get { return (double)GetValue(CurrentLabelWidthProperty); }
            // The computed common label width. It is zeroed at each refresh, published by
            // OnPropertyBoxLoaded, and bound into every box.
            set { SetValue(CurrentLabelWidthProperty, value); }
        }

        public double MinLabelWidth
        {
            get { return (double)GetValue(MinLabelWidthProperty); }
            set { SetValue(MinLabelWidthProperty, value); }
        }

        public double MinEditorWidth
        {
            get { return (double)GetValue(MinEditorWidthProperty); }
            set { SetValue(MinEditorWidthProperty, value); }
        }

        public double MaxLabelWidth
        {
            get { return (double)GetValue(MaxLabelWidthProperty); }
            // MaxLabelWidth and MaxEditorWidth default to positive infinity and the minimums to 0,
            // so the widths are unlimited until set.
            set { SetValue(MaxLabelWidthProperty, value); }
        }

        public double MaxEditorWidth
        {
            get { return (double)GetValue(MaxEditorWidthProperty); }
            set { SetValue(MaxEditorWidthProperty, value); }
        }

        public Style ScrollBarStyle
        {
            get { return (Style)GetValue(ScrollBarStyleProperty); }
            set { SetValue(ScrollBarStyleProperty, value); }
        }

        public ObservableCollection<object> SelectedObjects
        {
            get { return (ObservableCollection<object>)GetValue(SelectedObjectsProperty); }
            // Replacing the whole collection moves the change handler to the new collection and
            // rebuilds, but does not update SelectedObject. Only changes made inside the
            // collection do that.
            set { SetValue(SelectedObjectsProperty, value); }
        }

        private static void OnSelectedObjectsPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var pg = obj as C1PropertyGrid;
            var oldObjects = (ObservableCollection<object>)args.OldValue;

            // Only replacing the whole collection reaches here; changes inside it go through
            // SelectedObjectsChanged. The CollectionChanged handler moves from the old collection
            // to the new one.
            if (oldObjects is not null)
            {
                oldObjects.CollectionChanged -= pg.SelectedObjectsChanged;
            }
            if (args.NewValue is ObservableCollection<object> newObjects)
            {
                newObjects.CollectionChanged -= pg.SelectedObjectsChanged;
                newObjects.CollectionChanged += pg.SelectedObjectsChanged;
            }
            // A full rebuild for the new collection.
            pg.SelectedObjectChanged(oldObjects);
        }

        public Visibility FocusCuesVisibility
        {
            get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
            set { SetValue(FocusCuesVisibilityProperty, value); }
        }

        public Visibility DisabledCuesVisibility
        {
            get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
            set { SetValue(DisabledCuesVisibilityProperty, value); }
        }

        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

        private static void OnIsMouseOverChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var control = obj as C1PropertyGrid;
            // IsMouseOver is not registered by this class, so this is called from the
            // OnPropertyChanged override instead of a property callback.
            if (control.IsMouseOverChanged is not null && control._allowEvents)
            {
                control.IsMouseOverChanged.Invoke(control, new PropertyChangedEventArgs<bool>()
                {
                    OldValue = (bool)args.OldValue,
                    NewValue = (bool)args.NewValue
                });
            }

            // The visual state follows the pointer even when the event is suppressed.
            control.ChangeVisualStateCommon(true);
        }

        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            // Internal switch that makes ChangeVisualStateCommon show MouseOver whatever the
            // pointer does.
            set { SetValue(ForceMouseOverProperty, value); }
        }

        private static void OnForceMouseOverPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var control = obj as C1PropertyGrid;
            control.ChangeVisualStateCommon(true);
        }

        public bool IsFocused
        {
            get { return (bool)GetValue(IsFocusedProperty); }
            // Set by the routed GotFocus and LostFocus handlers. Moving focus between children
            // raises LostFocus and then GotFocus, so the value ends up true while focus stays
            // anywhere inside the grid.
            internal set { SetValue(IsFocusedProperty, value); }
        }

        private static void OnIsFocusedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var control = obj as C1PropertyGrid;
            control.ChangeVisualStateFocus(true);
        }

        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }

        public Brush CategoryBackground
        {
            get { return (Brush)GetValue(CategoryBackgroundProperty); }
            set { SetValue(CategoryBackgroundProperty, value); }
        }

        public Brush CategoryForeground
        {
            get { return (Brush)GetValue(CategoryForegroundProperty); }
            set { SetValue(CategoryForegroundProperty, value); }
        }



        #endregion

        #region Fields
        /// <summary>
        /// Defaults to a zero Thickness. It is copied to boxes during a refresh rather than bound.
        /// </summary>
        public static readonly DependencyProperty EditorPaddingProperty =
            DependencyProperty.Register(
                "EditorPadding",
                typeof(Thickness),
                typeof(C1PropertyGrid),
                null
            );

        /// <summary>
        /// Identifies the <see cref="PropertyBorderBrush"/>.
        /// </summary>
        public static readonly DependencyProperty PropertyBorderBrushProperty =
            DependencyProperty.Register(
                "PropertyBorderBrush",
                typeof(Brush),
                typeof(C1PropertyGrid),
                new PropertyMetadata(new SolidColorBrush()
                {
                    Color = (Color)ColorConverter.ConvertFromString("#FFDCDCDC")
                })
            );

        /// <summary>
        /// Identifies the <see cref="PropertyBorderThickness"/>.
        /// </summary>
        public static readonly DependencyProperty PropertyBorderThicknessProperty =
            DependencyProperty.Register(
                "PropertyBorderThickness",
                typeof(Thickness),
                typeof(C1PropertyGrid),
                new PropertyMetadata(new Thickness(0, 0, 0, 1))
            );

        /// <summary>
        /// Gets or sets the EditorPadding.
        /// </summary>
        /// <value>The EditorPadding.</value>
        public Thickness EditorPadding
        {
            get { return (Thickness)GetValue(EditorPaddingProperty); }
            set { SetValue(EditorPaddingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PropertyBorderBrush.
        /// </summary>
        /// <value>The PropertyBorderBrush.</value>
        public Brush PropertyBorderBrush
        {
            get { return (Brush)GetValue(PropertyBorderBrushProperty); }
            set { SetValue(PropertyBorderBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PropertyBorderThickness.
        /// </summary>
        /// <value>The PropertyBorderThickness.</value>
        public Thickness PropertyBorderThickness
        {
            get { return (Thickness)GetValue(PropertyBorderThicknessProperty); }
            set { SetValue(PropertyBorderThicknessProperty, value); }
        }
        /// <summary>
        /// The running maximum of DesiredLabelWidth among loaded boxes, read when the load counter
        /// reaches zero.
        /// </summary>
        private double _maxLabelWidth = 0;
        /// <summary>
        /// Gates LabelWidthChanged and IsMouseOverChanged. It is initialised to true.
        /// </summary>
        private bool _allowEvents = true;
        /// <summary>
        /// True only after OnApplyTemplate found every required part. The panel and description
        /// handlers check it before touching the parts.
        /// </summary>
        internal bool _isLoaded;

        /// <summary>
        /// The required part. RefreshAll does nothing while it is null.
        /// </summary>
        internal ItemsControl _elementProperties;
        internal const string PropertiesElementName = "Properties";

        /// <summary>
        /// The optional part. Every use in this class is guarded against null.
        /// </summary>
        internal ItemsControl _elementMethods;
        internal const string MethodsElementName = "Methods";

        internal TextBlock _elementDescription;
        internal const string DescriptionElementName = "Description";

        internal Border _elementDescriptionArea;
        internal const string DescriptionAreaElementName = "DescriptionArea";

        /// <summary>
        /// Identifies the SelectedObject dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(object), typeof(C1PropertyGrid), new PropertyMetadata(OnSelectedObjectPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="PropertyAttributes"/>.
        /// </summary>
        public static readonly DependencyProperty PropertyAttributesProperty =
            DependencyProperty.Register("PropertyAttributes", typeof(ObservableCollection<PropertyAttribute>), typeof(C1PropertyGrid), new PropertyMetadata(OnPropertyAttributesPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="MethodAttributes"/>.
        /// </summary>
        public static readonly DependencyProperty MethodAttributesProperty =
            DependencyProperty.Register("MethodAttributes", typeof(ObservableCollection<MethodAttribute>), typeof(C1PropertyGrid), new PropertyMetadata(OnMethodAttributesPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="AutoGenerateProperties"/>.
        /// </summary>
        public static readonly DependencyProperty AutoGeneratePropertiesProperty =
            DependencyProperty.Register("AutoGenerateProperties", typeof(bool), typeof(C1PropertyGrid), new PropertyMetadata(true, OnAutoGeneratePropertiesPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="AutoGenerateMethods"/>.
        /// </summary>
        public static readonly DependencyProperty AutoGenerateMethodsProperty =
            DependencyProperty.Register("AutoGenerateMethods", typeof(bool), typeof(C1PropertyGrid), new PropertyMetadata(OnAutoGenerateMethodsPropertyChanged));

        /// <summary>
        /// Identifiies the <see cref="MethodsPanel"/>
        /// </summary>
        public static readonly DependencyProperty MethodsPanelProperty =
            DependencyProperty.Register("MethodsPanel", typeof(ItemsPanelTemplate), typeof(C1PropertyGrid), new PropertyMetadata(OnMethodsPanelChanged));

        /// <summary>
        /// Identifiies the <see cref="PropertiesPanel"/>
        /// </summary>
        public static readonly DependencyProperty PropertiesPanelProperty =
            DependencyProperty.Register("PropertiesPanel", typeof(ItemsPanelTemplate), typeof(C1PropertyGrid), new PropertyMetadata(OnPropertiesPanelChanged));

        /// <summary>
        /// Identifies the <see cref="PropertyBoxes"/>.
        /// </summary>
        public static readonly DependencyProperty PropertyBoxesProperty =
            DependencyProperty.Register("PropertyBoxes", typeof(List<PropertyBox>), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Identifies the <see cref="MethodBoxes"/>.
        /// </summary>
        public static readonly DependencyProperty MethodBoxesProperty =
            DependencyProperty.Register("MethodBoxes", typeof(List<MethodBox>), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Identifies the LabelWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelWidthProperty =
            DependencyProperty.Register("LabelWidth", typeof(double), typeof(C1PropertyGrid), new PropertyMetadata(OnLabelWidthChanged));

        /// <summary>
        /// Identifies the EditorWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty EditorWidthProperty =
            DependencyProperty.Register("EditorWidth", typeof(double), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Identifies the <see cref="LabelStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty =
            DependencyProperty.Register("LabelStyle", typeof(Style), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Identifies the <see cref="CategoryContainerStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CategoryContainerStyleProperty =
            DependencyProperty.Register("CategoryContainerStyle", typeof(Style), typeof(C1PropertyGrid), null);

        public static readonly DependencyProperty PropertySortProperty =
            DependencyProperty.Register("PropertySort", typeof(PropertySort), typeof(C1PropertyGrid), new PropertyMetadata(PropertySort.CategorizedAlphabetical, OnPropertySortPropertyChanged));

        public static readonly DependencyProperty DefaultCategoryNameProperty =
            DependencyProperty.Register("DefaultCategoryName", typeof(string), typeof(C1PropertyGrid), new PropertyMetadata(string.Empty, OnDefaultCategoryNamePropertyChanged));

        public static readonly DependencyProperty ShowDescriptionProperty =
            DependencyProperty.Register("ShowDescription", typeof(bool), typeof(C1PropertyGrid), new PropertyMetadata(false, OnShowDescriptionPropertyChanged));

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty ShowResetButtonProperty =
            DependencyProperty.Register("ShowResetButton", typeof(bool), typeof(C1PropertyGrid), new PropertyMetadata(OnShowResetButtonPropertyChanged));


        /// <summary>
        /// Identifies the <see cref="CurrentLabelWidth"/> dependency property.
        /// </summary>
        internal static readonly DependencyProperty CurrentLabelWidthProperty =
            DependencyProperty.Register("CurrentLabelWidth", typeof(double), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Identifies the <see cref="MinLabelWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinLabelWidthProperty =
            DependencyProperty.Register("MinLabelWidth", typeof(double), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Identifies the <see cref="MinEditorWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinEditorWidthProperty =
            DependencyProperty.Register("MinEditorWidth", typeof(double), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Identifies the <see cref="MaxLabelWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxLabelWidthProperty =
            DependencyProperty.Register("MaxLabelWidth", typeof(double), typeof(C1PropertyGrid), new PropertyMetadata(Double.PositiveInfinity));

        /// <summary>
        /// Identifies the <see cref="MaxEditorWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxEditorWidthProperty =
            DependencyProperty.Register("MaxEditorWidth", typeof(double), typeof(C1PropertyGrid), new PropertyMetadata(Double.PositiveInfinity));

        /// <summary>
        /// Identifies the ScrollBarStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollBarStyleProperty =
            DependencyProperty.Register("ScrollBarStyle", typeof(Style), typeof(C1PropertyGrid), null);


        /// <summary>
        /// Identifies the SelectedObjects dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectsProperty =
            DependencyProperty.Register("SelectedObjects", typeof(ObservableCollection<object>), typeof(C1PropertyGrid), new PropertyMetadata(OnSelectedObjectsPropertyChanged));



        public static readonly DependencyProperty FocusCuesVisibilityProperty = DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), typeof(C1PropertyGrid), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty DisabledCuesVisibilityProperty = DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), typeof(C1PropertyGrid), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Identifies the <see cref="ForceMouseOver"/> dependency property.
        /// </summary>
        internal static readonly DependencyProperty ForceMouseOverProperty =
            DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1PropertyGrid), new PropertyMetadata(OnForceMouseOverPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="IsFocused"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.Register("IsFocused", typeof(bool), typeof(C1PropertyGrid), new PropertyMetadata(OnIsFocusedPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="MouseOverBrush"/> property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Identifies the <see cref="PressedBrush"/> property.
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1PropertyGrid), null);
        
        /// <summary>
        /// The CategoryBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty CategoryBackgroundProperty = DependencyProperty.Register("CategoryBackground", typeof(Brush), typeof(C1PropertyGrid), null);

        /// <summary>
        /// The CategoryForeground dependency property.
        /// </summary>        
        public static readonly DependencyProperty CategoryForegroundProperty = DependencyProperty.Register("CategoryForeground", typeof(Brush), typeof(C1PropertyGrid), null);

        #endregion

        #endregion Properties/Constants
        #region Constructors

        #region General

        /// <summary>
        /// Handlers are attached before Init runs. The callbacks that Init triggers reach
        /// RefreshAll, which returns early because no template has been applied yet.
        /// </summary>
        public C1PropertyGrid()
        {
            Loaded += OnLoaded;
            IsEnabledChanged += new DependencyPropertyChangedEventHandler(OnIsEnabledChanged);
            GotFocus += OnGotFocus;
            LostFocus += OnLostFocus;

            this.Init();
        }

        public override void OnApplyTemplate()
        {
            var strError = string.Empty;
            base.OnApplyTemplate();
            // Set before the part lookup and turned back to false on any error. Only
            // ApplyTemplateSettings, which runs after a successful lookup, relies on it being
            // true.
            _isLoaded = true;

            _elementProperties = this.GetTemplatePartField<ItemsControl>(PropertiesElementName, false, ref strError);
            // The true argument marks Methods as optional. Properties, Description and
            // DescriptionArea are required, and any missing one adds to strError.
            _elementMethods = this.GetTemplatePartField<ItemsControl>(MethodsElementName, true, ref strError);
            _elementDescription = this.GetTemplatePartField<TextBlock>(DescriptionElementName, false, ref strError);
            _elementDescriptionArea = this.GetTemplatePartField<Border>(DescriptionAreaElementName, false, ref strError);


            if (!string.IsNullOrEmpty(strError))
            {
                _isLoaded = false;
                // A missing template returns quietly. Missing parts in a real template throw an
                // InvalidOperationException, except in design mode, where the error is ignored.
                if (Template is null)
                {
                    // Likely just because the template was removed in XAML - this is ok.
                    // No exception or anything.
                    return;
                }
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1PropertyGrid.\nDetails: {0}", strError));
                }
            }
            else
            {
                // States are set without transitions so the first appearance is immediate.
                this.ChangeVisualStateCommon(false);
                this.ChangeVisualStateFocus(false);

                ApplyTemplateSettings();
            }
        }

        /// <summary>
        /// RefreshAll comes first so content is built now that the parts exist. The panel and
        /// description helpers then apply values that may have been set before the template was
        /// applied. The old-value arguments are not read by those helpers.
        /// </summary>
        private void ApplyTemplateSettings()
        {
            RefreshAll();
            PropertiesPanelChanging(null);
            MethodsPanelChanging(null);
            ShowDescriptionChanging(false);
        }

        /// <summary>
        /// Looks up a template part and passes it to ApplyTemplateHelper.VerifyTemplateChild with
        /// errorMessage; OnApplyTemplate checks errorMessage after all lookups. The result is null
        /// when the part is missing or has another type.
        /// </summary>
        private T GetTemplatePartField<T>(string name, bool optional, ref string errorMessage)
                                            where T : class
        {
            DependencyObject templatePartField = this.GetTemplateChild(name);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, templatePartField, optional, ref errorMessage);
            return templatePartField as T;
        }

        private static T GetStyleResource<T>(FrameworkElement source, string name, bool optional, ref string errorMessage)
                                                where T : class
        {
            object resource = source.Resources[name];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", name, resource, optional, ref errorMessage);
            return resource as T;
        }

        private static Storyboard GetStyleResource(FrameworkElement source, string name, bool optional, ref string errorMessage)
        {
            return GetStyleResource<Storyboard>(source, name, optional, ref errorMessage);
        }

        /// <summary>
        /// Catches IsMouseOver changes, which have no callback in this class, and forwards them to
        /// raise IsMouseOverChanged and update the visual state.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == IsMouseOverProperty)
            {
                OnIsMouseOverChanged(this, e);
            }
        }

        /// <summary>
        /// Any edit to the user property list triggers a full rebuild.
        /// </summary>
        private void PropertyAttributes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshAll();
        }

        /// <summary>
        /// Any edit to the user method list triggers a full rebuild.
        /// </summary>
        private void MethodAttributes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshAll();
        }

        /// <summary>
        /// Writes 0 to the PropertyBox.DesiredLabelWidth dependency property on the grid itself
        /// each time LabelWidth changes.
        /// </summary>
        private void OnLabelWidthChanged(object sender, PropertyChangedEventArgs<double> e)
        {
            this.SetValue(PropertyBox.DesiredLabelWidthProperty, 0d);
        }

        /// <summary>
        /// Applies both visual state groups without transitions when the control loads.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ChangeVisualStateCommon(false);
            ChangeVisualStateFocus(false);
        }

        /// <summary>
        /// Enabling or disabling switches between Disabled and the other common states, with
        /// transitions.
        /// </summary>
        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeVisualStateCommon(true);
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            IsFocused = true;
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            IsFocused = false;
        }

        #endregion

        #region local

        /// <summary>
        /// The peer cached by OnCreateAutomationPeer. It stays null while the factory returns none.
        /// </summary>
        private AutomationPeer _automationPeer;

        /// <summary>
        /// True while SelectedObjectChanging clears SelectedObjects. It keeps the Reset handler
        /// from nulling the new SelectedObject.
        /// </summary>
        private bool selectedObjectsChanging;

        /// <summary>
        /// True while SelectedObjectsChanged assigns SelectedObject. It keeps
        /// SelectedObjectChanging from clearing the collection in response.
        /// </summary>
        private bool selectedObjectChanging;

        /// <summary>
        /// Property boxes still expected to raise Loaded. It is set to the group count in
        /// RefreshProperties.
        /// </summary>
        private int _propertyBoxesLoadCount = 0;

        /// <summary>
        /// Method boxes still expected to raise Loaded. It is set in RefreshMethods and can drop
        /// below zero.
        /// </summary>
        private int _methodBoxesLoadCount = 0;

        /// <summary>
        /// Category expanders keyed by category name, cleared on each full rebuild and exposed
        /// through CategoryContainers.
        /// </summary>
        private Dictionary<string, C1Expander> _categoryContainerList;

        #endregion
        #endregion Constructors
    }
}
