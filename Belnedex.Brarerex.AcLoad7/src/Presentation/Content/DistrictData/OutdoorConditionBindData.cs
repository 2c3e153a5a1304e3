/*
 * Presents the outdoor condition rows and the selected row to WPF bindings, notifying listeners
 * whenever a different collection or row object is assigned. Selection changes to null are vetoed
 * while the shared window manager is Changing or Selecting, so the prior selection persists
 * through those phases. Static helpers give this class its own sequential ID source.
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
    public class OutdoorConditionBindData : INotifyPropertyChanged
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
        /// All OutdoorConditionBindData instances share this counter; the other bind data classes
        /// do not.
        /// </summary>
        private static int maxID = 1000;
        #endregion

        /// <summary>
        /// ID生成
        /// </summary>
        /// <returns></returns>
        static public int NewID()
        {
            // Each call returns the current value and then increments it, so the first two calls
            // after a reset return 1000 and 1001.
            return maxID++;
        }

        /// <summary>
        /// ID初期化（仮設用へ）
        /// </summary>
        /// <param name="id"></param>
        static public void InitID(int id = 1000)
        {
            // After InitID(id), the next NewID returns id; the argument defaults to 1000.
            maxID = id;
        }

        #region 屋外環境条件
        ObservableCollection<OutdoorCondition> outdoorConditionItemsSource { get; set; }
        /// <summary>
        /// プロパティ 屋外環境条件 取得/設定
        /// </summary>
        [DataMember]
        public ObservableCollection<OutdoorCondition> OutdoorConditionItemsSource
        {
            get
            {
                return this.outdoorConditionItemsSource;
            }
            set
            {
                // The comparison is by reference: mutating the existing collection does not pass
                // through here, because ObservableCollection raises its own change events.
                if (value != this.outdoorConditionItemsSource)
                {
                    this.outdoorConditionItemsSource = value;
                    NotifyPropertyChanged("OutdoorConditionItemsSource");
                }
            }
        }
        OutdoorCondition outdoorConditionSelectedItem { get; set; }
        /// <summary>
        /// プロパティ 屋外環境条件（選択） 取得/設定
        /// </summary>
        [DataMember]
        public OutdoorCondition OutdoorConditionSelectedItem
        {
            get
            {
                return this.outdoorConditionSelectedItem;
            }
            set
            {
                if (value != this.outdoorConditionSelectedItem)
                {
                    if (value == null)
                    {
                        // WM calls AppWindowManager.Get on every read. A null seen during Changing
                        // or Selecting returns early and keeps the previous row.
                        if (WM.Status == WindowStatus.Changing || WM.Status == WindowStatus.Selecting) return;
                    }
                    this.outdoorConditionSelectedItem = value;
                    NotifyPropertyChanged("OutdoorConditionSelectedItem");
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
