/*
 * View model for a one-line text entry dialog. Title falls back to a default when the given title
 * is blank. Name carries the initial and edited text. IsEnabled gates the OK command. Both
 * commands act only through callbacks that the view assigns later, so before that assignment they
 * do nothing.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Belnedex.Brarerex.AcLoad7.Common;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Import{/// <summary>
                                                                          ///  テキスト入力画面
                                                                          /// </summary>
    public class TextInput : INotifyPropertyChanged{

        #region プロパティ

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title { get; private set; } = DefaultTitle;

        #endregion

        #region フィールド

        /// <summary>
        /// Used by the Title initializer. The constructor replaces it only with a non-blank title.
        /// </summary>
        private const string DefaultTitle = "テキスト入力";

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="title">入力ウィンドウタイトル</param>
        /// <param name="name">初期入力値</param>
        public TextInput(string title, string name) {
            // 入力ウィンドウタイトルを設定
            if (!string.IsNullOrWhiteSpace(title))
                this.Title = title;

            // 初期入力値を設定
            this.Name = name;

            // OKコマンドの初期化
            this.OkCommand = new DelegateCommand(this.OkCanExecute, this.OkExecute);
            
            // キャンセルコマンドの初期化
            this.CancelCommand = new DelegateCommand(
                () => true,
                () => {
                    // 閉じるイベントを実行する
                    this.CloseView(); 
            });

        }
        #endregion

        #region メソッド
            /// <summary>
        /// プロパティチェンジャー
        /// </summary>
        /// <param name="name">システム名</param>
        protected void OnPropertyChanged(string name){
            // A view that rebinds on the name "this" can be refreshed by calling this with that
            // name.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Enterが押された場合の処理
        /// </summary>
        private void OkExecute() => this.EnterCloseView();

        /// <summary>
        /// IsEnabled
        /// </summary>
        /// <returns></returns>
        private bool OkCanExecute() => this.IsEnabled;

        /// <summary>
        /// Enter、ダブルクリック等の確定要求の場合に呼ばれます。
        /// ウィンドウを閉じるコールバックを呼ぶ
        /// </summary>
        protected void EnterCloseView() {
            // With no handler assigned, confirming does nothing.
            if (this.EnterCloseViewHandler != null)
                this.EnterCloseViewHandler();
        }

        /// <summary>
        /// Canelボタンが押された場合に呼ばれます。
        /// ウィンドウを閉じるコールバックを呼ぶ
        /// </summary>
        protected void CloseView() {
            // With no handler assigned, cancelling does nothing.
            if (this.CloseViewHandler != null)
                this.CloseViewHandler();
        }

        #endregion

        #region イベント

        /// <summary>
        /// プロパティ変更アラートイベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region コールバックハンドラ

        /// <summary>
        /// ウィンドウを閉じるコールバック
        /// </summary>
        public System.Action CloseViewHandler { protected get; set; }

        /// <summary>
        /// ウィンドウを閉じるコールバック
        /// </summary>
        public System.Action EnterCloseViewHandler { protected get; set; }

        #endregion

        #region プロパティ

        /// <summary>
        /// 入力テキスト
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Ok ボタンの活性化状態
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Okボタンに紐づくコマンド
        /// </summary>
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// Cancelボタンに紐づくコマンド
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        #endregion

    }
}
