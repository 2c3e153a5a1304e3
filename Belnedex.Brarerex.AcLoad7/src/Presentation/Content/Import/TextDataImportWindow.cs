/*
 * Window that shows a text file's rows in a FlexGrid and lets each column be assigned to an item
 * through combo boxes in the header cells. A TextDataImport view model, built from the two paths,
 * does the reading. This window reacts to the view model's notifications by rebuilding columns,
 * updating the header row count, or rebinding the preset combo. Loading triggers ReadFile. The
 * view model's RequestClose ends the dialog. Column widths are refitted after a grid rebuild and
 * after a preset change.
 */
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.WPF;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Import{
    /// <summary>
    /// TextDataImportWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class TextDataImportWindow : Window{


		#region プロパティ

		/// <summary>
		/// ビューモデルを取得
		/// </summary>
		private TextDataImport vm { get; }

		// セルファクトリ
		private CustomCellFactory _factory;

		#endregion

        #region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TextDataImportWindow(string filePath, string tempFilePath) {
			this.InitializeComponent();
			// The view model is created after InitializeComponent so the grid and combo exist when
			// its notifications arrive.
			this.vm = new TextDataImport(filePath, tempFilePath);
			this.vm.PropertyChanged += this.vm_PropertyChanged;
			this.DataContext = this.vm;
			this.vm.RequestClose += this.vm_RequestClose;

			// Header combo changes forward the column index and the chosen value's text to the
			// view model. HeaderCount starts from the view model's current selection.
			this._factory = new CustomCellFactory() {
				OnHeaderComboChanged = (row, col, value) => {
					// 選択項目に対応するアイテム項目を格納する
					this.vm.ChangeBrarerexItem(col, value.ToString());
				},
				HeaderCount = this.vm.SelectedHeaderRowCount.ToInt()
			};
			this.flexGrid.CellFactory = this._factory;
		}
		#endregion

		#region イベントプロキシ
		private void this_Loaded(object sender, RoutedEventArgs e){
			// 読み込み
			this.vm.ReadFile();

			// イベント登録
			this.presetCombo.SelectionChanged -= this.PresetCombo_SelectionChanged;
			this.presetCombo.SelectionChanged += this.PresetCombo_SelectionChanged;
		}

		/// <summary>
		/// プリセットのコンボボックスで変更イベント発生
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PresetCombo_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			this.changeGridColomnWidth();
		}
        #endregion
		
		#region イベント
		/// <summary>
		/// 画面クローズ依頼通知ハンドラ
		/// </summary>
		/// <param name="sender">イベント発行オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void vm_RequestClose(object sender, System.EventArgs e){
			// Setting DialogResult throws when the window was not shown with ShowDialog, so the
			// catch falls back to a plain Close.
			try{
				this.DialogResult = true;
			}
			catch {
				this.Close();
			}
		}

        #endregion
        private void this_Unloaded(object sender, RoutedEventArgs e){
			
		}

        protected override void OnSourceInitialized(System.EventArgs e){
			base.OnSourceInitialized(e);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e){
            base.OnClosing(e);
        }

		/// <summary>
		/// プロパティ変更通知ハンドラ
		/// </summary>
		/// <param name="sender">イベント発行オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			// リスト変更通知
			if (e.PropertyName == "ReadItemList") {
				// グリッドの更新
				this.UpdateGrid();
			}

			// ヘッダー行数変更通知
			if (e.PropertyName == "SelectedHeaderRowCount") {
				// The cell factory draws header rows by count, so the grid is invalidated to
				// redraw with the new value.
				this._factory.HeaderCount = this.vm.SelectedHeaderRowCount.ToInt();
				this.flexGrid.Invalidate();
			}
			// コンテンツ通知
			if (e.PropertyName == "ChangePreset") {
				// ComboBox のコンテンツを再取得するために同じデータを再セット
				var comboDataContext = this.presetCombo.DataContext;
				// Clearing and restoring DataContext forces every binding on the combo to re-read
				// its source.
				this.presetCombo.DataContext = null;
				this.presetCombo.DataContext = comboDataContext;
			}
		}
		/// <summary>
		/// グリッドの更新
		/// </summary>
		private void UpdateGrid() {
			// 行がなければ中止
			if (this.flexGrid.Rows.Count == 0) return;

			// 行ヘッダーにカラムを整える
			var rowHeaders = this.flexGrid.RowHeaders;
			// The row-header area is rebuilt as a single fixed, centered column 90 units wide that
			// cannot be resized.
			rowHeaders.Columns.Clear();
			rowHeaders.Columns.Add(new Column());
			rowHeaders.Columns[0].Width = new GridLength(90);
			rowHeaders.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
			rowHeaders.Columns[0].AllowResizing = false;
			
			this.flexGrid.Columns.Clear();

			// The column count comes from the first read item. This relies on the grid having rows
			// only when ReadItemList is non-empty.
			var colCount = this.vm.ReadItemList[0].Values.Count;
			for (var i = 0; i < colCount; i++){
				// Headers are one-based, so three values give columns "1", "2" and "3".
				this.flexGrid.Columns.Add(new Column {
					Header = $"{i + 1}"
				});
			}
			this.changeGridColomnWidth();

		}

		/// <summary>
		/// グリッドのカラムのサイズ変更
		/// </summary>
		private void changeGridColomnWidth() {
			if (this.flexGrid.Rows.Count == 0) return;
			// Only the first row's data item is used. If it is not a Room, nothing is resized.
			var room = this.flexGrid.Rows[0].DataItem as TextDataImport.Room;
			if (room == null) return;

			for (var i = 0; i < this.flexGrid.Columns.Count; i++) {
				// Row 0 is filled from the first room's values, so Values must have at least as
				// many entries as the grid has columns.
				this.flexGrid[0, i] = room.Values[i];
			}
			// Every column, from the first to the last, is auto-sized.
			this.flexGrid.AutoSizeColumns(0, this.flexGrid.Columns.Count - 1, 0);
		}
    }
}
