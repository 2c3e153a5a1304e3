/*
 * Runs a modal Windows Forms wizard with two jobs: registering a license ID entered for this
 * machine's install ID, or moving an active term license to another computer by producing a
 * license ID for that computer's install ID. Seven page panels share one area of the form. SetPage
 * is the only transition routine; the Back and Next buttons call it, and the constructor calls it
 * once. It picks the target page, records history in pageIndexStack, fills that page's fields,
 * then sets the titles and button states. All checks and stored values go through the License
 * instance passed in, and returnValue decides whether closing yields DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.ComponentModel;

namespace Belnedex.LicenseObjects
{
	public class LicenseWizard : System.Windows.Forms.Form
	{
		/// <summary>
		/// Makes the checks in LicenseWizard_Activated run only on the first activation, not each
		/// time the form regains focus.
		/// </summary>
		protected bool initActive = true;
		//インスタンスが渡される
		protected License license;
		//処理戻り値
		protected bool returnValue = false;
		//現在のページ番号
		protected PageIndexes pageIndex = PageIndexes.start;
		//ページ番号履歴スタック(戻る用)
		protected Dictionary<int, PageIndexes> pageIndexStack = new Dictionary<int, PageIndexes>();
		//ライセンスID入力エラー回数
		protected int licenseIDErrorCount = 0;
		//インストールID
		protected string installID = "";
		//インストールIDの取得状態
		protected InstallStatus installStatus = InstallStatus.NonInstallID;
		//移動先インストールID
		protected string otherInstallID = "";
		//移動先ライセンスID
		protected string otherLicenseID = "";
		//ライセンス状態情報
		protected LicenseState licenseState;

		//ページ番号定数
		protected enum PageIndexes
		{
			/// <summary>
			/// start and ようこそ share the value 1, and end and 移動先コンピュータのライセンスID確認 share 7, so a
			/// switch can use only one name from each pair; the loops walk 1 through 7 as
			/// consecutive page numbers.
			/// </summary>
			start					= 1,
			ようこそ				= 1,
			ライセンスの新規設定_更新1	= 2,
			ライセンスの新規設定_更新2	= 3,
			ライセンスの新規設定_更新完了= 4,
			ライセンスを他のコンピュータに移動= 5,
			移動先コンピュータのライセンスID作成= 6,
			移動先コンピュータのライセンスID確認= 7,
			end					= 7,
			/// <summary>
			/// Never assigned to pageIndex here; GetPagePanel has no case for it and returns null.
			/// </summary>
			閉じる				= -1
		}

		/// <summary>
		/// Owns licenseImageList through the ImageList(IContainer) constructor, so Dispose releases
		/// it with the form.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel titlePanel;
		private System.Windows.Forms.Label summaryLabel;
		private System.Windows.Forms.Label titleLabel;
		private System.Windows.Forms.Label iconLabel;
		private System.Windows.Forms.Panel page1Panel;
		private System.Windows.Forms.Label message1Label;
		private System.Windows.Forms.RadioButton licenseType2RadioButton;
		private System.Windows.Forms.RadioButton licenseType1RadioButton;
		private System.Windows.Forms.Panel page2Panel;
		private System.Windows.Forms.Label message2Label;
		private System.Windows.Forms.Button backButton;
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label licenseInfoImageLabel;
		private System.Windows.Forms.RadioButton licenseType3RadioButton;
		private System.Windows.Forms.Label licenseInfoMessageLabel;
		private System.Windows.Forms.Panel page3Panel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.LinkLabel URLLinkLabel;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox installIDTextBox;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.TextBox licenseIDTextBox;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Panel page4Panel;
		private System.Windows.Forms.Label message4Label;
		private System.Windows.Forms.Label licenseExpiresImageLabel;
		private System.Windows.Forms.Label licenseExpiresMessageLabel;
		private System.Windows.Forms.Panel page5Panel;
		private System.Windows.Forms.Label message5Label;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.TextBox otherInstallIDTextBox;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label otherInstallIDMessageLabel;
		private System.Windows.Forms.Panel page6Panel;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.TextBox otherInstallID2TextBox;
		private System.Windows.Forms.Label message6Label;
		private System.Windows.Forms.Panel page7Panel;
		private System.Windows.Forms.Label message7Label;
		private System.Windows.Forms.TextBox otherLicenseIDConfirmTextBox;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label message72Label;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox otherInstallIDConfirmTextBox;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox installIDConfirmTextBox;
		private System.Windows.Forms.ImageList licenseImageList;
		/// <summary>
		/// Its width is the reference for the form's client width and right-hand margin in the
		/// constructor.
		/// </summary>
		private System.Windows.Forms.Label lineLable;
		private Label label9;

		/// <summary>
		/// Needs a License instance, because the body reads license.LicenseID and calls
		/// GetLicenseState before the form is shown.
		/// </summary>
		public LicenseWizard(License license)
		{
			//
			// デザイナー サポートに必要です。
			//
			InitializeComponent();

			//メンバ変数の初期化
			this.license = license;

			//初期サイズ
			this.SetBounds(0, 0, 320 , 200);
			//ページ用パネルサイズ
			this.Width = this.Width - this.ClientSize.Width + this.lineLable.Width;
			// Client height becomes the bottom of cancelButton plus a margin equal to the gap
			// between cancelButton and the right end of lineLable; with the designer values that
			// is 344 + 20 + (600 − (504 + 88)) = 372, and the client width is lineLable's 600.
			this.Height = this.Height - this.ClientSize.Height + this.cancelButton.Top + this.cancelButton.Height + (this.lineLable.Width - (this.cancelButton.Left + this.cancelButton.Width));

			//ページ用パネルサイズ
			for(int i=(int)PageIndexes.ようこそ ; i<=(int)PageIndexes.移動先コンピュータのライセンスID確認 ; i++)
			{
				// The designer spreads the panels over a 1132×750 surface; every panel is moved
				// onto page1Panel's bounds and hidden, so SetPage only needs to toggle Visible.
				Panel panel = this.GetPagePanel((PageIndexes)i);
				panel.SetBounds(page1Panel.Left, page1Panel.Top, page1Panel.Width, page1Panel.Height);
				panel.Visible = false;
			}

			//ライセンス状態表示
			this.licenseInfoMessageLabel.Text = this.GetLicenseExpiresMessage(this.licenseInfoImageLabel);
			
			//インストールID値表示
			this.RefreshInstallID();

			//ライセンスID表示
			this.licenseIDTextBox.Text = license.LicenseID;

			//ライセンス状態の取得
			this.licenseState = license.GetLicenseState();

			//ダイアログの表示順初期化
			this.SetPage(false);
		}

		/// <summary>
		/// With an empty history SetPage(false) keeps the current page and only redraws it, which
		/// is how the constructor uses it for the first display.
		/// </summary>
		private void backButton_Click(object sender, System.EventArgs e)
		{
			//一つ前のページ
			this.SetPage(false);
		}

		private void nextButton_Click(object sender, System.EventArgs e)
		{
			//次のページ
			this.SetPage(true);
		}

		/// <summary>
		/// 初期アクティブ(初期表示)処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LicenseWizard_Activated(object sender, System.EventArgs e)
		{
			// The constructor cannot close the form before it is shown, so every condition that
			// ends the wizard early is handled here instead.
			if(this.initActive)
			{
				this.initActive = false;

				//メッセージ表示用
				string message;
	
				//ライセンスオブジェクト
				if(this.license == null)
				{
					// Each early exit sets returnValue first, so LicenseWizard_FormClosed reports
					// OK and the caller does not treat the exit as a cancel.
					this.returnValue = true;
					this.Close();
					return;
				}

				//ハードウェアキーライセンスの場合は処理終了
				if(this.license.ProgramMode && this.license.HardwareKeyFirstCheckStatus)
				{
					message = "ハードウェアキーライセンスを確認しました。" + Environment.NewLine + Environment.NewLine 
							 + "ライセンス設定と移動ウィザードを行う必要ありませんので終了します。";
					MessageBox.Show(message, Application.ProductName
									, MessageBoxButtons.OK, MessageBoxIcon.Information);
					this.returnValue = true;
					this.Close();
					return;
				}

				//インストールIDを取得できなかった場合は処理終了
				if(this.installID.Length == 0)
				{
					//通常はインストールされていない
					message = @"インストールIDを取得できませんでした。";

					//フォルダのアクセスエラー？
					if(this.installStatus == InstallStatus.NonAccessUser)
					{
						message += Environment.NewLine + Environment.NewLine 
								 + "管理者権限を持つユーザーでライセンス設定を行うか、次のフォルダの書き込みを許可してください。" + Environment.NewLine + Environment.NewLine 
								 + "'" + this.license.LicenseDataFolder + "'";
					}

					MessageBox.Show(message, Application.ProductName
									, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					this.returnValue = true;
					this.Close();
					return;
				}
			}
		}

		/// <summary>
		/// 指定インデックスのページパネルを取得する
		/// </summary>
		/// <param name="pageIndex"></param>
		/// <returns></returns>
		protected Panel GetPagePanel(PageIndexes pageIndex)
		{
			// Stays null for any value outside 1–7, such as 閉じる.
			Panel pagePanel = null;
			switch(pageIndex)
			{
			case PageIndexes.start:
				pagePanel = this.page1Panel;
				break;
			case PageIndexes.ライセンスの新規設定_更新1:
				pagePanel = this.page2Panel;
				break;
			case PageIndexes.ライセンスの新規設定_更新2:
				pagePanel = this.page3Panel;
				break;
			case PageIndexes.ライセンスの新規設定_更新完了:
				pagePanel = this.page4Panel;
				break;
			case PageIndexes.ライセンスを他のコンピュータに移動:
				pagePanel = this.page5Panel;
				break;
			case PageIndexes.移動先コンピュータのライセンスID作成:
				pagePanel = this.page6Panel;
				break;
			case PageIndexes.移動先コンピュータのライセンスID確認:
				pagePanel = this.page7Panel;
				break;
			}
			return pagePanel;
		}

		/// <summary>
		/// 指定インデックスのページパネルを表示する。
		/// </summary>
		protected void SetPage(bool nextPage)
		{
			//表示するページ番号を求める
			PageIndexes pageIndex = this.pageIndex;	//移動後のページ番号
			// Next first computes a target page; leaving pageIndex equal to the current page means
			// no move, for example when a check fails or Close was called.
			if(nextPage)
			{
				//次へ
				switch(this.pageIndex)
				{
				case PageIndexes.start:
					//1.ようこそ
					if(this.licenseType1RadioButton.Checked)
					{
						//ライセンスの新規設定／更新
						pageIndex = PageIndexes.ライセンスの新規設定_更新1;
					}
					else if(this.licenseType2RadioButton.Checked)
					{
						//ライセンスを他のコンピュータに移動
						if(this.licenseState.Status == LicenseStatus.TermLicense && !this.licenseState.FreePass)
						{
							pageIndex = PageIndexes.ライセンスを他のコンピュータに移動;
						}
					}
					else
					{
						//移動先コンピュータのライセンスID確認
						pageIndex = PageIndexes.移動先コンピュータのライセンスID確認;
					}
					break;
				case PageIndexes.ライセンスの新規設定_更新1:
					//2.ライセンスの新規設定／更新 (1/2)
					pageIndex = PageIndexes.ライセンスの新規設定_更新2;
					break;
				case PageIndexes.ライセンスの新規設定_更新2:
					//3.ライセンスの新規設定／更新 (2/2)
					if(this.licenseIDErrorCount <= 2)
					{
						//ライセンスIDを設定
						string message = "";
						DateTime startDate;
						DateTime endDate;
						// Order of checks: the ID must decode for this install ID, its start and
						// end dates must pass ValidExpires, it must differ from the stored ID, and
						// the data folder must be writable.
						if(this.license.ValidLicense(this.installID, this.licenseIDTextBox.Text, out startDate, out endDate))
						{
							if(this.license.ValidExpires(startDate, endDate))
							{
								//既に登録しているライセンスID以外であること
								if(this.licenseIDTextBox.Text != this.license.LicenseID)
								{
									//書き込み可能なら
									if(this.license.IsAccessWrite())
									{
										//ライセンスの登録
										this.license.LicenseID = this.licenseIDTextBox.Text;
										// Committing a new ID also clears OtherLicenseID, which
										// disables option 3 on page 1 because that button needs a
										// non-empty OtherLicenseID.
										this.license.OtherInstallID = this.license.FixID(this.license.MakeOtherInstallID(this.licenseIDTextBox.Text));
										this.license.OtherLicenseID = "";
										this.license.LastAccessedDateTime = DateTime.Now;
										pageIndex = PageIndexes.ライセンスの新規設定_更新完了;
									}
									else
									{
										//書き込みエラー
										MessageBox.Show("ライセンスの登録ができません。" + Environment.NewLine + Environment.NewLine 
														+ "管理者権限を持つユーザーで行うか、次のフォルダの書き込みを許可してください。" + Environment.NewLine + Environment.NewLine 
														+ "'" + this.license.LicenseDataFolder + "'"
														, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
									}
								}
								else
								{
									// Duplicate-ID and write errors show their own box and leave
									// message empty, so they do not count toward the three-attempt
									// limit.
									MessageBox.Show("入力したライセンスIDは既に登録済みです。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
								}
							}
							else
							{
								message = "入力したライセンスIDの期限は有効ではありません。";
							}
						}
						else
						{
							message = "入力したライセンスIDは有効ではありません。";
						}
						// Only an invalid ID or an invalid term reaches this block, and each such
						// case adds one to licenseIDErrorCount.
						if(message.Length != 0)
						{
							if(this.licenseIDErrorCount >= 2)
							{
								message += Environment.NewLine + Environment.NewLine 
												+ "再度、ライセンスIDを設定する場合は、このウイザードを再表示してください。";
							}
							MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);

							//リトライはできるが、再度ウィザードを表示してもらうため閉じる
							if(this.licenseIDErrorCount >= 2)
							{
								this.returnValue = true;
								// The counter is still incremented after Close, so the TextChanged
								// handler sees a count above 2 and cannot re-enable Next.
								this.Close();
							}
							this.licenseIDErrorCount++;
						}
					}
					break;
				case PageIndexes.ライセンスの新規設定_更新完了:
					//4.ライセンスの新規設定／更新完了
					this.Close();
					break;
				case PageIndexes.ライセンスを他のコンピュータに移動:
					//5.ライセンスを他のコンピュータに移動
					//まだ有効なら
					if(this.licenseState.Status == LicenseStatus.TermLicense && !this.licenseState.FreePass)
					{
						//移動先ライセンスIDを作成
						string message = "入力したインストールIDは正しくありません。";
						if(this.otherInstallIDTextBox.Text != this.installID)
						{
							// Install IDs recorded by InstallIDHistoryAdd after an earlier move
							// are rejected, so a superseded ID cannot receive a license.
							if(license.InstallIDHistoryContain(this.otherInstallIDTextBox.Text) == false)
							{
								//インストールIDを解析
								InstallInfo installInfo = new InstallInfo();
								if(license.ExtractInstallID(this.otherInstallIDTextBox.Text, installInfo))
								{
									InstallInfo myInstallInfo = new InstallInfo();
									this.license.GetInstallInfo(myInstallInfo);

									//ディスクのシリアルが違う
									if(installInfo.DiskSerialNum != myInstallInfo.DiskSerialNum)
									{
										//製品ID &製品シリアルが同じ
										if(installInfo.ProductID == myInstallInfo.ProductID 
											&& (installInfo.LicenseSerialNum == myInstallInfo.LicenseSerialNum
													|| installInfo.LicenseSerialNum == this.license.ProductSerialNum))
										{
											pageIndex = PageIndexes.移動先コンピュータのライセンスID作成;
											message = "";
										}
									}
									else
									{
										message = "入力したインストールIDはこのコンピュータの過去のインストールIDです。" + Environment.NewLine 
												+ "移動先コンピュータのインストールIDを入力してください。";
									}
								}
							}
							else
							{
								message = "入力したインストールIDは過去に使用されています。" + Environment.NewLine 
										+ "最新のインストールIDを入力してください。";
							}
						}
						else
						{
							message = "入力したインストールIDはこのコンピュータのインストールIDです。" + Environment.NewLine 
									+ "移動先コンピュータのインストールIDを入力してください。";
						}
						if(message.Length != 0)
						{
							MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
						}
					}
					break;
				case PageIndexes.移動先コンピュータのライセンスID作成:
					//6.移動先コンピュータのライセンスID作成
					if(this.license.IsAccessWrite())
					{
						//インストールIDの作成
						if(licenseState.Status == LicenseStatus.TermLicense)
						{
							// CreateFixedID runs first and RefreshInstallID then reloads
							// this.installID, so MakeLicenseID receives this machine's refreshed
							// install ID rather than the one shown earlier.
							this.license.CreateFixedID();
						
							//ライセンスIDのクリア
							this.license.LicenseID = "";
							//インストールID値表示
							this.RefreshInstallID();

							//移動先ライセンスIDの作成
							this.license.OtherInstallID = this.otherInstallIDTextBox.Text;
							// The target's license ID reuses licenseState's start and end dates,
							// so the moved license keeps the current term.
							this.license.OtherLicenseID = this.license.FixID(this.license.MakeLicenseID(this.otherInstallIDTextBox.Text
																					, "", licenseState.StartDate, licenseState.EndDate
																					, this.installID, false));
							// Recording the target ID in the history lets the page 5 check refuse
							// the same ID on any later move.
							this.license.InstallIDHistoryAdd(this.otherInstallIDTextBox.Text);

							//文言変更
							pageIndex = PageIndexes.移動先コンピュータのライセンスID確認;
						}
						else
						{
							MessageBox.Show("インストールIDは正しくありません。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
						}
					}
					else
					{
						//書き込みエラー
						MessageBox.Show("ライセンスの作成ができません。" + Environment.NewLine + Environment.NewLine 
										+ "管理者権限を持つユーザーで行うか、次のフォルダの書き込みを許可してください。" + Environment.NewLine + Environment.NewLine 
										+ "'" + this.license.LicenseDataFolder + "'"
										, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
					}
					break;
				case PageIndexes.移動先コンピュータのライセンスID確認:
					//7.移動先コンピュータのライセンスID作成完了
					this.Close();
					break;
				}

				// Returning early skips the history push and the redraw below, so a failed check
				// leaves the page and its inputs as they were.
				if(this.pageIndex == pageIndex)
				{
					//遷移なし
					return;
				}

				//移動先情報格納
				this.pageIndexStack.Add(this.pageIndexStack.Count, this.pageIndex);	//ページ番号の履歴を残す

				//新ページ番号
				this.pageIndex = pageIndex;
			}
			else
			{
				//戻る
				if(this.pageIndexStack.Count > 0)
				{
					//前のページへ
					this.pageIndex = this.pageIndexStack[this.pageIndexStack.Count - 1];
					// Removing by key Count − 1 pops the top entry; for example, from history {0:
					// 1, 1: 2}, Back returns to page 2 and leaves {0: 1}.
					this.pageIndexStack.Remove(this.pageIndexStack.Count - 1);
				}
			}

			//表示するページ番号に応じて画面の初期化
			switch(this.pageIndex)
			{
			case PageIndexes.start:
				//1.ようこそ
				//ライセンスを他のコンピュータに移動
				this.licenseType2RadioButton.Enabled = (this.licenseState.Status == LicenseStatus.TermLicense && !this.licenseState.FreePass);
				//移動先コンピュータのライセンスID確認
				this.licenseType3RadioButton.Enabled = (this.license.OtherLicenseID.Length != 0);	//移動先情報がまだ残っている
				break;
			case PageIndexes.ライセンスの新規設定_更新1:
				//2.ライセンスの新規設定／更新 (1/2)
				//インストールID値表示
				this.installIDTextBox.Text = this.installID;
				break;
			case PageIndexes.ライセンスの新規設定_更新完了:
				//4.ライセンスの新規設定／更新完了
				//ライセンス状態表示
				this.licenseExpiresMessageLabel.Text = this.GetLicenseExpiresMessage(licenseExpiresImageLabel);

				//ページ番号履歴のクリア
				this.pageIndexStack.Clear();
				break;
			case PageIndexes.移動先コンピュータのライセンスID作成:
				//6.移動先コンピュータのライセンスID作成
				//インストールID
				this.otherInstallID2TextBox.Text = this.otherInstallIDTextBox.Text;
				break;
			case PageIndexes.移動先コンピュータのライセンスID確認:
				//7.移動先コンピュータのライセンスID作成完了
				if(this.licenseType3RadioButton.Checked)
				{
					// When option 3 opened page 7 these texts replace the designer wording,
					// because they describe a move made earlier rather than one just finished.
					this.message7Label.Text = "前回「ライセンスを他のコンピュータに移動」を行った時の移動先コンピュータのインストールIDに対するライセンスIDを" + Environment.NewLine
							+ "表示しています。" + Environment.NewLine
							+ "この表示は現在のソフトウェアをアンインストールしない限り再確認することができます｡";
					this.message72Label.Text = "※このコンピュータのインストールIDは、前回変更されています。" + Environment.NewLine	
						+ "   このコンピュータに移動する場合は、必ず次のインストールIDを使用してください。";
				}

				//移動先ライセンスID、インストールID
				this.otherInstallID = this.license.OtherInstallID;
				this.otherLicenseID = this.license.OtherLicenseID;

				//入力値を表示
				this.otherInstallIDConfirmTextBox.Text = this.otherInstallID;
				this.otherLicenseIDConfirmTextBox.Text = this.otherLicenseID;
				this.installIDConfirmTextBox.Text = this.installID;
				
				//ページ番号履歴のクリア
				if(this.licenseType3RadioButton.Checked == false)
				{
					this.pageIndexStack.Clear();
				}
				break;
			}

			//現在のページを見えるように、他は見えなくする
			this.GetPagePanel(this.pageIndex).Visible = true;
			// The current panel is shown before the others are hidden, so the shared area never
			// shows no panel between the two steps.
			for(int i=(int)PageIndexes.ようこそ ; i<=(int)PageIndexes.移動先コンピュータのライセンスID確認 ; i++)
			{
				PageIndexes currentPageIndex = (PageIndexes)i;
				if(currentPageIndex != this.pageIndex)
				{
					Panel panel = this.GetPagePanel(currentPageIndex);
					if(panel.Visible)
					{
						panel.Visible = false;
					}
				}
			}

			//それぞれのページにおける戻るフラグを初期化する
			this.returnValue = false;

			//表示するページに応じてボタンの表示を切り替える。
			switch(this.pageIndex)
			{
			case PageIndexes.start:										//--------------------「ようこそ」ページの場合--------------------

				titleLabel.Text = "ライセンス設定と移動ウィザード";
				summaryLabel.Text = "ライセンス設定と移動ウィザードへようこそ";

				this.backButton.Enabled	 = false;
				this.nextButton.Enabled	 = true;
				this.nextButton.Text	 = "次へ(&N) >";
				this.cancelButton.Enabled= true;
				break;
			case PageIndexes.ライセンスの新規設定_更新1:					//--------------------「ライセンスの新規設定／更新1」ページの場合--------------------

				titleLabel.Text = "ライセンスの新規設定／更新 (1/2)";
				summaryLabel.Text = "ライセンスの新規設定や更新を行います。";

				this.backButton.Enabled	 = true;
				this.nextButton.Enabled	 = true;
				this.nextButton.Text	 = "次へ(&N) >";
				this.cancelButton.Enabled= true;
				break;
			case PageIndexes.ライセンスの新規設定_更新2:					//--------------------「ライセンスの新規設定／更新2」ページの場合--------------------

				titleLabel.Text = "ライセンスの新規設定／更新 (2/2)";
				summaryLabel.Text = "ライセンスの新規設定や更新を行います。";

				this.backButton.Enabled	 = true;
				// Mirrors licenseIDTextBox_TextChanged so the button is correct both when the page
				// appears and while typing.
				this.nextButton.Enabled	 = (this.IsInputLicenseID() && this.licenseIDErrorCount <= 2);
				// cancelButton.Enabled is not set on this page or the two move pages, so it keeps
				// the state left by the previous page.
				this.nextButton.Text	 = "設定(&S)";

				//ライセンスID入力にフォーカス
				this.licenseIDTextBox.Focus();
				break;
			case PageIndexes.ライセンスの新規設定_更新完了:					//--------------------「ライセンスの新規設定／更新完了」ページの場合--------------------

				titleLabel.Text = "ライセンスの新規設定／更新完了";
				summaryLabel.Text = "ライセンスの新規設定または更新が完了しました。";

				// Back and Cancel are disabled because the new license is already stored; the
				// relabelled Next button reaches the Close call in SetPage.
				this.backButton.Enabled	 = false;
				this.cancelButton.Enabled= false;
				this.nextButton.Text	 = "閉じる";

				//処理終了(戻り値)
				this.returnValue = true;
				break;
			case PageIndexes.ライセンスを他のコンピュータに移動:		//「ライセンスを他のコンピュータに移動」ページの場合

				titleLabel.Text = "ライセンスを他のコンピュータに移動";
				summaryLabel.Text = "ライセンスを他のコンピュータに移動することができます。";

				this.backButton.Enabled	 = true;
				this.nextButton.Enabled	 = (this.IsInputOtherInstallID());
				this.nextButton.Text	 = "次へ(&N) >";

				//インストールID入力にフォーカス
				this.otherInstallIDTextBox.Focus();
				break;
			case PageIndexes.移動先コンピュータのライセンスID作成:		//「移動先コンピュータのライセンスID作成」ページの場合

				titleLabel.Text = "移動先コンピュータのライセンスID作成";
				summaryLabel.Text = "移動先コンピュータのライセンスIDを作成するための確認です。";

				this.backButton.Enabled	 = true;
				this.nextButton.Enabled	 = true;
				this.nextButton.Text	 = "作成(&C)";
				break;
			case PageIndexes.移動先コンピュータのライセンスID確認:		//--------------------「移動先コンピュータのライセンスID確認」ページの場合--------------------

				if(this.licenseType3RadioButton.Checked == false)
				{
					titleLabel.Text = "移動先コンピュータのライセンスID作成完了";
					summaryLabel.Text = "移動先コンピュータのライセンスIDを作成しました。";
				}
				else
				{
					titleLabel.Text = this.licenseType3RadioButton.Text;
					summaryLabel.Text = "移動先コンピュータのライセンスIDを確認します。";
				}

				// Back is allowed only when reviewing through option 3; after a fresh move the
				// local license has already been replaced.
				this.backButton.Enabled	 = (this.licenseType3RadioButton.Checked ? true : false);
				this.cancelButton.Enabled= false;
				this.nextButton.Text	 = "閉じる";

				//処理終了(戻り値)
				this.returnValue = true;
				break;
			}
		}

		/// <summary>
		/// インストールID:ソフトウェアのWeb公開URLを開く
		/// </summary>
		private void URLLinkLabel_Click(object sender, System.EventArgs e)
		{
			// Appends this machine's current install ID as a query parameter and hands the address
			// to the shell's default handler through Process.Start.
			Process.Start("http://www.vendor-site.example/" + "?InstallID=" + this.installID);
		}

		/// <summary>
		/// ライセンスID更新時の入力チェック
		/// </summary>
		private void licenseIDTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Disabled for blank input or once three failed attempts have been counted.
			this.nextButton.Enabled = (this.IsInputLicenseID() && this.licenseIDErrorCount <= 2);
		}

		/// <summary>
		/// TextBox:Enter編集時に呼ばれる。
		/// </summary>
		private void licenseIDTextBox_Enter(object sender, System.EventArgs e)
		{
			//テキストを全て選択状態にする
			((TextBox)sender).SelectAll();	
		}

		/// <summary>
		/// TextBox:編集終了時に呼ばれる。(フォーカスが失われた時に発生する)
		/// </summary>
		private void licenseIDTextBox_Validated(object sender, System.EventArgs e)
		{
			((TextBox)sender).Text = this.license.FixID(((TextBox)sender).Text);					//表示調整
		}

		/// <summary>
		/// TextBox:Enter編集時に呼ばれる。
		/// </summary>
		private void otherInstallIDTextBox_Enter(object sender, System.EventArgs e)
		{
			//テキストを全て選択状態にする
			((TextBox)sender).SelectAll();	
		}

		/// <summary>
		/// TextBox:編集内容が変更された時に呼ばれる。
		/// </summary>
		private void otherInstallIDTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Whitespace-only input counts as empty, so Next cannot submit a blank install ID.
			this.nextButton.Enabled	 = (this.IsInputOtherInstallID());
		}

		/// <summary>
		/// TextBox:編集終了時に呼ばれる。(フォーカスが失われた時に発生する)
		/// </summary>
		private void otherInstallIDTextBox_Validated(object sender, System.EventArgs e)
		{
			((TextBox)sender).Text = this.license.FixID(((TextBox)sender).Text);					//表示調整
			// Assigning the normalised text raises TextChanged again; the explicit refresh keeps
			// the button state correct either way.
			this.nextButton.Enabled	 = (this.IsInputOtherInstallID());
		}

		/// <summary>
		/// 入力値チェック:ライセンス
		/// </summary>
		/// <returns></returns>
		protected bool IsInputLicenseID()
		{
			// Only checks that something was typed; format and validity are left to ValidLicense
			// when Next is pressed.
			return (this.licenseIDTextBox.Text.Trim().Length != 0 ? true : false);
		}

		/// <summary>
		/// 入力値チェック:他インストールID
		/// </summary>
		/// <returns></returns>
		protected bool IsInputOtherInstallID()
		{
			return (this.otherInstallIDTextBox.Text.Trim().Length != 0 ? true : false);
		}

		/// <summary>
		/// インストールIDを更新する
		/// </summary>
		/// <returns></returns>
		protected bool RefreshInstallID()
		{
			//戻り値
			bool flag = false;

			//インストールID値表示
			InstallInfo installInfo = new InstallInfo();
			// Cleared before the lookup so a failed GetInstallInfo leaves an empty ID, which
			// LicenseWizard_Activated treats as a reason to close.
			this.installID = "";
			if(license.GetInstallInfo(installInfo))
			{
				// Normalised with FixID, the same formatting applied to typed IDs, so comparisons
				// against user input in SetPage line up.
				this.installID = this.license.FixID(this.license.MakeInstallID(installInfo));
				flag = true;
			}
			return flag;
		}

		/// <summary>
		/// ライセンス有効期限メッセージを取得し、指定したラベルに状態画像を表示する。
		/// </summary>
		/// <param name="iconLabel"></param>
		/// <returns></returns>
		protected string GetLicenseExpiresMessage(Label iconLabel)
		{
			//戻り値のため、ライセンス状態
			LicenseStatus licenseStatus = LicenseStatus.NonLicenseID;
			//ライセンスメッセージ
			string message = this.license.GetLicenseMessage(out licenseStatus);

			//アイコン
			if(licenseStatus == LicenseStatus.TermLicense)
			{
				// Image 0 marks a term license and image 1 every other status; licenseImageList
				// must hold at least two images.
				iconLabel.Image	 = this.licenseImageList.Images[0];			//アイコン1
			}
			else
			{
				iconLabel.Image	 = this.licenseImageList.Images[1];			//アイコン2
			}

			return message;
		}

		/// <summary>
		/// フォームのクローズ時に呼ばれる。
		/// </summary>
		private void LicenseWizard_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			// Runs after every close path, including the Cancel button, and overrides the Cancel
			// result that button carries, so returnValue alone decides what ShowDialog returns.
			if(this.returnValue)
			{
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				this.DialogResult = DialogResult.Cancel;
			}
		}

		#region "Windows フォーム デザイナで生成されたコード"

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only managed components are released when disposing is true; base.Dispose still runs
			// in both cases.
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseWizard));
			this.titlePanel = new System.Windows.Forms.Panel();
			this.iconLabel = new System.Windows.Forms.Label();
			this.summaryLabel = new System.Windows.Forms.Label();
			this.titleLabel = new System.Windows.Forms.Label();
			this.page1Panel = new System.Windows.Forms.Panel();
			this.label9 = new System.Windows.Forms.Label();
			this.licenseInfoMessageLabel = new System.Windows.Forms.Label();
			this.licenseInfoImageLabel = new System.Windows.Forms.Label();
			this.licenseType3RadioButton = new System.Windows.Forms.RadioButton();
			this.licenseType2RadioButton = new System.Windows.Forms.RadioButton();
			this.licenseType1RadioButton = new System.Windows.Forms.RadioButton();
			this.message1Label = new System.Windows.Forms.Label();
			this.page2Panel = new System.Windows.Forms.Panel();
			this.URLLinkLabel = new System.Windows.Forms.LinkLabel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.installIDTextBox = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.message2Label = new System.Windows.Forms.Label();
			this.backButton = new System.Windows.Forms.Button();
			this.nextButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.page3Panel = new System.Windows.Forms.Panel();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.licenseIDTextBox = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.page4Panel = new System.Windows.Forms.Panel();
			this.licenseExpiresMessageLabel = new System.Windows.Forms.Label();
			this.message4Label = new System.Windows.Forms.Label();
			this.licenseExpiresImageLabel = new System.Windows.Forms.Label();
			this.page5Panel = new System.Windows.Forms.Panel();
			this.otherInstallIDMessageLabel = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.otherInstallIDTextBox = new System.Windows.Forms.TextBox();
			this.message5Label = new System.Windows.Forms.Label();
			this.page6Panel = new System.Windows.Forms.Panel();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.otherInstallID2TextBox = new System.Windows.Forms.TextBox();
			this.message6Label = new System.Windows.Forms.Label();
			this.page7Panel = new System.Windows.Forms.Panel();
			this.installIDConfirmTextBox = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.otherInstallIDConfirmTextBox = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.message72Label = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.otherLicenseIDConfirmTextBox = new System.Windows.Forms.TextBox();
			this.message7Label = new System.Windows.Forms.Label();
			this.licenseImageList = new System.Windows.Forms.ImageList(this.components);
			this.lineLable = new System.Windows.Forms.Label();
			this.titlePanel.SuspendLayout();
			this.page1Panel.SuspendLayout();
			this.page2Panel.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.page3Panel.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.page4Panel.SuspendLayout();
			this.page5Panel.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.page6Panel.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.page7Panel.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// titlePanel
			// 
			this.titlePanel.BackColor = System.Drawing.Color.White;
			this.titlePanel.Controls.Add(this.iconLabel);
			this.titlePanel.Controls.Add(this.summaryLabel);
			this.titlePanel.Controls.Add(this.titleLabel);
			this.titlePanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.titlePanel.Location = new System.Drawing.Point(0, 0);
			this.titlePanel.Name = "titlePanel";
			this.titlePanel.Size = new System.Drawing.Size(1132, 56);
			this.titlePanel.TabIndex = 0;
			// 
			// iconLabel
			// 
			this.iconLabel.Image = ((System.Drawing.Image)(resources.GetObject("iconLabel.Image")));
			this.iconLabel.Location = new System.Drawing.Point(556, 12);
			this.iconLabel.Margin = new System.Windows.Forms.Padding(0);
			this.iconLabel.Name = "iconLabel";
			this.iconLabel.Size = new System.Drawing.Size(32, 32);
			this.iconLabel.TabIndex = 2;
			// 
			// summaryLabel
			// 
			this.summaryLabel.AutoSize = true;
			this.summaryLabel.Location = new System.Drawing.Point(32, 28);
			this.summaryLabel.Name = "summaryLabel";
			this.summaryLabel.Size = new System.Drawing.Size(11, 12);
			this.summaryLabel.TabIndex = 1;
			this.summaryLabel.Text = "*";
			// 
			// titleLabel
			// 
			this.titleLabel.AutoSize = true;
			this.titleLabel.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.titleLabel.Location = new System.Drawing.Point(20, 8);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(15, 13);
			this.titleLabel.TabIndex = 0;
			this.titleLabel.Text = "*";
			// 
			// page1Panel
			// 
			this.page1Panel.Controls.Add(this.label9);
			this.page1Panel.Controls.Add(this.licenseInfoMessageLabel);
			this.page1Panel.Controls.Add(this.licenseInfoImageLabel);
			this.page1Panel.Controls.Add(this.licenseType3RadioButton);
			this.page1Panel.Controls.Add(this.licenseType2RadioButton);
			this.page1Panel.Controls.Add(this.licenseType1RadioButton);
			this.page1Panel.Controls.Add(this.message1Label);
			this.page1Panel.Location = new System.Drawing.Point(32, 72);
			this.page1Panel.Name = "page1Panel";
			this.page1Panel.Size = new System.Drawing.Size(540, 248);
			this.page1Panel.TabIndex = 0;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(34, 173);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(460, 36);
			this.label9.TabIndex = 6;
			this.label9.Text = "※【ハードウェアキー(USB)方式】の場合\r\n    この画面の設定は必要ありません。起動時にこの画面が表示された場合は、ハードウェアキーを\r\n  " +
    "  パソコンに接続し、ソフトウェアを再起動してください。";
			// 
			// licenseInfoMessageLabel
			// 
			this.licenseInfoMessageLabel.AutoSize = true;
			this.licenseInfoMessageLabel.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.licenseInfoMessageLabel.Location = new System.Drawing.Point(20, 226);
			this.licenseInfoMessageLabel.Name = "licenseInfoMessageLabel";
			this.licenseInfoMessageLabel.Size = new System.Drawing.Size(12, 12);
			this.licenseInfoMessageLabel.TabIndex = 5;
			this.licenseInfoMessageLabel.Text = "*";
			// 
			// licenseInfoImageLabel
			// 
			this.licenseInfoImageLabel.Location = new System.Drawing.Point(0, 222);
			this.licenseInfoImageLabel.Name = "licenseInfoImageLabel";
			this.licenseInfoImageLabel.Size = new System.Drawing.Size(16, 16);
			this.licenseInfoImageLabel.TabIndex = 4;
			// 
			// licenseType3RadioButton
			// 
			this.licenseType3RadioButton.AutoSize = true;
			this.licenseType3RadioButton.Location = new System.Drawing.Point(36, 136);
			this.licenseType3RadioButton.Name = "licenseType3RadioButton";
			this.licenseType3RadioButton.Size = new System.Drawing.Size(201, 16);
			this.licenseType3RadioButton.TabIndex = 2;
			this.licenseType3RadioButton.TabStop = true;
			this.licenseType3RadioButton.Text = "移動先コンピュータのライセンスID確認";
			this.licenseType3RadioButton.UseVisualStyleBackColor = true;
			// 
			// licenseType2RadioButton
			// 
			this.licenseType2RadioButton.AutoSize = true;
			this.licenseType2RadioButton.Location = new System.Drawing.Point(36, 104);
			this.licenseType2RadioButton.Name = "licenseType2RadioButton";
			this.licenseType2RadioButton.Size = new System.Drawing.Size(184, 16);
			this.licenseType2RadioButton.TabIndex = 1;
			this.licenseType2RadioButton.TabStop = true;
			this.licenseType2RadioButton.Text = "ライセンスを他のコンピュータに移動";
			this.licenseType2RadioButton.UseVisualStyleBackColor = true;
			// 
			// licenseType1RadioButton
			// 
			this.licenseType1RadioButton.AutoSize = true;
			this.licenseType1RadioButton.Location = new System.Drawing.Point(36, 72);
			this.licenseType1RadioButton.Name = "licenseType1RadioButton";
			this.licenseType1RadioButton.Size = new System.Drawing.Size(162, 16);
			this.licenseType1RadioButton.TabIndex = 0;
			this.licenseType1RadioButton.TabStop = true;
			this.licenseType1RadioButton.Text = "ライセンスの新規設定／更新";
			this.licenseType1RadioButton.UseVisualStyleBackColor = true;
			// 
			// message1Label
			// 
			this.message1Label.AutoSize = true;
			this.message1Label.Location = new System.Drawing.Point(0, 0);
			this.message1Label.Name = "message1Label";
			this.message1Label.Size = new System.Drawing.Size(373, 48);
			this.message1Label.TabIndex = 0;
			this.message1Label.Text = "このウィザードは、セットアップしたソフトウェアのライセンス設定と移動を行います" +
    "。\nライセンス設定しない場合は「体験版」として起動します。\n\nオプションを選択して［次へ(N) >］をクリックして" +
    "ください。";
			// 
			// page2Panel
			// 
			this.page2Panel.Controls.Add(this.URLLinkLabel);
			this.page2Panel.Controls.Add(this.groupBox2);
			this.page2Panel.Controls.Add(this.label4);
			this.page2Panel.Controls.Add(this.label1);
			this.page2Panel.Controls.Add(this.label3);
			this.page2Panel.Controls.Add(this.label5);
			this.page2Panel.Controls.Add(this.label2);
			this.page2Panel.Controls.Add(this.message2Label);
			this.page2Panel.Location = new System.Drawing.Point(580, 72);
			this.page2Panel.Name = "page2Panel";
			this.page2Panel.Size = new System.Drawing.Size(540, 248);
			this.page2Panel.TabIndex = 1;
			// 
			// URLLinkLabel
			// 
			this.URLLinkLabel.AutoSize = true;
			this.URLLinkLabel.Location = new System.Drawing.Point(300, 144);
			this.URLLinkLabel.Name = "URLLinkLabel";
			this.URLLinkLabel.Size = new System.Drawing.Size(165, 12);
			this.URLLinkLabel.TabIndex = 4;
			this.URLLinkLabel.TabStop = true;
			this.URLLinkLabel.Text = "http://www.vendor-site.example/";
			this.URLLinkLabel.Click += new System.EventHandler(this.URLLinkLabel_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.installIDTextBox);
			this.groupBox2.Location = new System.Drawing.Point(16, 60);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(396, 52);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "インストールID (20桁)";
			// 
			// installIDTextBox
			// 
			this.installIDTextBox.Font = new System.Drawing.Font("ＭＳ ゴシック", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.installIDTextBox.Location = new System.Drawing.Point(12, 20);
			this.installIDTextBox.Name = "installIDTextBox";
			this.installIDTextBox.ReadOnly = true;
			this.installIDTextBox.Size = new System.Drawing.Size(372, 22);
			this.installIDTextBox.TabIndex = 3;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label4.Location = new System.Drawing.Point(0, 200);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(15, 12);
			this.label4.TabIndex = 3;
			this.label4.Text = "2.";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label1.Location = new System.Drawing.Point(0, 36);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(15, 12);
			this.label1.TabIndex = 3;
			this.label1.Text = "1.";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label3.Location = new System.Drawing.Point(20, 120);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(278, 60);
			this.label3.TabIndex = 2;
			this.label3.Text = "※ご通知の方法は、次のどちらかでお願いいたします。\n\n・サンプルソフトホームページのラ" +
    "イセンス発行依頼 →\n\n・添付されているライセンス発行依頼書をFAX";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label5.Location = new System.Drawing.Point(16, 200);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(486, 24);
			this.label5.TabIndex = 2;
			this.label5.Text = "ご通知いただいた情報からライセンスIDを発行し、電子メールまたはFAXでお知らせいたします。\nライセンスIDがお手元に" +
    "届きましたら次へ進んでください。";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label2.Location = new System.Drawing.Point(16, 36);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(278, 12);
			this.label2.TabIndex = 2;
			this.label2.Text = "インストールIDをサンプルソフトにご通知ください。";
			// 
			// message2Label
			// 
			this.message2Label.AutoSize = true;
			this.message2Label.Location = new System.Drawing.Point(0, 0);
			this.message2Label.Name = "message2Label";
			this.message2Label.Size = new System.Drawing.Size(474, 24);
			this.message2Label.TabIndex = 1;
			this.message2Label.Text = "ソフトウェアの機能制限を解除するには、サンプルソフトからライセンスを取得す" +
    "る必要があります。\nその手順を次にを示します。";
			// 
			// backButton
			// 
			this.backButton.Location = new System.Drawing.Point(316, 344);
			this.backButton.Name = "backButton";
			this.backButton.Size = new System.Drawing.Size(88, 20);
			this.backButton.TabIndex = 11;
			this.backButton.Text = "< 戻る(&B)";
			this.backButton.UseVisualStyleBackColor = true;
			this.backButton.Click += new System.EventHandler(this.backButton_Click);
			// 
			// nextButton
			// 
			this.nextButton.Location = new System.Drawing.Point(404, 344);
			this.nextButton.Name = "nextButton";
			this.nextButton.Size = new System.Drawing.Size(88, 20);
			this.nextButton.TabIndex = 12;
			this.nextButton.Text = "次へ(&N) >";
			this.nextButton.UseVisualStyleBackColor = true;
			this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(504, 344);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(88, 20);
			this.cancelButton.TabIndex = 13;
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// page3Panel
			// 
			this.page3Panel.Controls.Add(this.groupBox3);
			this.page3Panel.Controls.Add(this.label7);
			this.page3Panel.Controls.Add(this.label6);
			this.page3Panel.Location = new System.Drawing.Point(616, 332);
			this.page3Panel.Name = "page3Panel";
			this.page3Panel.Size = new System.Drawing.Size(480, 92);
			this.page3Panel.TabIndex = 2;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.licenseIDTextBox);
			this.groupBox3.Location = new System.Drawing.Point(12, 28);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(396, 52);
			this.groupBox3.TabIndex = 0;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "ライセンスID (30桁)";
			// 
			// licenseIDTextBox
			// 
			this.licenseIDTextBox.Font = new System.Drawing.Font("ＭＳ ゴシック", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.licenseIDTextBox.Location = new System.Drawing.Point(12, 20);
			this.licenseIDTextBox.Name = "licenseIDTextBox";
			this.licenseIDTextBox.Size = new System.Drawing.Size(372, 22);
			this.licenseIDTextBox.TabIndex = 5;
			this.licenseIDTextBox.TextChanged += new System.EventHandler(this.licenseIDTextBox_TextChanged);
			this.licenseIDTextBox.Validated += new System.EventHandler(this.licenseIDTextBox_Validated);
			this.licenseIDTextBox.Enter += new System.EventHandler(this.licenseIDTextBox_Enter);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label7.Location = new System.Drawing.Point(16, 0);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(227, 12);
			this.label7.TabIndex = 5;
			this.label7.Text = "発行されたライセンスIDを入力してください。";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label6.Location = new System.Drawing.Point(0, 0);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(15, 12);
			this.label6.TabIndex = 4;
			this.label6.Text = "3.";
			// 
			// page4Panel
			// 
			this.page4Panel.Controls.Add(this.licenseExpiresMessageLabel);
			this.page4Panel.Controls.Add(this.message4Label);
			this.page4Panel.Controls.Add(this.licenseExpiresImageLabel);
			this.page4Panel.Location = new System.Drawing.Point(8, 372);
			this.page4Panel.Name = "page4Panel";
			this.page4Panel.Size = new System.Drawing.Size(540, 104);
			this.page4Panel.TabIndex = 3;
			// 
			// licenseExpiresMessageLabel
			// 
			this.licenseExpiresMessageLabel.AutoSize = true;
			this.licenseExpiresMessageLabel.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.licenseExpiresMessageLabel.Location = new System.Drawing.Point(20, 80);
			this.licenseExpiresMessageLabel.Name = "licenseExpiresMessageLabel";
			this.licenseExpiresMessageLabel.Size = new System.Drawing.Size(12, 12);
			this.licenseExpiresMessageLabel.TabIndex = 7;
			this.licenseExpiresMessageLabel.Text = "*";
			// 
			// message4Label
			// 
			this.message4Label.AutoSize = true;
			this.message4Label.Location = new System.Drawing.Point(0, 0);
			this.message4Label.Name = "message4Label";
			this.message4Label.Size = new System.Drawing.Size(495, 48);
			this.message4Label.TabIndex = 2;
			this.message4Label.Text = "正しいライセンスIDを確認し、ソフトウェアの機能制限を解除しました。\n\nソフトウェアの" +
    "アンインストールやハードディスクをフォーマットする場合はライセンスが失われてしまいますので、\n予め「ラ" +
    "イセンスを他のコンピュータに移動」を行ってください。";
			// 
			// licenseExpiresImageLabel
			// 
			this.licenseExpiresImageLabel.Location = new System.Drawing.Point(0, 76);
			this.licenseExpiresImageLabel.Name = "licenseExpiresImageLabel";
			this.licenseExpiresImageLabel.Size = new System.Drawing.Size(16, 16);
			this.licenseExpiresImageLabel.TabIndex = 6;
			// 
			// page5Panel
			// 
			this.page5Panel.Controls.Add(this.otherInstallIDMessageLabel);
			this.page5Panel.Controls.Add(this.label8);
			this.page5Panel.Controls.Add(this.groupBox5);
			this.page5Panel.Controls.Add(this.message5Label);
			this.page5Panel.Location = new System.Drawing.Point(8, 484);
			this.page5Panel.Name = "page5Panel";
			this.page5Panel.Size = new System.Drawing.Size(540, 256);
			this.page5Panel.TabIndex = 4;
			// 
			// otherInstallIDMessageLabel
			// 
			this.otherInstallIDMessageLabel.AutoSize = true;
			this.otherInstallIDMessageLabel.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.otherInstallIDMessageLabel.Location = new System.Drawing.Point(16, 236);
			this.otherInstallIDMessageLabel.Name = "otherInstallIDMessageLabel";
			this.otherInstallIDMessageLabel.Size = new System.Drawing.Size(11, 12);
			this.otherInstallIDMessageLabel.TabIndex = 7;
			this.otherInstallIDMessageLabel.Text = "*";
			this.otherInstallIDMessageLabel.Visible = false;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label8.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.label8.Location = new System.Drawing.Point(16, 204);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(427, 24);
			this.label8.TabIndex = 6;
			this.label8.Text = "※インストールIDは毎回変化します。必ず移動先の最新インストールIDを入力してください。\n  " +
    "  (最新インストールIDではない場合、ライセンスが失われます。)";
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.otherInstallIDTextBox);
			this.groupBox5.Location = new System.Drawing.Point(16, 144);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(396, 52);
			this.groupBox5.TabIndex = 0;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "移動先コンピュータのインストールID (20桁)";
			// 
			// otherInstallIDTextBox
			// 
			this.otherInstallIDTextBox.Font = new System.Drawing.Font("ＭＳ ゴシック", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.otherInstallIDTextBox.Location = new System.Drawing.Point(12, 20);
			this.otherInstallIDTextBox.Name = "otherInstallIDTextBox";
			this.otherInstallIDTextBox.Size = new System.Drawing.Size(372, 22);
			this.otherInstallIDTextBox.TabIndex = 6;
			this.otherInstallIDTextBox.TextChanged += new System.EventHandler(this.otherInstallIDTextBox_TextChanged);
			this.otherInstallIDTextBox.Validated += new System.EventHandler(this.otherInstallIDTextBox_Validated);
			this.otherInstallIDTextBox.Enter += new System.EventHandler(this.otherInstallIDTextBox_Enter);
			// 
			// message5Label
			// 
			this.message5Label.AutoSize = true;
			this.message5Label.Location = new System.Drawing.Point(0, 0);
			this.message5Label.Name = "message5Label";
			this.message5Label.Size = new System.Drawing.Size(453, 132);
			this.message5Label.TabIndex = 3;
			this.message5Label.Text = resources.GetString("message5Label.Text");
			// 
			// page6Panel
			// 
			this.page6Panel.Controls.Add(this.groupBox6);
			this.page6Panel.Controls.Add(this.message6Label);
			this.page6Panel.Location = new System.Drawing.Point(344, 432);
			this.page6Panel.Name = "page6Panel";
			this.page6Panel.Size = new System.Drawing.Size(540, 124);
			this.page6Panel.TabIndex = 5;
			// 
			// groupBox6
			// 
			this.groupBox6.Controls.Add(this.otherInstallID2TextBox);
			this.groupBox6.Location = new System.Drawing.Point(12, 64);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.Size = new System.Drawing.Size(396, 52);
			this.groupBox6.TabIndex = 0;
			this.groupBox6.TabStop = false;
			this.groupBox6.Text = "移動先コンピュータのインストールID (20桁)";
			// 
			// otherInstallID2TextBox
			// 
			this.otherInstallID2TextBox.Font = new System.Drawing.Font("ＭＳ ゴシック", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.otherInstallID2TextBox.Location = new System.Drawing.Point(12, 20);
			this.otherInstallID2TextBox.Name = "otherInstallID2TextBox";
			this.otherInstallID2TextBox.ReadOnly = true;
			this.otherInstallID2TextBox.Size = new System.Drawing.Size(372, 22);
			this.otherInstallID2TextBox.TabIndex = 7;
			// 
			// message6Label
			// 
			this.message6Label.AutoSize = true;
			this.message6Label.Location = new System.Drawing.Point(0, 0);
			this.message6Label.Name = "message6Label";
			this.message6Label.Size = new System.Drawing.Size(400, 48);
			this.message6Label.TabIndex = 2;
			this.message6Label.Text = "前画面で入力したインストールIDから移動先コンピュータのライセンスIDを作成します。" +
    "\n作成と同時に現在のコンピュータ内のライセンスを削除します。\n\n正しいインストールIDが入力されているかもう一度" +
    "確認してください。";
			// 
			// page7Panel
			// 
			this.page7Panel.Controls.Add(this.installIDConfirmTextBox);
			this.page7Panel.Controls.Add(this.label12);
			this.page7Panel.Controls.Add(this.otherInstallIDConfirmTextBox);
			this.page7Panel.Controls.Add(this.label13);
			this.page7Panel.Controls.Add(this.label11);
			this.page7Panel.Controls.Add(this.message72Label);
			this.page7Panel.Controls.Add(this.groupBox1);
			this.page7Panel.Controls.Add(this.message7Label);
			this.page7Panel.Location = new System.Drawing.Point(560, 484);
			this.page7Panel.Name = "page7Panel";
			this.page7Panel.Size = new System.Drawing.Size(540, 256);
			this.page7Panel.TabIndex = 6;
			// 
			// installIDConfirmTextBox
			// 
			this.installIDConfirmTextBox.Font = new System.Drawing.Font("ＭＳ ゴシック", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.installIDConfirmTextBox.Location = new System.Drawing.Point(24, 224);
			this.installIDConfirmTextBox.Name = "installIDConfirmTextBox";
			this.installIDConfirmTextBox.ReadOnly = true;
			this.installIDConfirmTextBox.Size = new System.Drawing.Size(372, 22);
			this.installIDConfirmTextBox.TabIndex = 3;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label12.Location = new System.Drawing.Point(200, 88);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(17, 12);
			this.label12.TabIndex = 10;
			this.label12.Text = "↓";
			// 
			// otherInstallIDConfirmTextBox
			// 
			this.otherInstallIDConfirmTextBox.Font = new System.Drawing.Font("ＭＳ ゴシック", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.otherInstallIDConfirmTextBox.Location = new System.Drawing.Point(24, 60);
			this.otherInstallIDConfirmTextBox.Name = "otherInstallIDConfirmTextBox";
			this.otherInstallIDConfirmTextBox.ReadOnly = true;
			this.otherInstallIDConfirmTextBox.Size = new System.Drawing.Size(372, 22);
			this.otherInstallIDConfirmTextBox.TabIndex = 2;
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label13.Location = new System.Drawing.Point(20, 208);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(213, 12);
			this.label13.TabIndex = 3;
			this.label13.Text = "このコンピュータの最新インストールID (20桁):";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label11.Location = new System.Drawing.Point(20, 44);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(205, 12);
			this.label11.TabIndex = 3;
			this.label11.Text = "移動先コンピュータのインストールID (20桁)";
			// 
			// message72Label
			// 
			this.message72Label.AutoSize = true;
			this.message72Label.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.message72Label.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.message72Label.Location = new System.Drawing.Point(20, 176);
			this.message72Label.Name = "message72Label";
			this.message72Label.Size = new System.Drawing.Size(407, 24);
			this.message72Label.TabIndex = 6;
			this.message72Label.Text = "※このコンピュータのインストールIDは、変更されました。\n   次回このコンピュータ" +
    "に移動する場合は、必ず次のインストールIDを使用してください。";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.otherLicenseIDConfirmTextBox);
			this.groupBox1.Location = new System.Drawing.Point(12, 108);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(396, 52);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "移動先コンピュータのライセンスID (30桁)";
			// 
			// otherLicenseIDConfirmTextBox
			// 
			this.otherLicenseIDConfirmTextBox.Font = new System.Drawing.Font("ＭＳ ゴシック", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.otherLicenseIDConfirmTextBox.Location = new System.Drawing.Point(12, 20);
			this.otherLicenseIDConfirmTextBox.Name = "otherLicenseIDConfirmTextBox";
			this.otherLicenseIDConfirmTextBox.ReadOnly = true;
			this.otherLicenseIDConfirmTextBox.Size = new System.Drawing.Size(372, 22);
			this.otherLicenseIDConfirmTextBox.TabIndex = 0;
			// 
			// message7Label
			// 
			this.message7Label.AutoSize = true;
			this.message7Label.Location = new System.Drawing.Point(0, 0);
			this.message7Label.Name = "message7Label";
			this.message7Label.Size = new System.Drawing.Size(447, 24);
			this.message7Label.TabIndex = 3;
			this.message7Label.Text = "コンピュータ内のライセンスを削除し、移動先コンピュータのライセンスIDを作成しま" +
    "した。\n表示しているライセンスIDを移動先コンピュータに設定するとライセンスの移動が完了いたします。";
			// 
			// licenseImageList
			// 
			this.licenseImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("licenseImageList.ImageStream")));
			this.licenseImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.licenseImageList.Images.SetKeyName(0, "0");
			this.licenseImageList.Images.SetKeyName(1, "1");
			// 
			// lineLable
			// 
			this.lineLable.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lineLable.Location = new System.Drawing.Point(0, 332);
			this.lineLable.Name = "lineLable";
			this.lineLable.Size = new System.Drawing.Size(600, 2);
			this.lineLable.TabIndex = 10;
			// 
			// LicenseWizard
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(1132, 750);
			this.Controls.Add(this.lineLable);
			this.Controls.Add(this.page7Panel);
			this.Controls.Add(this.page6Panel);
			this.Controls.Add(this.page5Panel);
			this.Controls.Add(this.page4Panel);
			this.Controls.Add(this.page3Panel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.nextButton);
			this.Controls.Add(this.backButton);
			this.Controls.Add(this.page2Panel);
			this.Controls.Add(this.page1Panel);
			this.Controls.Add(this.titlePanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LicenseWizard";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ライセンス設定と移動ウィザード";
			this.Activated += new System.EventHandler(this.LicenseWizard_Activated);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LicenseWizard_FormClosed);
			this.titlePanel.ResumeLayout(false);
			this.titlePanel.PerformLayout();
			this.page1Panel.ResumeLayout(false);
			this.page1Panel.PerformLayout();
			this.page2Panel.ResumeLayout(false);
			this.page2Panel.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.page3Panel.ResumeLayout(false);
			this.page3Panel.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.page4Panel.ResumeLayout(false);
			this.page4Panel.PerformLayout();
			this.page5Panel.ResumeLayout(false);
			this.page5Panel.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			this.page6Panel.ResumeLayout(false);
			this.page6Panel.PerformLayout();
			this.groupBox6.ResumeLayout(false);
			this.groupBox6.PerformLayout();
			this.page7Panel.ResumeLayout(false);
			this.page7Panel.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
