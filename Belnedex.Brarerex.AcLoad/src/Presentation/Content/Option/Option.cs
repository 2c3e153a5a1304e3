/*
 * Option is a SettingInfo that raises PropertyChanged for CurrentDocumentFolder. It keeps the nine
 * structure-name formats in StructureNameFormatItemsSource, one row per RowItem value. Each
 * name-format override reads or writes NameFormat on the row at its RowItem index, so the list
 * must hold a row for every index and in enum order. The constructor builds that list and fills in
 * the folder paths.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model.Entity;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.Option
{
    public class Option : SettingInfo, System.ComponentModel.INotifyPropertyChanged 
    {
        /// <summary>
        /// Values run from 0 to 8 in declaration order and are used directly as list indices.
        /// Reordering or inserting members changes which row each NameFormat property maps to.
        /// </summary>
        private enum RowItem
        {
            ひさし,
            窓ガラス,
            外壁,
            屋根,
            ピロティ床,
            内壁,
            天井_床,
            地中壁,
            土間床
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the caller's name when no argument is given;
        /// CurrentDocumentFolder passes its name explicitly.
        /// </summary>
        void notifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public override string CurrentDocumentFolder
        {
            get => base.CurrentDocumentFolder;
            set
            {
                // Assigning the same value raises no notification, which keeps bindings from
                // reacting to no-op sets.
                if (base.CurrentDocumentFolder == value)
                    return;
                base.CurrentDocumentFolder = value;
                notifyPropertyChanged("CurrentDocumentFolder");
            }
        }

        /// <summary>
        /// Both folder properties start empty and are filled by the constructor; neither raises
        /// PropertyChanged when reassigned.
        /// </summary>
        public string UserDataFolder { get; set; } = "";

        public string StructureImageFileFolder { get; set; } = "";

		/// <summary>
		/// 部材名称書式アイテムソース
		/// </summary>
		public List<StructureNameFormatDc> StructureNameFormatItemsSource { get; set; }

		/// <summary>
		/// Reads and writes go through the list rather than a backing field. For example, ひさし is 0,
		/// so this maps to the first row. Replacing the list with a shorter one makes this index
		/// fail.
		/// </summary>
		public override string GlassRoofNameFormat
		{
			get { return StructureNameFormatItemsSource[(int)RowItem.ひさし].NameFormat; }
			set { StructureNameFormatItemsSource[(int)RowItem.ひさし].NameFormat = value; }
		}

		public override string GlassNameFormat
		{
			get { return StructureNameFormatItemsSource[(int)RowItem.窓ガラス].NameFormat; }
			set { StructureNameFormatItemsSource[(int)RowItem.窓ガラス].NameFormat = value; }
		}

		public override string OuterNameFormat
		{
			get { return StructureNameFormatItemsSource[(int)RowItem.外壁].NameFormat; }
			set { StructureNameFormatItemsSource[(int)RowItem.外壁].NameFormat = value; }
		}

		public override string RoofNameFormat
		{
			get { return StructureNameFormatItemsSource[(int)RowItem.屋根].NameFormat; }
			set { StructureNameFormatItemsSource[(int)RowItem.屋根].NameFormat = value; }
		}

		public override string PilotiNameFormat
		{
			get { return StructureNameFormatItemsSource[(int)RowItem.ピロティ床].NameFormat; }
			set { StructureNameFormatItemsSource[(int)RowItem.ピロティ床].NameFormat = value; }
		}

		public override string InnerNameFormat
		{
			get { return StructureNameFormatItemsSource[(int)RowItem.内壁].NameFormat; }
			set { StructureNameFormatItemsSource[(int)RowItem.内壁].NameFormat = value; }
		}

		public override string CeilingOrFloorNameFormat
		{
			get { return StructureNameFormatItemsSource[(int)RowItem.天井_床].NameFormat; }
			set { StructureNameFormatItemsSource[(int)RowItem.天井_床].NameFormat = value; }
		}

		public override string GroundWallNameFormat
		{
			get { return StructureNameFormatItemsSource[(int)RowItem.地中壁].NameFormat; }
			set { StructureNameFormatItemsSource[(int)RowItem.地中壁].NameFormat = value; }
		}

		public override string GroundFloorNameFormat
		{
			get { return StructureNameFormatItemsSource[(int)RowItem.土間床].NameFormat; }
			set { StructureNameFormatItemsSource[(int)RowItem.土間床].NameFormat = value; }
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Option() : base()
		{
			// UserDataFolder comes straight from Constant, while the picture folder is the
			// application path combined with the material pictures subdirectory.
			UserDataFolder = Constant.AppUserDataPath;
			StructureImageFileFolder = System.IO.Path.Combine(Constant.AppPath, Constant.MaterialPicturesDirectory);

            //部材名称書式アイテムソースの作成
            this.StructureNameFormatItemsSource = new List<StructureNameFormatDc>();
			// Enum.GetValues returns members in ascending value order, so each Add puts row (int)e
			// at index (int)e. The indexer on the next lines relies on this.
			foreach (RowItem e in System.Enum.GetValues(typeof(RowItem)))
			{
				// Each row's StructureName is the enum member's name; for example, the 外壁 row
				// shows 外壁. 天井_床 instead takes its name from Constant.WallTypeName for
				// CeilingRaft.
				this.StructureNameFormatItemsSource.Add(new StructureNameFormatDc());
				//項目が「天井/床」なら部材IDから名称を得る
				if (e == RowItem.天井_床) this.StructureNameFormatItemsSource[(int)e].StructureName = Constant.WallTypeName(ComponentTypes.CeilingRaft);
				else this.StructureNameFormatItemsSource[(int)e].StructureName = System.Enum.GetName(typeof(RowItem), e);
			}
		}

	}

	/// <summary>
	/// 部材名称書式アイテムクラス
	/// </summary>
	public class StructureNameFormatDc
	{

		/// <summary>
		/// 部材名称
		/// </summary>
		public string StructureName { get; set; }

		/// <summary>
		/// 名称書式
		/// </summary>
		public string NameFormat { get; set; }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public StructureNameFormatDc()
		{
		}
	}
}
