/*
 * Exposes the list of design districts and the currently chosen district to WPF bindings through
 * INotifyPropertyChanged. The list and the selection are each stored by reference and announced
 * only when a different object is assigned. A null selection is ignored while the shared window
 * manager reports Changing or Selecting, so the chosen district survives those transitions.
 * Separate static methods issue and reset sequential IDs.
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
    public class DesignDistrictBindData : INotifyPropertyChanged
    {
        #region プロパティ変更通知
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every call passes its name explicitly, so each string must match its property's name
        /// exactly for bindings to refresh.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region ID生成記憶用クラス変数
        /// <summary>
        /// This field is static, so one sequence serves every DesignDistrictBindData; it starts at
        /// 1000 until InitID changes it.
        /// </summary>
        private static int maxID = 1000;
        #endregion

        /// <summary>
        /// ID生成
        /// </summary>
        /// <returns></returns>
        static public int NewID()
        {
            // Post-increment: if maxID is 1000, this returns 1000 and leaves 1001 for the next
            // caller.
            return maxID++;
        }

        /// <summary>
        /// ID初期化（仮設用へ）
        /// </summary>
        /// <param name="id"></param>
        static public void InitID(int id = 1000)
        {
            // Calling this with no argument restarts the sequence at 1000.
            maxID = id;
        }

        #region 設計地域
        ObservableCollection<DesignDistrict> designDistrictItemsSource { get; set; }
        /// <summary>
        /// プロパティ 設計地域 取得/設定
        /// </summary>
        [DataMember]
        public ObservableCollection<DesignDistrict> DesignDistrictItemsSource
        {
            get
            {
                return this.designDistrictItemsSource;
            }
            set
            {
                // Assigning the collection already held is a no-op, so no redundant
                // PropertyChanged reaches the view.
                if (value != this.designDistrictItemsSource)
                {
                    this.designDistrictItemsSource = value;
                    NotifyPropertyChanged("DesignDistrictItemsSource");
                }
            }
        }
        DesignDistrict designDistrictSelectedItem { get; set; }
        /// <summary>
        /// プロパティ 設計地域（選択） 取得/設定
        /// </summary>
        [DataMember]
        public DesignDistrict DesignDistrictSelectedItem
        {
            get
            {
                return this.designDistrictSelectedItem;
            }
            set
            {
                if (value != this.designDistrictSelectedItem)
                {
                    if (value == null)
                    {
                        // WM is fetched through AppWindowManager.Get on each access. While its
                        // status is Changing or Selecting, a null is rejected here before anything
                        // is stored.
                        if (WM.Status == WindowStatus.Changing || WM.Status == WindowStatus.Selecting) return;
                    }
                    this.designDistrictSelectedItem = value;
                    NotifyPropertyChanged("DesignDistrictSelectedItem");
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
