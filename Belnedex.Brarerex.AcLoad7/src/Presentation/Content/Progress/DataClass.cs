/*
 * Builds the print-settings model that a print dialog binds to. The Print constructor reads the
 * current document and page data from BindManager once. It copies every named room into an
 * OutputRoomDc row and mirrors the zone tree into OutputZoneDc nodes. It also sets the Is* flags
 * that say which kinds of lists have data to print. After that, the selection counts and ID lists
 * are computed on each read from the IsChecked state of those rows and nodes. The printer name
 * sits in a static field, so it is shared by every Print instance.
 */
namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Progress {
	using Belnedex.CommonEntity;
	using static Belnedex.CommonEntity.Building;
	using Belnedex.Brarerex.AcLoad7.Model;
	using Belnedex.Brarerex.AcLoad7.Model.Entity;
	using Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure;
	using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;
	using Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Drawing.Printing;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;
	using static PresentationUtility;

	public class Print : INotifyPropertyChanged {
		/// <summary>
		/// Static, so the printer chosen in one Print instance is still set in the next; the
		/// constructor only fills it from the system default printer while it is null.
		/// </summary>
		public static string CurPrinterName;

		public event PropertyChangedEventHandler PropertyChanged;

		void notifyPropertyChanged([CallerMemberName]string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		public string PrinterName {
			get => CurPrinterName;
			set => CurPrinterName = value;
		}

		public bool PrintCover { get; set; }

		public bool PrintLoadCalcList { get; set; }

		public bool PrintAggregateList { get; set; }

		public bool PrintAngleList { get; set; }

		public bool PrintTempList { get; set; }

		public bool PrintSGList { get; set; }

		public bool PrintOuterStructureLoadList { get; set; }

		public bool PrintInnerStructureLoadList { get; set; }

		public bool PrintGlassLoadList { get; set; }

		public bool PrintRoomConditionList { get; set; }

		public bool PrintRoomDraftList { get; set; }

		public bool PrintStructureList { get; set; }

		public bool PrintSizeList { get; set; }

		public bool PrintLightingPowerList { get; set; }

		public bool PrintOtherHeatList { get; set; }

		public bool PrintCalcConditionList { get; set; }

		public bool PrintStructureAtRoomList { get; set; }

		public bool PrintMaterialList { get; set; }

		public bool PrintSubject { get; set; }

		bool selectOutputRoom;
		public bool SelectOutputRoom {
			get => this.selectOutputRoom;
			set {
				if (this.selectOutputRoom == value)
					return;
				this.selectOutputRoom = value;
				this.notifyPropertyChanged();
				// SelectRoomCount depends on this flag, so its change is raised too; toggling
				// IsChecked on a row does not raise SelectRoomCount from here.
				this.notifyPropertyChanged(nameof(this.SelectRoomCount));
			}
		}

		/// <summary>
		/// Counts Rooms, not OutputRooms, and gives 0 when Rooms is null.
		/// </summary>
		public int RoomCount => this.Rooms?.Count ?? 0;

		public int SelectRoomCount {
			get {
				if (this.SelectOutputRoom) {
					// Counts checked rows, e.g. 5 rows with 2 unchecked gives 3; with selection
					// off it is the full room count.
					return OutputRooms.Where(x => x.IsChecked).Count();
				} else {
					return this.RoomCount;
				}
			}
		}

		ObservableCollection<OutputRoomDc> outputRooms;
		public ObservableCollection<OutputRoomDc> OutputRooms {
			get => this.outputRooms;
			set {
				if (this.outputRooms == value)
					return;
				this.outputRooms = value;
				this.notifyPropertyChanged(nameof(this.SelectRoomCount));
			}
		}

		public List<int> OutputRoomIDs {
			get {
				// Gives null rather than a list while room selection is off.
				if (this.SelectOutputRoom) {
					return this.outputRooms.Where(x => x.IsChecked).Select(s => s.ID).ToList();
				} else {
					return null;
				}
			}
		}

		/// <summary>
		/// Unlike OutputRoomIDs this always returns a list: checked air-conditioned rows when
		/// selecting, otherwise every air-conditioned row.
		/// </summary>
		public List<int> OutputAirConditionRoomIDs {
			get {
				if (this.SelectOutputRoom) {
					return this.outputRooms.Where(x => x.IsChecked && x.IsAirCondition).Select(s => s.ID).ToList();
				} else {
					return this.outputRooms.Where(x => x.IsAirCondition).Select(s => s.ID).ToList();
				}
			}
		}

		bool selectOutputZone;
		public bool SelectOutputZone {
			get => this.selectOutputZone;
			set {
				if (this.selectOutputZone == value)
					return;
				this.selectOutputZone = value;
				this.notifyPropertyChanged();
				this.notifyPropertyChanged(nameof(this.SelectZoneCount));
			}
		}

		/// <summary>
		/// Passing null counts every node at every depth, not just the roots.
		/// </summary>
		public int ZoneCount => this.getOutputZoneCount(this.OutputZones, null);

		public int SelectZoneCount {
			get {
				if (SelectOutputZone) {
					// Counts checked nodes at any depth, so a checked child under an unchecked
					// parent still counts.
					return getOutputZoneCount(this.OutputZones, true);
				} else {
					return this.ZoneCount;
				}
			}
		}

		ObservableCollection<OutputZoneDc> outputZones;
		public ObservableCollection<OutputZoneDc> OutputZones {
			get => this.outputZones;
			set {
				if (this.outputZones == value)
					return;
				this.outputZones = value;
				this.notifyPropertyChanged(nameof(this.SelectZoneCount));
			}
		}

		/// <summary>
		/// Null while zone selection is off; see getOutputZoneIDs.
		/// </summary>
		public List<int> OutputZoneIDs => this.getOutputZoneIDs(this.outputZones);

		public List<OutputRoomDc> Rooms { get; set; }

		public OutputRoomDc IndoorRoom { get; set; }

		public bool IsRoom { get; set; }

		public bool IsAirConditionRoom { get; set; }

		public bool IsWRoof { get; set; }

		public bool IsGlass { get; set; }

		public bool IsInner { get; set; }

		public bool IsOuter { get; set; }

		public bool IsStructure { get; set; }

		public bool IsDraft { get; set; }

		/// <summary>
		/// Starts true, unlike the other flags, which start false.
		/// </summary>
		public bool IsPrintOutdoorAir { get; set; } = true;

		PrintDateType printDateType;
		public PrintDateType PrintDateType {
			get => this.printDateType;
			set {
				// Only a real change acts: the システム日付 case fills today's date and 印刷しない clears it,
				// while any other type keeps the year, month and day already stored. The three
				// part properties raise no events of their own, so they are raised here.
				if (this.printDateType != value) {
					switch (value) {
						case PrintDateType.システム日付:
							this.PrintYear = DateTime.Now.Year;
							this.PrintMonth = DateTime.Now.Month;
							this.PrintDay = DateTime.Now.Day;
							break;
						case PrintDateType.印刷しない:
							this.PrintYear = null;
							this.PrintMonth = null;
							this.PrintDay = null;
							break;
					}
					this.printDateType = value;
					this.notifyPropertyChanged(nameof(this.PrintYear));
					this.notifyPropertyChanged(nameof(this.PrintMonth));
					this.notifyPropertyChanged(nameof(this.PrintDay));
				}
			}
		}

		public int? PrintYear { get; set; }

		public int? PrintMonth { get; set; }

		public int? PrintDay { get; set; }

		int? topMargin;
		public int? TopMargin {
			get => this.topMargin;
			set {
				// Each margin setter passes the value through ValidateInt with bounds 0 and 99. It
				// raises a change even when the value is unchanged.
				this.topMargin = ValidateInt(value, 0, 99);
				this.notifyPropertyChanged();
			}
		}

		int? leftMargin;
		public int? LeftMargin {
			get => this.leftMargin;
			set {
				this.leftMargin = ValidateInt(value, 0, 99);
				this.notifyPropertyChanged();
			}
		}

		int? rightMargin;
		public int? RightMargin {
			get => this.rightMargin;
			set {
				this.rightMargin = ValidateInt(value, 0, 99);
				this.notifyPropertyChanged();
			}
		}

		int? bottomMargin;
		public int? BottomMargin {
			get => this.bottomMargin;
			set {
				this.bottomMargin = ValidateInt(value, 0, 99);
				this.notifyPropertyChanged();
			}
		}

		int? headerMargin;
		public int? HeaderMargin {
			get => this.headerMargin;
			set {
				this.headerMargin = ValidateInt(value, 0, 99);
				this.notifyPropertyChanged();
			}
		}

		int? footerMargin;
		public int? FooterMargin {
			get => this.footerMargin;
			set {
				this.footerMargin = ValidateInt(value, 0, 99);
				this.notifyPropertyChanged();
			}
		}

		public PrintUnitType PrintStructureListUnit { get; set; }

		/// <summary>
		/// Reads from BindManager, so the document and page data must be loaded before a Print is
		/// built.
		/// </summary>
		public Print() {
			var inDocData = BindManager.Get().DocData;
			var inPageData = BindManager.Get().PageData;

			if (PrinterName == null) {
				PrinterName = new PrintDocument().PrinterSettings.PrinterName;
			}

			this.Rooms = new List<OutputRoomDc>();
			// Rooms with a blank or whitespace name are left out, both from the list and from
			// every flag below.
			foreach (var room in inPageData.RoomRegist.Room.RoomItemSource.FindAll(x => !string.IsNullOrWhiteSpace(((RoomEntity)x).Name))) {
				this.Rooms.Add(new OutputRoomDc(room));

				this.IsRoom = true;
				// IsRoom is set by any named room, but the remaining flags are set only by
				// air-conditioned rooms.
				if (room.IsAirCondition) {
					this.IsAirConditionRoom = true;
					// Each check is guarded by its flag, so the Exists scan is skipped once an
					// earlier room has set it.
					if (!this.IsWRoof) {
						// A window roof or louver counts when either ID is nonzero on any
						// structure item.
						if (room.StructureItemsSource.Exists(x => x.WindowRoofID != 0 || x.LouverID != 0)) {
							this.IsWRoof = true;
						}
					}
					if (!this.IsGlass) {
						if (room.StructureItemsSource.Exists(x => x.StructureType == ComponentTypes.窓ガラス)) {
							this.IsGlass = true;
						}
					}
					if (!this.IsOuter) {
						if (room.StructureItemsSource.Exists(x => x.StructureType == ComponentTypes.外壁)) {
							this.IsOuter = true;
						}
					}
					// IsOuter is set by any of 外壁, 屋根 or ピロティ床.
					if (!this.IsOuter) {
						if (room.StructureItemsSource.Exists(x => x.StructureType == ComponentTypes.屋根)) {
							this.IsOuter = true;
						}
					}
					if (!this.IsOuter) {
						if (room.StructureItemsSource.Exists(x => x.StructureType == ComponentTypes.ピロティ床)) {
							this.IsOuter = true;
						}
					}
					// Glass alone also makes IsInner true, even in a room with no inner wall,
					// ceiling or door.
					if (!this.IsInner && this.IsGlass) {
						this.IsInner = true;
					}
					if (!this.IsInner) {
						if (room.StructureItemsSource.Exists(x => x.StructureType == ComponentTypes.内壁)) {
							this.IsInner = true;
						}
					}
					if (!this.IsInner) {
						if (room.StructureItemsSource.Exists(x => x.StructureType == ComponentTypes.単体天井)) {
							this.IsInner = true;
						}
					}
					if (!this.IsInner) {
						if (room.StructureItemsSource.Exists(x => x.StructureType == ComponentTypes.天井_床)) {
							this.IsInner = true;
						}
					}
					if (!this.IsInner) {
						if (room.StructureItemsSource.Exists(x => x.StructureType == ComponentTypes.ドア)) {
							this.IsInner = true;
						}
					}
					// Draft is flagged only for rooms whose sash draft category is 計算する and whose
					// summer or winter draft volume is above 0.
					if (room.DraftLoadSashCalcCategory == SashDraftCalcType.計算する) {
						if (!this.IsDraft && RoomDc.GetSashDraftVolume(room.ID, SeasonType.夏期) > 0) {
							this.IsDraft = true;
						}
						if (!this.IsDraft && RoomDc.GetSashDraftVolume(room.ID, SeasonType.冬期) > 0) {
							this.IsDraft = true;
						}
					}
				}
			}

			// IsStructure does not depend on rooms: it is true when any glass or structure name
			// list has an entry with a non-blank name.
			if (!this.IsStructure) {
				if (inPageData.GlassStructure.Glass.NameListItemSource.Exists(x => !string.IsNullOrWhiteSpace(((WallEntity)x).Name))) {
					this.IsStructure = true;
				}
			}
			if (!this.IsStructure) {
				if (inPageData.GlassStructure.Outer.NameListItemSource.Exists(x => !string.IsNullOrWhiteSpace(((WallEntity)x).Name))) {
					this.IsStructure = true;
				}
			}
			if (!this.IsStructure) {
				if (inPageData.GlassStructure.Roof.NameListItemSource.Exists(x => !string.IsNullOrWhiteSpace(((WallEntity)x).Name))) {
					this.IsStructure = true;
				}
			}
			if (!this.IsStructure) {
				if (inPageData.GlassStructure.Piloti.NameListItemSource.Exists(x => !string.IsNullOrWhiteSpace(((WallEntity)x).Name))) {
					this.IsStructure = true;
				}
			}
			if (!this.IsStructure) {
				if (inPageData.GlassStructure.Inner.NameListItemSource.Exists(x => !string.IsNullOrWhiteSpace(((WallEntity)x).Name))) {
					this.IsStructure = true;
				}
			}
			if (!this.IsStructure) {
				if (inPageData.GlassStructure.CeilingOrFloor.NameListItemSource.Exists(x => !string.IsNullOrWhiteSpace(((WallEntity)x).Name))) {
					this.IsStructure = true;
				}
			}
			if (!this.IsStructure) {
				if (inPageData.GlassStructure.GroundWall.NameListItemSource.Exists(x => !string.IsNullOrWhiteSpace(((WallEntity)x).Name))) {
					this.IsStructure = true;
				}
			}
			if (!this.IsStructure) {
				if (inPageData.GlassStructure.GroundFloor.NameListItemSource.Exists(x => !string.IsNullOrWhiteSpace(((WallEntity)x).Name))) {
					this.IsStructure = true;
				}
			}

			this.SelectOutputRoom = false;
			// The collection holds the same OutputRoomDc objects as Rooms, so checking a row here
			// also changes the matching Rooms entry.
			this.OutputRooms = new ObservableCollection<OutputRoomDc>(this.Rooms);
			this.SelectOutputZone = false;
			this.OutputZones = new ObservableCollection<OutputZoneDc>();
			var ztItemSource = inPageData.ZoneRegist.ZoneTree.ZtItemSource;
			// The zone tree is mirrored only when it has exactly one root; otherwise OutputZones
			// stays empty and both zone counts are 0.
			if (ztItemSource != null && ztItemSource.Count == 1) {
				this.OutputZones.Add(this.getOutputZone(ztItemSource[0]));
			}

			this.PrintSubject = inDocData.DocumentProperty.PrintSubjectPrintFlg;

			PrintDateType printDateType = inDocData.DocumentProperty.PrintDateKind;
			// The setter acts only when the value differs from the field's starting default. The
			// switch below therefore sets the date explicitly in every case.
			this.PrintDateType = printDateType;
			switch (printDateType) {
				case PrintDateType.システム日付:
					this.PrintYear = DateTime.Now.Year;
					this.PrintMonth = DateTime.Now.Month;
					this.PrintDay = DateTime.Now.Day;
					break;
				// Only the direct-entry type takes the stored year, month and day from the
				// document.
				case PrintDateType.直接入力:
					this.PrintYear = inDocData.DocumentProperty.PrintYear;
					this.PrintMonth = inDocData.DocumentProperty.PrintMonth;
					this.PrintDay = inDocData.DocumentProperty.PrintDay;
					break;
				default:
					this.PrintYear = null;
					this.PrintMonth = null;
					this.PrintDay = null;
					break;
			}
			// The stored margins go through the clamping setters, so out-of-range saved values are
			// not kept as they are.
			this.TopMargin = inDocData.DocumentProperty.PrintMarginTop;
			this.LeftMargin = inDocData.DocumentProperty.PrintMarginLeft;
			this.RightMargin = inDocData.DocumentProperty.PrintMarginRight;
			this.BottomMargin = inDocData.DocumentProperty.PrintMarginBottom;
			this.HeaderMargin = inDocData.DocumentProperty.PrintMarginHeader;
			this.FooterMargin = inDocData.DocumentProperty.PrintMarginFooter;
			this.PrintStructureListUnit = inDocData.DocumentProperty.PrintStructureListUnit;
		}

		/// <summary>
		/// Deep-copies a zone node and all of its descendants by recursion, so the copy has the
		/// same shape as the source tree.
		/// </summary>
		OutputZoneDc getOutputZone(ZoneTreeItemDc source) {
			var outputZone = new OutputZoneDc(source);
			if (source.Children != null) {
				foreach (var child in source.Children) {
					outputZone.Children.Add(this.getOutputZone(child));
				}
			}
			return outputZone;
		}

		/// <summary>
		/// With value null every node counts; otherwise only nodes whose IsChecked equals value
		/// count. For example, a checked root with two children, one of them unchecked, gives 3 for
		/// null and 2 for true.
		/// </summary>
		int getOutputZoneCount(ObservableCollection<OutputZoneDc> zones, bool? value = null) {
			var result = 0;
			foreach (var outputZone in zones) {
				if (value == null) {
					result++;
				} else if (outputZone.IsChecked == value.Value) {
					result++;
				}
				if (outputZone.Children != null) {
					if (outputZone.Children.Count > 0) {
						result += this.getOutputZoneCount(outputZone.Children, value);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Each recursive call checks SelectOutputZone again, so the whole result is null when
		/// selection is off.
		/// </summary>
		List<int> getOutputZoneIDs(ObservableCollection<OutputZoneDc> zones) {
			if (!this.SelectOutputZone) {
				return null;
			}
			var list = new List<int>();
			foreach (var outputZone in zones) {
				// IDs are added parent first, then each child's subtree in order: root 1 with
				// children 2 and 3, all checked, gives [1, 2, 3].
				if (outputZone.IsChecked) {
					list.Add(outputZone.ID);
				}
				if (outputZone.Children != null) {
					if (outputZone.Children.Count > 0) {
						list.AddRange(getOutputZoneIDs(outputZone.Children));
					}
				}
			}
			return list;
		}
	}

	public class OutputRoomDc : INotifyPropertyChanged {
		/// <summary>
		/// Rows start checked, so turning on room selection begins with every room selected.
		/// </summary>
		bool isChecked = true;

		public event PropertyChangedEventHandler PropertyChanged;

		void notifyPropertyChanged([CallerMemberName]string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		public bool IsChecked {
			get => this.isChecked;
			set {
				if (this.isChecked == value)
					return;
				this.isChecked = value;
				this.notifyPropertyChanged();
			}
		}

		public int ID { get; set; }

		public string Number { get; set; }

		public string Name { get; set; }

		public string FloorName { get; set; }

		public bool IsAirCondition { get; set; }

		public decimal? Area { get; set; }

		public OutputRoomDc() {
		}

		/// <summary>
		/// Name, Area and the air-condition flag come from the RoomEntity cast of the room; a null
		/// air-condition value becomes false.
		/// </summary>
		public OutputRoomDc(Model.Entity.Room room) {
			this.ID = room.ID;
			this.Number = room.Number;
			this.Name = ((RoomEntity)room).Name;
			this.FloorName = room.FloorName;
			this.Area = ((RoomEntity)room).Area;
			this.IsAirCondition = ((RoomEntity)room).C_IsAirCondition.GetValueOrDefault();
		}
	}

	/// <summary>
	/// A zone tree node for the print dialog; its checked and expanded state is kept separate from
	/// the source zone tree.
	/// </summary>
	public class OutputZoneDc : INotifyPropertyChanged {
		bool isChecked = true;

		public event PropertyChangedEventHandler PropertyChanged;

		void notifyPropertyChanged([CallerMemberName]string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		public bool IsChecked {
			get => this.isChecked;
			set {
				if (this.isChecked == value)
					return;
				this.isChecked = value;
				this.notifyPropertyChanged();
			}
		}

		/// <summary>
		/// Nodes start expanded, so the whole copied tree is visible when first shown.
		/// </summary>
		public bool IsExpanded { get; set; } = true;

		public bool IsSelected { get; set; }

		public bool IsOwner { get; set; }

		/// <summary>
		/// IsOwner takes priority over ExistRoom when choosing the icon; a node with neither shows
		/// the plain folder. The paths are relative to the view that uses them.
		/// </summary>
		public string IconSource {
			get {
				if (IsOwner) {
					return "../../Image/BmpIcon 16x16/Building_16.png";
				} else if (ExistRoom) {
					return "../../Image/BmpIcon 16x16/DataFolder_16.png";
				} else {
					return "../../Image/BmpIcon 16x16/Folder_16.png";
				}
			}
		}

		public int ID { get; set; }

		public string Name { get; set; }

		public bool ExistRoom { get; set; }

		public ObservableCollection<OutputZoneDc> Children { get; set; } = new ObservableCollection<OutputZoneDc>();

		public OutputZoneDc() {
		}

		public OutputZoneDc(ZoneTreeItemDc source) {
			this.IsOwner = source.IsOwner;
			this.ID = source.ID;
			this.Name = source.Name;
			// Any room at all makes this true; a null Rooms list counts as no rooms.
			this.ExistRoom = (source.Rooms != null) && (source.Rooms.Count > 0);
		}
	}
}
