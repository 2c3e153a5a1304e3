/*
 * Keeps the rows of the glass surface solar heat gain district table and the row chosen in the
 * view, with change notification for WPF bindings. Replacing either reference raises
 * PropertyChanged for that property only. When the window manager's status is Changing or
 * Selecting, the selection setter refuses a null, so a bound list that clears its selection during
 * those states leaves the stored row intact. A per-class static counter supplies sequential IDs.
 */
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.WPF;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Web.Script.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
    public class GlassSurfaceSolarHeatDistrictBindData : INotifyPropertyChanged
    {
        #region プロパティ変更通知
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers here always pass the property name as a literal, so the CallerMemberName default
        /// is not relied on.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region ID生成記憶用クラス変数
        /// <summary>
        /// The counter is static and scoped to this class, so all instances draw from one sequence
        /// that begins at 1000.
        /// </summary>
        private static int maxID = 1000;
        #endregion

        /// <summary>
        /// ID生成
        /// </summary>
        /// <returns></returns>
        static public int NewID()
        {
            // The value is returned before the increment: with maxID at 1200, this gives 1200 and
            // leaves 1201.
            return maxID++;
        }

        /// <summary>
        /// ID初期化（仮設用へ）
        /// </summary>
        /// <param name="id"></param>
        static public void InitID(int id = 1000)
        {
            // The default argument restores the starting value of 1000.
            maxID = id;
        }

        #region ガラス面日射取得地域テーブル
        ObservableCollection<GlassSurfaceSolarHeatDistrict> glassSurfaceSolarHeatDistrictItemsSource { get; set; }
        /// <summary>
        /// プロパティ ガラス面日射取得地域テーブル 取得/設定
        /// </summary>
        [DataMember]
        public ObservableCollection<GlassSurfaceSolarHeatDistrict> GlassSurfaceSolarHeatDistrictItemsSource
        {
            get
            {
                return this.glassSurfaceSolarHeatDistrictItemsSource;
            }
            set
            {
                // Identical references are skipped, so a repeated assignment of the same
                // collection triggers no update.
                if (value != this.glassSurfaceSolarHeatDistrictItemsSource)
                {
                    this.glassSurfaceSolarHeatDistrictItemsSource = value;
                    NotifyPropertyChanged("GlassSurfaceSolarHeatDistrictItemsSource");
                }
            }
        }
        GlassSurfaceSolarHeatDistrict glassSurfaceSolarHeatDistrictSelectedItem { get; set; }
        /// <summary>
        /// プロパティ ガラス面日射取得地域テーブル（選択） 取得/設定
        /// </summary>
        [DataMember]
        public GlassSurfaceSolarHeatDistrict GlassSurfaceSolarHeatDistrictSelectedItem
        {
            get
            {
                return this.glassSurfaceSolarHeatDistrictSelectedItem;
            }
            set
            {
                if (value != this.glassSurfaceSolarHeatDistrictSelectedItem)
                {
                    if (value == null)
                    {
                        // A null is ignored in these two window states without raising
                        // PropertyChanged; outside them, a null clears the selection and is
                        // announced.
                        if (WM.Status == WindowStatus.Changing || WM.Status == WindowStatus.Selecting) return;
                    }
                    this.glassSurfaceSolarHeatDistrictSelectedItem = value;
                    NotifyPropertyChanged("GlassSurfaceSolarHeatDistrictSelectedItem");
                }
            }
        }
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
