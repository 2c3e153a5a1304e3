/*
 * Binds the equivalent temperature difference (ETD) district rows, the selected row and a room
 * temperature choice to a WPF view. The room temperature list is built lazily by wrapping each
 * ETDRoomTempType value in an EnumValueNameDc, which supplies its display text. The choice itself
 * is stored as a bare enum in roomTemp. SelectedRoomTemp maps that enum back to its wrapper in the
 * list, and IsTemp26 and IsTemp28 derive from that mapping. As in the sibling classes, the row
 * selection is protected against a null arriving during Changing or Selecting, and a static
 * counter issues IDs.
 */
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure;
using AlriDex.WPF;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Web.Script.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
    public class EtdDistrictBindData : INotifyPropertyChanged
    {
        #region プロパティ変更通知
        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region ID生成記憶用クラス変数
        /// <summary>
        /// This counter belongs to this class alone and is shared by all of its instances.
        /// </summary>
        private static int maxID = 1000;
        #endregion

        /// <summary>
        /// ID生成
        /// </summary>
        /// <returns></returns>
        static public int NewID()
        {
            // Hands out the current value and then increments it: 1000 first, then 1001.
            return maxID++;
        }

        /// <summary>
        /// ID初期化（仮設用へ）
        /// </summary>
        /// <param name="id"></param>
        static public void InitID(int id = 1000)
        {
            // Moves the counter, so the next NewID returns exactly id.
            maxID = id;
        }

        #region 等価温度差
        ObservableCollection<EtdDistrict> etdDistrictItemsSource { get; set; }
        /// <summary>
        /// プロパティ 等価温度差 取得/設定
        /// </summary>
        [DataMember]
        public ObservableCollection<EtdDistrict> EtdDistrictItemsSource
        {
            get
            {
                return this.etdDistrictItemsSource;
            }
            set
            {
                // The setter only notifies when a different collection object is assigned.
                if (value != this.etdDistrictItemsSource)
                {
                    this.etdDistrictItemsSource = value;
                    NotifyPropertyChanged("EtdDistrictItemsSource");
                }
            }
        }
        EtdDistrict etdDistrictSelectedItem { get; set; }
        /// <summary>
        /// プロパティ 等価温度差（選択） 取得/設定
        /// </summary>
        [DataMember]
        public EtdDistrict EtdDistrictSelectedItem
        {
            get
            {
                return this.etdDistrictSelectedItem;
            }
            set
            {
                if (value != this.etdDistrictSelectedItem)
                {
                    if (value == null)
                    {
                        // If the window status is Changing or Selecting, a null is dropped and the
                        // earlier row stays selected.
                        if (WM.Status == WindowStatus.Changing || WM.Status == WindowStatus.Selecting) return;
                    }
                    this.etdDistrictSelectedItem = value;
                    NotifyPropertyChanged("EtdDistrictSelectedItem");
                }
            }
        }
        /// <summary>
        /// The backing field starts as null until the getter first fills it.
        /// </summary>
        ObservableCollection<EnumValueNameDc<ETDRoomTempType>> roomTempItemsSource;
        [ScriptIgnore]
        [IgnoreDataMember]
        public ObservableCollection<EnumValueNameDc<ETDRoomTempType>> RoomTempItemsSource
        {
            get
            {
                // On first read, one wrapper is created for each value, in the order
                // Enum.GetValues returns. A replacement list given to the setter is kept as is and
                // is not rebuilt.
                if (roomTempItemsSource == null)
                {
                    roomTempItemsSource = new ObservableCollection<EnumValueNameDc<ETDRoomTempType>>();
                    foreach (ETDRoomTempType val in Enum.GetValues(typeof(ETDRoomTempType)))
                    {
                        roomTempItemsSource.Add(new EnumValueNameDc<ETDRoomTempType>() { Value = val });
                    }
                }
                return roomTempItemsSource;
            }
            set
            {
                if (value != this.roomTempItemsSource)
                {
                    this.roomTempItemsSource = value;
                    NotifyPropertyChanged("RoomTempItemsSource");
                }
            }
        }
        /// <summary>
        /// The choice is held as an enum, so it starts at the type's default value (0) until
        /// SelectedRoomTemp is set.
        /// </summary>
        ETDRoomTempType roomTemp;

        /// <summary>
        /// プロパティ SelectedRoomTemp 取得/設定
        /// </summary>
        public EnumValueNameDc<ETDRoomTempType> SelectedRoomTemp
        {
            get
            {
                // The wrapper is found by comparing enum values. It yields null when the current
                // list holds no wrapper for roomTemp, for example after a replacement list lacks
                // that value.
                return RoomTempItemsSource.FirstOrDefault(x => x.Value == roomTemp);
            }
            set
            {
                // value must be non-null, because its Value is read first. Choosing a different
                // wrapper that carries the same enum value stores nothing and raises nothing.
                if (roomTemp != value.Value)
                {
                    roomTemp = value.Value;
                    NotifyPropertyChanged("SelectedRoomTemp");
                    // The two flags are computed from roomTemp, so they are re-announced together
                    // with the selection.
                    NotifyPropertyChanged("IsTemp26");
                    NotifyPropertyChanged("IsTemp28");
                }
            }
        }

        /// <summary>
        /// Both flags go through the SelectedRoomTemp lookup, so they need the list to contain a
        /// wrapper for the current roomTemp.
        /// </summary>
        public bool IsTemp26 => SelectedRoomTemp.Value == ETDRoomTempType.室温26;
        public bool IsTemp28 => SelectedRoomTemp.Value == ETDRoomTempType.室温28;
        #endregion

        #region 表示制御に関する要素
        /// <summary>
        /// プロパティ ウインドウ状態遷移管理 取得/設定
        /// </summary>
        [ScriptIgnore]
        [IgnoreDataMember]
        public AppWindowManager WM => AppWindowManager.Get("");

        #endregion


    }
}
