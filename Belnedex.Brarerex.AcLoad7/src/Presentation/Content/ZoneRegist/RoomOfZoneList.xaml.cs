/*
 * Code-behind for a room list view that changes the list background from the ExistChildren
 * dependency property and sorts the list when a column header is clicked. A change to
 * ExistChildren runs the registered callback, which calls onExistChildrenChanged to repaint
 * lstRoomOfZone. A header click passes the header's Tag as the property name to sortListView,
 * which rewrites the view's SortDescriptions.
 */
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist
{
	/// <summary>
	/// Interaction logic for RoomOfZoneList.xaml
	/// </summary>
	public partial class RoomOfZoneList : ContentUserControl
	{
		/// <summary>
		/// 子供がいたら
		/// </summary>
		public bool ExistChildren {
			get { return (bool)GetValue(ExistChildrenProperty); }
			set { SetValue(ExistChildrenProperty, value); }
		}
		/// <summary>
		/// The default is false, and the change callback does nothing when the sender is not a
		/// RoomOfZoneList.
		/// </summary>
		public static readonly DependencyProperty ExistChildrenProperty =
			DependencyProperty.Register("ExistChildren", typeof(bool), typeof(RoomOfZoneList),
				new PropertyMetadata(false, (s, e) => {
					var self = s as RoomOfZoneList;
					self?.onExistChildrenChanged();
				}));

		private void onExistChildrenChanged() {
			// True gives the system control brush and false gives plain white.
			this.lstRoomOfZone.Background = ExistChildren ? SystemColors.ControlBrush : new SolidColorBrush(Colors.White);
		}

		public RoomOfZoneList() : this(null) {
			// デザイナーでは初期化中イベントは機能しないため、デザイナーなら初期化処理させる
			if (DesignerProperties.GetIsInDesignMode(this)) {
				InitializeComponent();
				Init();
			}
		}

		public RoomOfZoneList(AppWindowManager appWindowManager = null)
			: base(appWindowManager) {
		}

		public override void Init() {
			base.Init();
		}

		public override void SetDataContext(BindManager binder) {
			base.SetDataContext(binder);
		}

		private void listViewColumnHeader_MouseDown(object sender, MouseButtonEventArgs e) {
			// Marking the mouse-down as handled stops it from bubbling further up the element
			// tree.
			e.Handled = true;
		}

		private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e) {
			string tag = (sender as GridViewColumnHeader).Tag as string;
			sortListView(this.lstRoomOfZone, tag, false);
		}

		/// <summary>
		/// Clicking the column already sorted flips its direction, and a new column starts at
		/// Descending. For example, with "Name" sorted Descending, a click on "Name" removes that
		/// entry and adds Ascending. When isMultiSort is false, every other key is cleared first,
		/// so one sort key remains.
		/// </summary>
		private void sortListView(ListView listView, string sortName, bool isMultiSort) {
			// An empty list has nothing to sort, so its sort descriptions are left as they are.
			if (listView.Items == null || listView.Items.Count <= 0) {
				return;
			}

			var descriptions = listView.Items.SortDescriptions.Where(x => x.PropertyName == sortName);
			ListSortDirection direction = ListSortDirection.Descending;
			if (descriptions.Count() != 0) {
				direction = descriptions.First().Direction == ListSortDirection.Descending ? ListSortDirection.Ascending : ListSortDirection.Descending;
				listView.Items.SortDescriptions.Remove(descriptions.First());
			}
			if (!isMultiSort) {
				listView.Items.SortDescriptions.Clear();
			}
			listView.Items.SortDescriptions.Add(new SortDescription(sortName, direction));
		}
	}
}
