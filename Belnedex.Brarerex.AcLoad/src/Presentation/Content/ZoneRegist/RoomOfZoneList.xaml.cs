/*
 * Code-behind for a user control that shows the ListView lstRoomOfZone. The ExistChildren
 * dependency property recolours the list: the system control brush when true, white when false. A
 * click on a column header sorts the list by the header's Tag and flips the direction on each
 * repeated click. Header mouse-downs are marked handled.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.ZoneRegist
{
    /// <summary>
    /// RoomOfZoneList.xaml の相互作用ロジック
    /// </summary>
    public partial class RoomOfZoneList : ContentUserControl
    {
        private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);
        /// <summary>
        /// WPF does not run the change callback for the default value false, so the background
        /// keeps its XAML value until ExistChildren first changes.
        /// </summary>
        public static readonly DependencyProperty ExistChildrenProperty =
            DependencyProperty.Register(
                nameof(ExistChildren),
                typeof(bool),
                typeof(RoomOfZoneList),
                new PropertyMetadata(false, (s,e) =>
                {
                    if(s is RoomOfZoneList room)
                    {
                        room.onExistChildrenChanged();
                    }
                }
                    
                    ));


        private void onExistChildrenChanged()
        {
            lstRoomOfZone.Background = ExistChildren ? SystemColors.ControlBrush : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
        }

        public bool ExistChildren
        {
            get { return (bool)GetValue(ExistChildrenProperty); }
            set
            {
                SetValue(ExistChildrenProperty, value);

            }
        }

        /// <summary>
        /// Outside the designer, this constructor calls neither InitializeComponent nor Init. Only
        /// design mode builds the visual tree here.
        /// </summary>
        public RoomOfZoneList() : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                this.Init();
            }
        }

        public RoomOfZoneList(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        public override void Init()
        {
            base.Init();
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        /// <summary>
        /// Marking the event handled stops the mouse-down from routing further up the element tree.
        /// </summary>
        private void listViewColumnHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            string sortName = (sender as GridViewColumnHeader).Tag as string;
            sortListView(lstRoomOfZone, sortName, false);
        }


        /// <summary>
        /// Clicking a column once sorts it Descending, and each later click on the same column
        /// flips the direction. Its old description is removed first and, because isMultiSort is
        /// false here, every other sort is cleared, so only one column sorts at a time. An empty
        /// list returns without touching the sort.
        /// </summary>
        private void sortListView(ListView listView, string sortName, bool isMultiSort)
        {
            if (listView.Items == null || listView.Items.Count <= 0)
            {
                return;
            }

            var collection = from s in listView.Items.SortDescriptions where s.PropertyName == sortName select s;

            ListSortDirection sortDirection = ListSortDirection.Descending;

            if (collection.Count() != 0)
            {
                sortDirection = (collection.First().Direction == ListSortDirection.Descending ? ListSortDirection.Ascending : ListSortDirection.Descending);
                listView.Items.SortDescriptions.Remove(collection.First());
            }

            if (!isMultiSort)
            {
                listView.Items.SortDescriptions.Clear();
            }

            listView.Items.SortDescriptions.Add(new SortDescription(sortName, sortDirection));
        }
    }

}
