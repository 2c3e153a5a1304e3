/*
 * Shows a confirmation dialog for a floor-height or ceiling-height change that lists the affected
 * rooms, each checked by default, with its titles and messages chosen by the change type. The
 * rooms are taken from the cached room list that BM holds, and the window binds to itself. The
 * result is exposed through IsConfirmed, which records whether the yes button closed the window,
 * and through the rows' IsChange flags.
 */
using Belnedex.Brarerex.AcLoad7.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// CheckBulkChangeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CheckBulkChangeWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the two bindable options; SkipIfHeightIsEmpty starts true and
        /// EveryTimeShowMessage starts false.
        /// </summary>
        private bool _everyTimeShowMessage = false;
        private bool _skipIfHeightIsEmpty = true;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The caller's member name is filled in automatically, though both setters pass nameof
        /// explicitly.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public string WindowTitle { get; }
        public string MainMessage { get; }
        public string WarningMessage { get; }
        public string SupplementMessage { get; }

        public bool SkipIfHeightIsEmpty
        {
            get => _skipIfHeightIsEmpty;
            set { _skipIfHeightIsEmpty = value; NotifyPropertyChanged(nameof(SkipIfHeightIsEmpty)); }
        }
        public bool EveryTimeShowMessage
        {
            get => _everyTimeShowMessage;
            set { _everyTimeShowMessage = value; NotifyPropertyChanged(nameof(EveryTimeShowMessage)); }
        }

        public List<RoomDisplayItem> Rooms { get; }
        public bool IsConfirmed { get; private set; }
        /// <summary>
        /// This initializer runs before the constructor body, so the cached room data is already
        /// reachable when the constructor reads it.
        /// </summary>
        public BindManager BM { get; set; } = BindManager.Get();

        public CheckBulkChangeWindow(HeightChangeType changeType, IEnumerable<int> roomIds)
        {
            InitializeComponent();

            // キャッシュ済みの部屋データから対象室を取得
            var allRooms = BM.PageData.RoomRegist.Room.RoomItemSource.ToList();
            // Rows follow the cache's order, not the order of roomIds: for roomIds {5, 3, 9} with
            // only 3 and 5 cached, the rows are 3 then 5, and 9 is dropped.
            var targetRooms = allRooms.Where(r => roomIds.Contains(r.ID)).ToList();

            // 表示用データラッパー：各室にIsChangeフラグを追加
            Rooms = targetRooms.Select(r => new RoomDisplayItem
            {
                RoomId = r.ID,
                IsChange = true,   // デフォルトをすべてチェック済み
                Prefix = r.FloorName ?? "",
                RoomName = r.Name,
                Height = changeType == HeightChangeType.階高
                        ? $"{r.FloorHeight}"
                        : $"{r.CeilingHeight}"
            }).ToList();

            // Any change type other than these two leaves all four texts null, and the row builder
            // then shows ceiling height for it.
            switch (changeType)
            {
                case HeightChangeType.階高:
                    this.WindowTitle = "構造体(外壁)の高さ変更の確認";
                    this.MainMessage = "階高が変更されました。";
                    this.WarningMessage = "あわせて構造体(外壁)の高さを変更する室を選択してください。\n";
                    this.SupplementMessage = "※階高の変更にあわせて構造体(外壁)の高さを変更したくない場合は、\r\n[ホーム]メニュー[階高・天井高変更時に構造体高さもあわせて変更]のチェックを外してください。";
                    break;
                case HeightChangeType.天井高:
                    this.WindowTitle = "構造体(内壁、地中壁)の高さ変更の確認";
                    this.MainMessage = "天井高が変更されました。";
                    this.WarningMessage = "あわせて構造体(内壁、地中壁)の高さを変更する室を選択してください。\n";
                    this.SupplementMessage = "※天井高の変更にあわせて構造体(内壁、地中壁)の高さを変更したくない場合は、\r\n[ホーム]メニュー[階高・天井高変更時に構造体高さもあわせて変更]のチェックを外してください。";
                    break;
            }
            // The window binds to itself, and the texts and rooms are get-only with no change
            // notice, so the data context is set only after all of them are.
            this.DataContext = this;
        }

        /// <summary>
        /// IsConfirmed is set before Close so the value is already in place when the window closes.
        /// </summary>
        private void OnYes(object sender, RoutedEventArgs e)
        {
            IsConfirmed = true;
            Close();
        }

        /// <summary>
        /// Closing by the title bar also leaves IsConfirmed false, its default.
        /// </summary>
        private void OnNo(object sender, RoutedEventArgs e)
        {
            IsConfirmed = false;
            Close();
        }

        /// <summary>
        /// 区画選択リストに表示する行データ
        /// </summary>
        public class RoomDisplayItem
        {
            public int RoomId { get; set; }
            /// <summary>
            /// Starts true for every row, so each room is selected unless it is unchecked.
            /// </summary>
            public bool IsChange { get; set; }
            public string Prefix { get; set; }
            public string RoomName { get; set; }
            /// <summary>
            /// Holds the height already formatted as text.
            /// </summary>
            public string Height { get; set; }
        }
    }
}
