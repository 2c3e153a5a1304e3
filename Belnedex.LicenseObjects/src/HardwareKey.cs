/*
 * Wraps a hardware key driver object to open a key, search for units, read and write 16-bit words,
 * and pack license data into and out of groups of four words. The constructor formats the API
 * packet, initializes the driver and registers a contact server. It stops at the first failing
 * step after showing a message box, and records whether formatting succeeded so that Dispose
 * releases the license only in that case. Reads and writes pass the stored passwords to the driver
 * and report failure as 0 or false. ProductRead and ProductWrite map an index to four consecutive
 * words and convert them with ProductConvInfo and ProductConvWords.
 */
using System;
using System.Windows.Forms;


namespace Belnedex.LicenseObjects
{
	/// <summary>
	/// ハードウェアキーに対する操作を行うためのクラス
	/// </summary>
	public class HardwareKey : IDisposable
	{
		/// <summary>
		/// ハードウェアキーのフォーマットバージョン
		/// </summary>
		public static readonly ushort FormatVersion = 1;

		/// <summary>廃棄済み判定フラグ</summary>
		protected bool disposed = false;

		/// <summary>Superproドライバのインスタンス</summary>
		protected Superpro superpro = null;

		/// <summary>ハードウェアキーアクセス用パスワード</summary>
		protected SuperProPasswords passwords = null;

		/// <summary>ハードウェアキーをフォーマットしてスペースを確保したかどうか</summary>
		protected bool formatPacketStatus = false;

		//--------------------------------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="passwords">ハードウェアキーアクセス用パスワード</param>
		public HardwareKey(SuperProPasswords passwords)
		{
			// Superproドライバのインスタンス生成
			superpro = new Superpro();

			// ハードウェアキーアクセス用パスワードの記憶
			this.passwords = passwords;

			// ハードウェアキーをフォーマットしてスペースを確保したかどうかをfalse
			// （ハードウェアキーアクセスがうまくいかず、スペースが不正な領域だった場合に
			//   チェックを行わないようにするための処理）
			formatPacketStatus = false;

			ushort status;

			// ハードウェアキーのフォーマットとスペース確保
			status = superpro.RNBOsproFormatPacket(Superpro.SPRO_APIPACKET_SIZE);
			// Each driver call returns a status word, and anything other than SP_SUCCESS ends the
			// constructor here, so later steps never run after an earlier one failed.
			if (status != Superpro.SP_SUCCESS)
			{
				ShowMessage("FormatPacket", status);
				// Returning here leaves formatPacketStatus false, so Dispose will not call
				// RNBOsproReleaseLicense for a packet that was never formatted.
				return;
			}

			// ハードウェアキーをフォーマットしてスペースを確保したかどうかをtrue
			formatPacketStatus = true;

			// ハードウェアキーの初期化
			status = superpro.RNBOsproInitialize();
			if (status != Superpro.SP_SUCCESS)
			{
				// A failure here comes after formatting succeeded, so formatPacketStatus is
				// already true and Dispose will still release the license.
				ShowMessage("Initialize", status);
				return;
			}

			// ハードウェアキーアクセス時にサーチするサーバ名称の登録
			status = superpro.RNBOsproSetContactServer("RNBO_SPN_DRIVER");
			if (status != Superpro.SP_SUCCESS)
			{
				// This failure is only reported, and the constructor ends the same way whether or
				// not it happens.
				ShowMessage("SetContactServer", status);
			}

			return;
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// デストラクタ
		/// </summary>
		~HardwareKey()
		{
			// 廃棄
			Dispose(false);
		}

		#region  IDisposable メンバ

		//--------------------------------------------------------------------
		/// <summary>
		/// オブジェクトが占有しているメモリ等を開放
		/// </summary>
		public void Dispose()
		{
			// オブジェクトの廃棄
			Dispose(true);

			// ファイナライザの破棄
			GC.SuppressFinalize(this);

			return;
		}

		#endregion

		//--------------------------------------------------------------------
		/// <summary>
		/// 引数に指定されたリソースを全て破棄する
		/// </summary>
		/// <param name="disposing">管理されているリソースを閉じる時はtrue</param>
		protected virtual void Dispose(bool disposing)
		{
			// 既に廃棄されているかどうか
			if (disposed == false)
			{
				//  マネージドデータの開放
				if (disposing == true && superpro != null)
				{
					// ハードウェアキーをフォーマットしてスペースを確保した場合
					if (formatPacketStatus == true)
					{
						// ハードウェアキーのクローズ
						ushort status = 0;
						// The returned status is ignored, and the release runs whenever formatting
						// succeeded, even if Initialize failed afterwards.
						superpro.RNBOsproReleaseLicense(0, ref status);
					}

					// Superproドライバのインスタンスを破棄
					superpro.Dispose();
				}
				// The reference is cleared on both the Dispose and the finalizer path, but driver
				// calls happen only when disposing is true, because during finalization the driver
				// object may already have been finalized.
				superpro = null;

				// 廃棄済みフラグを立てる
				disposed = true;
			}

			return;
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// エラーメッセージを表示する
		/// </summary>
		/// <param name="apiName">エラーが発生したAPI名</param>
		/// <param name="status">ステータスコード</param>
		protected void ShowMessage(string apiName, ushort status)
		{
			// The text names the failing driver call and its numeric status, and the caption comes
			// from Application.ProductName.
			string message =
				"ハードウェアキーの確認中にエラーが発生しました。" + Environment.NewLine +
				Environment.NewLine +
				apiName + ": " + status.ToString();

			// ライセンスエラー情報を表示
			MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);

			return;
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// 開発者IDを取得する
		/// </summary>
		public ushort DeveloperID
		{
			// The password properties read straight from the object given to the constructor, so
			// that object must be non-null before any search, read or write that uses them.
			get { return passwords.DeveloperID; }
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// 書き込みパスワードを取得する
		/// </summary>
		public ushort WritePassword
		{
			get { return passwords.WritePassword; }
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// 上書き用パスワード1を取得する
		/// </summary>
		public ushort OverwritePassword1
		{
			get { return passwords.OverwritePassword1; }
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// 上書き用パスワード2を取得する
		/// </summary>
		public ushort OverwritePassword2
		{
			get { return passwords.OverwritePassword2; }
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// ユニットをサーチする
		/// </summary>
		/// <param name="isTerminalServiceCheck">ターミナルサービスのチェックを行わない場合はtrue</param>
		/// <returns>ハードウェアキーがある場合はtrue</returns>
		public bool FindFirst(bool isTerminalServiceCheck)
		{
			// The search counts both SP_SUCCESS and status 72 as a key found, and any other status
			// returns false.
			bool ret = false;

			// ターミナルサービスチェックを行わない場合はチェック処理を終了する
			if (!isTerminalServiceCheck)
			{
				// When the argument is false the driver is called with 0, and when it is true this
				// call is skipped entirely.
				superpro.RNBOsproCheckTerminalService(0);
			}

			// ユニットのサーチ
			ushort status = superpro.RNBOsproFindFirstUnit(this.DeveloperID);

			// ハードウェアキーがあった場合
			if (status == Superpro.SP_SUCCESS || status == 72)
			{
				ret = true;
			}

			return ret;
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// 次のユニットをサーチする
		/// </summary>
		/// <returns>ハードウェアキーがある場合はtrue</returns>
		public bool FindNext()
		{
			// Only SP_SUCCESS counts as found here, and this continues the search that FindFirst
			// started on the same driver object.
			bool ret = false;

			// 次のユニットのサーチ
			ushort status = superpro.RNBOsproFindNextUnit();

			// ハードウェアキーがあった場合
			if (status == Superpro.SP_SUCCESS)
			{
				ret = true;
			}

			return ret;
		}
 
		//--------------------------------------------------------------------
		/// <summary>
		/// ユーザ領域データを読み込む
		/// </summary>
		/// <param name="address">読み込み開始アドレス（4バイト単位）</param>
		/// <returns>2バイトのデータ</returns>
		public ushort ReadWord(ushort address)
		{
			ushort data = 0;

			// データの取得
			ushort status = superpro.RNBOsproRead(address, ref data);
			// A failed read yields 0, which callers cannot tell apart from a stored 0.
			if (status != Superpro.SP_SUCCESS)
			{
				// エラーの場合は0を返す
				data = 0;
			}

			return data;
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// ユーザ領域状態、ユーザ領域データ拡張データを読み込む
		/// </summary>
		/// <param name="address">読み込み開始アドレス（4バイト単位）</param>
		/// <returns>2バイトのデータ</returns>
		public ushort ExtendedReadWord(ushort address)
		{
			byte accessCode = 0;
			// The access code from the driver is discarded, and only the data word is returned.
			return ExtendedReadWord(address, out accessCode);
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// ユーザ領域状態、ユーザ領域データを拡張読み込みする
		/// </summary>
		/// <param name="address">読み込み開始アドレス（4バイト単位）</param>
		/// <param name="accessCode">データに対する読み書きの状態？格納用</param>
		/// <returns>2バイトのデータ</returns>
		public ushort ExtendedReadWord(ushort address, out byte accessCode)
		{
			ushort data = 0;
			accessCode = 0;

			// データの取得
			ushort status = superpro.RNBOsproExtendedRead(address, ref data, ref accessCode);
			if (status != Superpro.SP_SUCCESS)
			{
				// エラーの場合は0を返す
				data = 0;
				// Both outputs are reset on failure, so a caller never sees partial values from a
				// failed call.
				accessCode = 0;
			}

			return data;
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// ユーザ領域状態、ユーザ領域データ拡張データを書き込む
		/// </summary>
		/// <param name="address">書き込み開始アドレス（4バイト単位）</param>
		/// <param name="data">書き込むデータ</param>
		/// <returns>成功の場合はtrue</returns>
		public bool WriteWord(ushort address, ushort data)
		{
			bool ret = false;

			// The access code starts at 0 and is passed by reference, but whatever the driver
			// leaves in it is not returned.
			byte accessCode = 0;

			// データの書き込み
			ushort status = superpro.RNBOsproWrite(
				this.WritePassword,
				address,
				ref data,
				ref accessCode);

			if (status == Superpro.SP_SUCCESS)
			{
				ret = true;
			}

			return ret;
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// ユーザ領域状態、ユーザ領域データをOVERWRITEで書き込む
		/// </summary>
		/// <param name="address">書き込み開始アドレス（4バイト単位）</param>
		/// <param name="data">書き込むデータ</param>
		/// <param name="accessCode">アクセスコード</param>
		/// <returns>成功の場合はtrue</returns>
		public bool OverwriteWord(ushort address, ushort data, byte accessCode)
		{
			// The overwrite needs the write password and both overwrite passwords, all taken from
			// the stored passwords object.
			bool ret = false;

			// データの書き込み
			ushort status = superpro.RNBOsproOverwrite(
				this.WritePassword,
				this.OverwritePassword1,
				this.OverwritePassword2,
				address,
				ref data,
				ref accessCode);

			if (status == Superpro.SP_SUCCESS)
			{
				ret = true;
			}

			return ret;
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// 自社製品で使われている領域からデータを読み込む
		/// </summary>
		/// <param name="formatVersion">
		/// ハードウェアキーのフォーマットバージョン
		/// （既存のハードウェアキーの読み込みデータを確認して決めること）
		/// </param>
		/// <param name="index">読み込み開始位置インデックス</param>
		/// <returns>ハードウェアキー情報</returns>
		public HardwareKeyInfo ProductRead(ushort formatVersion, int index)
		{
			// 各データの読み込み
			ushort[] datas = new ushort[4];
			for (int i = 0; i < datas.Length; i++)
			{
				// Each index covers four consecutive words starting at 12 + 4 * index, so index 0
				// reads words 12 to 15 and index 1 reads words 16 to 19.
				ushort address = (ushort)(12 + 4 * index + i);
				datas[i] = this.ExtendedReadWord(address);
			}

			// ハードウェアキー情報に変換
			return ProductConvInfo(datas, formatVersion);
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// 自社製品で使われている領域にデータを書き込む
		/// </summary>
		/// <param name="index">書き込み開始位置インデックス</param>
		/// <param name="hardwareKeyInfo">ハードウェアキー情報</param>
		/// <returns>成功の場合はtrue</returns>
		public bool ProductWrite(int index, HardwareKeyInfo hardwareKeyInfo)
		{
			bool ret = true;

			// ハードウェアキー情報を各データに変換
			ushort[] datas = ProductConvWords(hardwareKeyInfo);

			// 各データの書き込み
			for (int i = 0; i < datas.Length; i++)
			{
				ushort address = (ushort)(12 + 4 * index + i);
				// Each word is written with access code 1, and the loop stops at the first failed
				// write, so the words before it stay written and the later ones keep their old
				// values.
				if (!OverwriteWord(address, datas[i], 1))
				{
					ret = false;
					break;
				}
			}

			return ret;
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// 自社製品で使われている領域からデータをハードウェアキー情報に変換する
		/// </summary>
		/// <param name="datas">読み込んだデータ配列</param>
		/// <param name="formatVersion">ハードウェアキーのフォーマットバージョン</param>
		/// <returns>ハードウェアキー情報</returns>
		public static HardwareKeyInfo ProductConvInfo(ushort[] datas, ushort formatVersion)
		{
			// The method returns null when fewer than four words are given.
			HardwareKeyInfo hardwareKeyInfo = null;

			// 各データを変換してハードウェアキー情報に格納
			if (datas.Length >= 4)
			{
				hardwareKeyInfo = new HardwareKeyInfo();

				// データ１－１
				string src1 = datas[0].ToString("X4");
				string fmt1 = src1.Substring(src1.Length - 4);
				// The hex digits of word 0 split into a byte and two nibbles, so 0x1234 gives
				// ProductID 0x12 = 18, VersionMajor 3 and VersionMinor 4.
				hardwareKeyInfo.ProductID = Convert.ToInt32(fmt1.Substring(0, 2), 16);
				hardwareKeyInfo.VersionMajor = Convert.ToInt32(fmt1.Substring(2, 1), 16);
				hardwareKeyInfo.VersionMinor = Convert.ToInt32(fmt1.Substring(3, 1), 16);

				// データ処理
				string fmt2 = "";
				string fmt3 = "";

				src1 = datas[1].ToString("X4");
				fmt1 = src1.Substring(src1.Length - 4);
				// The start value is word 1 plus the high byte of word 2, and the end value is the
				// low byte of word 2 plus word 3, six hex digits each.
				fmt2 += fmt1;

				src1 = datas[2].ToString("X4");
				fmt1 = src1.Substring(src1.Length - 4);
				fmt2 += fmt1.Substring(0, 2);
				fmt3 += fmt1.Substring(2, 2);

				src1 = datas[3].ToString("X4");
				fmt1 = src1.Substring(src1.Length - 4);
				fmt3 += fmt1;

				// 整数値に変換
				int start = Convert.ToInt32(fmt2, 16);
				// For words 0x00AF, 0xC800 and 0xB135, start is "00AFC8" = 45000 and end is
				// "00B135" = 45365, both OLE Automation date serials.
				int end = Convert.ToInt32(fmt3, 16);

				// 日付が存在しない場合
				hardwareKeyInfo.DateExist = false;

				// 整数値として日付を解釈できた場合は年月日、ライセンス有効期限日を格納
				// それ以外は00000000、FFFFFFFFのどちらかになるものと想定
				if (start != 0)
				{
					try
					{
						// A value outside the OLE Automation range, such as 0xFFFFFF from all-ones
						// words, makes FromOADate throw, and the catch handles that case.
						hardwareKeyInfo.StartDate = DateTime.FromOADate(start);
						hardwareKeyInfo.EndDate = DateTime.FromOADate(end);
						hardwareKeyInfo.DateExist = true;
					}
					catch
					{
						// After a caught exception, DateExist stays false and both dates become
						// DateTime.MinValue.
						hardwareKeyInfo.StartDate = new DateTime();
						hardwareKeyInfo.EndDate = new DateTime();
					}
				}
			}

			return hardwareKeyInfo;
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// ハードウェアキー情報を自社製品で使われている領域データに変換する
		/// </summary>
		/// <param name="hardwareKeyInfo">ハードウェアキー情報</param>
		/// <returns>ハードウェアキーに書き込む準備ができたデータ配列</returns>
		public static ushort[] ProductConvWords(HardwareKeyInfo hardwareKeyInfo)
		{
			// Word 0 holds four hex digits: ProductID in two, VersionMajor in one and the tens
			// digit of VersionMinor in one. For example, ProductID 18, major 3 and minor 45 give
			// 0x1234, and reading that back yields minor 4, not 45. ProductID must stay within 0
			// to 255 and VersionMajor within 0 to 15 for the word to stay four digits.
			ushort[] datas = new ushort[4];

			// メジャーバージョンは１桁、マイナーバージョンは２桁表記の上１桁のみを格納する
			string fmt1 =
				hardwareKeyInfo.ProductID.ToString("X2") +	// 製品ID 2桁
				hardwareKeyInfo.VersionMajor.ToString("X1") +	// メジャーバージョン	1桁
				int.Parse(hardwareKeyInfo.VersionMinor.ToString("D2").Substring(0, 1)).ToString("X1");	// マイナーバージョン	1桁

			// UInt16型に変換
			ushort word1 = Convert.ToUInt16(fmt1, 16);

			datas[0] = word1;

			// Without a date the three words stay 0, and ProductConvInfo reads a start of 0 as no
			// date.
			ushort word2 = 0;
			ushort word3 = 0;
			ushort word4 = 0;

			// 日付が存在する場合は日付情報を格納
			if (hardwareKeyInfo.DateExist)
			{
				// ライセンス発行日、ライセンス有効期限日をDouble型に変換後整数値化して
				// 16進数文字列に変換
				string start = Convert.ToInt32(hardwareKeyInfo.StartDate.Date.ToOADate()).ToString("X6");
				// Each date becomes its whole OLE Automation serial padded to six hex digits, so
				// values up to 0xFFFFFF fit in the three words.
				string end = Convert.ToInt32(hardwareKeyInfo.EndDate.Date.ToOADate()).ToString("X6");

				// 格納用形式に変換
				word2 = Convert.ToUInt16(start.Substring(0, 4), 16);
				// Continuing the example, start "00AFC8" and end "00B135" pack as 0x00AF, 0xC800
				// ("C8" + "00") and 0xB135.
				word3 = Convert.ToUInt16(start.Substring(4, 2) + end.Substring(0, 2), 16);
				word4 = Convert.ToUInt16(end.Substring(2, 4), 16);
			}

			datas[1] = word2;
			datas[2] = word3;
			datas[3] = word4;

			return datas;
		}
	}
}
