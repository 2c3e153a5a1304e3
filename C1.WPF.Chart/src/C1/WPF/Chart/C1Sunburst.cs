/*
 * Draws hierarchical data as a drill-down pie chart by handing binding and layout to a
 * SunburstRenderer that is made in CreateChartRenderer. Bind fills the name, legend-label and
 * value lists, and the IPieChart members return array copies of them. Setting Drilldown to true
 * attaches a mouse handler. A left click moves CurrentItems down to the children of the clicked
 * tree item, and a right click moves back up a level or returns to RootItems. CreateChartRenderer
 * must run before Bind, GetItem, GetTreeItem or CurrentItems, because they all use the renderer it
 * creates.
 */
namespace C1.WPF.Chart
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using C1.Chart;

    /// <summary>
    /// Represents a Sunburst control that displays hierarchial data in the form of an interactive pie chart.
    /// </summary>
    [LicenseProviderAttribute()]
    public class C1Sunburst : C1FlexPie, IPieTreeProvider, IPieChart
    {
        #region Fields
        /// <summary>
        /// Set only in CreateChartRenderer. Until then it is null, and every member that uses it
        /// would throw.
        /// </summary>
        SunburstRenderer _sunburst;
        /// <summary>
        /// Together with the next two lists, filled through out parameters by each Bind call.
        /// Before the first Bind they are null, so the IPieChart getters return null.
        /// </summary>
        List<string> _names;
        List<string> _legendLabels;
        List<double> _values;
        #endregion Fields

        #region constructor

        /// <summary>
        /// Creates a new instance of the 
        /// <see cref="C1Sunburst"/> class.
        /// </summary>
        public C1Sunburst()
        {
        }

        #endregion constructor

        #region Drilldown

        /// <summary>
        /// Gets or sets a value which determines whether the drill down is enabled.
        /// </summary>
        /// <remarks>
        /// <para>This property determines whether user can show items of the next hierarchy level by clicking the mouse. Use left button to move down and right one - to move up.</para>
        /// </remarks>
        public bool Drilldown
        {
            get { return (bool)GetValue(DrilldownProperty); }
            set { SetValue(DrilldownProperty, value); }
        }

        #endregion Drilldown

        #region ChildItemsPath

        /// <summary>
        /// Gets or sets the field name that contains child items for a hierarchical data source.
        /// </summary>
        public string ChildItemsPath
        {
            get { return (string)GetValue(ChildItemsPathProperty); }
            set { SetValue(ChildItemsPathProperty, value); }
        }

        #endregion ChildItemsPath

        #region IPieChart

        string[] IPieChart.GetLegendLabels()
        {
            if (_legendLabels != null)
            {
                // ToArray returns a new array, so callers cannot change the bound list.
                return _legendLabels.ToArray();
            }
            return null;
        }

        double[] IPieChart.GetValues()
        {
            if (_values != null)
            {
                return _values.ToArray();
            }
            return null;
        }

        string[] IPieChart.GetNames()
        {
            if (_names != null)
            {
                return _names.ToArray();
            }
            return null;
        }

        object IPieChart.GetItem(int index)
        {
            // The renderer resolves the index together with ChildItemsPath.
            return _sunburst.GetItem(ChildItemsPath, index);
        }

        #endregion IPieChart

        #region IPieTreeProvider

        TreeItem IPieTreeProvider.GetTreeItem(int id)
        {
            return _sunburst.GetFlatItem(id);
        }

        #endregion IPieTreeProvider

        #region overrides

        /// <summary>
        /// Use the Bind method to retrieve binding values. 
        /// </summary>
        protected override void Bind()
        {
            _sunburst.Bind(ItemsSource, Binding, BindingName, ChildItemsPath, out _names, out _legendLabels, out _values);
        }

        internal override ChartRenderer2 CreateChartRenderer()
        {
            _sunburst = new SunburstRenderer(this);
            return _sunburst;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SelectionMode != ChartSelectionMode.None)
                return;

            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                var hitTestInfo = HitTest(e.GetPosition(this));
                // Accepts only hits closer than 2 units to a segment; a miss leaves the current
                // level unchanged.
                if (hitTestInfo.Distance < 2)
                {
                    // Searches from the current level downward, because the clicked segment may be
                    // a nested descendant rather than a direct member.
                    var item = TreeItemHitTestHelper(CurrentItems, hitTestInfo.Item);
                    // Clicking a leaf, which has no children, does not change the view.
                    if (item != null && item.Items.Any())
                    {
                        CurrentItems = item.Items;
                    }
                }
            }
            else if (e.RightButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // Already at the top level, so there is nothing to climb to.
                if (CurrentItems == RootItems)
                {
                    return;
                }
                // The shown items are children of one parent, so going up a level means showing
                // the grandparent's children. Example: viewing the children of B, where B sits
                // under A, firstItem.ParentItem is B and its ParentItem is A, so the view becomes
                // A.Items (B and its siblings). When B has no parent, the view falls back to
                // RootItems.
                TreeItem firstItem = CurrentItems.FirstOrDefault();
                if (firstItem != null && firstItem.ParentItem != null &&
                        firstItem.ParentItem.ParentItem != null && firstItem.ParentItem.ParentItem.Items.Any())
                {
                    CurrentItems = firstItem.ParentItem.ParentItem.Items;
                }
                else
                {
                    CurrentItems = RootItems;
                }
            }
        }

        private TreeItem TreeItemHitTestHelper(List<TreeItem> items, object item)
        {
            // A hit-test item may match either a node's original item or its flat items, so both
            // are compared by reference.
            Func<TreeItem, bool> func = (i => i.OriginalItem == item || i.OriginalFlatItems == item);

            TreeItem found = null;

            // Checks this level first, then recurses depth-first into each child list and stops at
            // the first match. Returns null when nothing matches or the list is empty.
            found = items.Where(func).FirstOrDefault();

            if (found == null)
            {
                foreach (var i in items)
                {
                    found = TreeItemHitTestHelper(i.Items, item);
                    if (found != null)
                    {
                        break;
                    }
                }
            }

            return found;
        }

        internal List<TreeItem> CurrentItems
        {
            get
            {
                return _sunburst.CurrentItems;
            }

            set
            {
                // Invalidate redraws the chart at the newly chosen level.
                _sunburst.CurrentItems = value;
                Invalidate();
            }
        }

        internal List<TreeItem> RootItems
        {
            get
            {
                return _sunburst.RootItems;
            }
        }
        #endregion overrides

        #region DependencyProperty
        /// <summary>
        /// Identifies the<see cref="Drilldown" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty DrilldownProperty =
                DependencyProperty.Register("Drilldown", typeof(bool), typeof(C1Sunburst),
                new PropertyMetadata(false, (d, e) =>
                {
                    C1Sunburst c = d as C1Sunburst;
                    if (c != null)
                    {
                        if (Convert.ToBoolean(e.NewValue))
                        {
                            // Removing the handler before adding it keeps at most one
                            // subscription, even when true is set again.
                            c.MouseDown -= c.OnMouseDown;
                            c.MouseDown += c.OnMouseDown;
                        }
                        else
                        {
                            c.MouseDown -= c.OnMouseDown;
                        }
                    }
                }));

        /// <summary>
        /// Identifies the<see cref="ChildItemsPath" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChildItemsPathProperty =
                DependencyProperty.Register("ChildItemsPath", typeof(string), typeof(C1Sunburst), new PropertyMetadata(string.Empty));

        #endregion DependencyProperty
    }
}
