/*
 * Window that hosts a TextInput view model. The constructor applies the maximum length and the
 * enabled state to the text box. On the first Loaded with a DataContext, it takes the view model,
 * copies its title, and supplies the close callbacks: confirm sets DialogResult, cancel calls
 * Close. From then on, the view model's IsEnabled follows whether the text is non-blank. A
 * property-change notification named "this" rebinds the whole DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Import{
    /// <summary>
    ///  テキスト入力画面
    /// </summary>
    public partial class TextInputView : Window{

        /// <summary>
        /// リセットプロパティー
        /// </summary>
        public const string BindResetPropertyName = "this";

        #region フィールド
        // テキスト入力VM
        private TextInput vm;

        #endregion
            
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="maxLength">入力最大文字数</param>
        /// <param name="isEnabled">入力可能にするか</param>
        public TextInputView(int maxLength = 255, bool isEnabled = true) {
            // コンポーネントの初期化
            this.InitializeComponent();

            // 入力最大文字数を設定
            this.txtName.MaxLength = maxLength;

            // 入力可能にするか設定
            this.txtName.IsEnabled = isEnabled; 
        }
        #endregion
        
            #region イベント
        
        /// <summary>
        /// ロードイベント
        /// </summary>
        /// <param name="sender">イベント発行オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void this_Loaded(object sender, RoutedEventArgs e) {

            // Wiring happens once. A later Loaded reuses the stored view model, and a DataContext
            // that is not a TextInput makes the cast throw.
            if (this.vm == null && this.DataContext != null) {
                this.vm = (TextInput)this.DataContext;

                this.vm.PropertyChanged += this.vm_PropertyChanged;

                this.Title = this.vm.Title;

                // コールバックにウィンドウアクションのハンドラを設定
                
                // 入力Enterイベント
                this.vm.EnterCloseViewHandler = () => {
                    // On a window shown with ShowDialog this closes it and reports true to the
                    // caller.
                    this.DialogResult = true;
                };

                // 閉じるイベント
                this.vm.CloseViewHandler = () => {
                    this.Close();
                };
            }

            // OKボタン活性状態を設定
            this.vm.IsEnabled = !string.IsNullOrWhiteSpace(this.txtName.Text);  // テキストボックススペースは切る

            // 活性している時だけフォーカスをつける
            if (this.txtName.IsEnabled) {
                // A disabled text box cannot take focus, so focus is set only when input is
                // allowed.
                this.txtName.Focus();
            }
            
        }
        /// <summary>
        /// プロパティ変更通知ハンドラ
        /// </summary>
        /// <param name="sender">イベント発行オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // コンテンツ通知
            if (e.PropertyName == BindResetPropertyName) {
                // Setting DataContext to null and back forces every binding to re-read the view
                // model.
                var dataContext = this.DataContext;
                this.DataContext = null;
                this.DataContext = dataContext;
            }
        }
    
        /// <summary>
        /// テキストボックスのテキスト変更
        /// </summary>
        /// <param name="sender">イベント発行オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void TxtName_TextChanged(object sender, TextChangedEventArgs e) {
            // 空白化の場合Okボタン非活性状態となる
            // テキストボックススペースは切る
            if (this.vm != null)
                this.vm.IsEnabled = !string.IsNullOrWhiteSpace(this.txtName.Text);
        }
        #endregion

        /// <summary>
        /// テキストボックスにフォーカスすると、テキストをすべて選択状態にし上書きしやすくする
        /// </summary>
        private void TxtName_GotFocus(object sender, RoutedEventArgs e) {
            // Only focus events whose source is a TextBox are handled.
            if (!(e.Source is TextBox textBox)) return;

            // Selecting all lets the user replace the initial text by typing.
            textBox.SelectAll();
        }
    }
}
