/*
 * Holds the program's fixed user-facing text as static readonly strings: message-box and input-box
 * labels, date formats, and error, file, update-check, license, version and help messages. Nothing
 * here has behaviour. Many entries are composite-format templates whose {0} and {1} slots are
 * filled with String.Format. Several are assembled when the type initializes, from other fields
 * such as CRLF, CRLF2, FAIL and ファイル_エラー原因, so their text changes whenever one of those pieces
 * changes.
 */
namespace AlriDex.Common
{
    /// <summary>
    /// 共通項目クラス
    /// </summary>
    public static class CommonParams
    {
        /// <summary>
        /// [メッセージボックス] [タイトル] 情報
        /// </summary>
        public static readonly string メッセージ_タイトル_情報 = "情報";

        /// <summary>
        /// [メッセージボックス] [タイトル] エラー
        /// </summary>
        public static readonly string メッセージ_タイトル_エラー = "エラー";

        /// <summary>
        /// [メッセージボックス] [タイトル] 警告
        /// </summary>
        public static readonly string メッセージ_タイトル_警告 = "警告";

        /// <summary>
        /// [メッセージボックス] [タイトル] 中止
        /// </summary>
        public static readonly string メッセージ_タイトル_中止 = "中止";

        /// <summary>
        /// [メッセージボックス] [タイトル] デバッグテキスト
        /// </summary>
        public static readonly string メッセージ_タイトル_デバッグテキスト = "デバッグテキスト";

        /// <summary>
        /// [メッセージボックス] [フォント] ＭＳ ゴシック
        /// </summary>
        public static readonly string メッセージ_フォント_MSゴシック = "ＭＳ ゴシック";

        /// <summary>
        /// [メッセージボックス] [文字コード] shift_jis
        /// </summary>
        public static readonly string メッセージ_文字コード_Shift_JIS = "shift_jis";

        /// <summary>
        /// [インプットボックス] [タイトル] インプットボックス
        /// </summary>
        public static readonly string メッセージ_インプットボックス_タイトル = "インプットボックス";

        /// <summary>
        /// [インプットボックス] [テキスト] 値を入力してください。
        /// </summary>
        public static readonly string メッセージ_インプットボックス_テキスト = "値を入力してください。";

        /// <summary>
        /// [インプットボックス] [OK] OK ボタン
        /// </summary>
        public static readonly string メッセージ_インプットボックス_OK = "OK";

        /// <summary>
        /// [インプットボックス] [キャンセル] キャンセルリボタン
        /// </summary>
        public static readonly string メッセージ_インプットボックス_キャンセル = "キャンセル";

        /// <summary>
        /// System File Properties
        /// </summary>
        public static readonly string 表示形式_年月日 = "yyyy/MM/dd";
        /// <summary>
        /// In .NET custom formats the '/' in yyyy/MM/dd is replaced by the current culture's date
        /// separator. yyyyMMdd has no separator and always gives eight digits, which sort by date
        /// as plain text.
        /// </summary>
        public static readonly string 表示形式_年月日_yyyyMMdd = "yyyyMMdd";

        /// <summary>
        /// [Error] [Title] -
        /// </summary>
        public static readonly string エラー_パラメータエラー = "パラメータエラー";

        /// <summary>
        /// 連携データが作成できませんでした。
        /// </summary>
        public static readonly string エラー_連携データ作成失敗 = "連携データが作成できませんでした。";

        /// <summary>
        /// [Error] [Title] -
        /// </summary>
        public static readonly string エラー_オンラインサポート表示失敗 = "オンラインサポートページを表示できませんでした。";

        /// <summary>
        /// オンラインサポート
        /// </summary>
        public static readonly string エラー_オンラインサポート = "オンラインサポート";

        /// <summary>
        /// CRLF
        /// </summary>
        public static readonly string CRLF = "\r\n";
        /// <summary>
        /// Static field initializers run in declaration order, so CRLF2 and every later field built
        /// from CRLF, FAIL or ファイル_エラー原因 need those pieces declared above them. Moved below a user,
        /// a piece would read as null there, and concatenation would turn it into empty text.
        /// </summary>
        public static readonly string CRLF2 = CRLF + CRLF;

        /// <summary>
        /// 失敗しました
        /// </summary>
        public static readonly string FAIL = "失敗しました。";

        /// <summary>
        /// を保存しました。
        /// </summary>
        public static readonly string SAVE_SUCCESS = "を保存しました。";

        /// <summary>
        /// の保存に失敗しました。
        /// </summary>
        public static readonly string SAVE_FAIL = "の保存に" + FAIL;

        /// <summary>
        /// の読み込みに失敗しました。
        /// </summary>
        public static readonly string LOAD_FAIL = "の読み込みに" + FAIL;

        /// <summary>
        /// を追加しました。
        /// </summary>
        public static readonly string APPEND_SUCCESS = "を追加しました。";

        /// <summary>
        /// の追加に失敗しました。
        /// </summary>
        public static readonly string APPEND_FAIL = "の追加に" + FAIL;

        /// <summary>
        /// 見つかりませんでした。
        /// </summary>
        public static readonly string NOT_FOUND = "見つかりませんでした。";

        /// <summary>
        /// 値が不正です。
        /// </summary>
        public static readonly string INVALID_VALUE = "値が不正です。";

        /// <summary>
        /// 中止しました。
        /// </summary>
        public static readonly string STOP = "中止しました。";

        /// <summary>
        /// Exception
        /// </summary>
        public static readonly string 場所 = CommonParams.CRLF2 + "場所:" + CommonParams.CRLF;
        /// <summary>
        /// 場所 and 内容 each open with a blank line and close with a line break, so "A" + 内容 + "B"
        /// gives "A\r\n\r\n内容:\r\nB", with the appended text on its own line.
        /// </summary>
        public static readonly string 内容 = CommonParams.CRLF2 + "内容:" + CommonParams.CRLF;

        /// <summary>
        /// エディション確認
        /// </summary>
        public static readonly string ファイル_Seacd標準版ファイル拡張子 = ".isscd";
        /// <summary>
        /// Takes two slots: {0} is wrapped in single quotes, and {1} falls on the next line inside
        /// 「」 brackets.
        /// </summary>
        public static readonly string ファイル_エディション編集不可 = "'{0}' は、" + CommonParams.CRLF +  "「{1}」で開くことができません。";

        /// <summary>
        /// エラー
        /// </summary>
        public static readonly string ファイル_エラー原因 = "■エラー原因";
        /// <summary>
        /// String.Format(ファイル_オープンエラー, "a.txt", "reason") yields "ファイル 'a.txt' は開けませんでした。", then a
        /// blank line, "■エラー原因", a line break, and finally "reason".
        /// </summary>
        public static readonly string ファイル_オープンエラー = "ファイル '{0}' は開けませんでした。" + CommonParams.CRLF2 + ファイル_エラー原因 + CRLF +  "{1}";
        public static readonly string ファイル_オープンエラー_中止 = "ファイルがオープンされています。" + CommonParams.CRLF + "処理を中止します。";
        public static readonly string ファイル_出力 = "ファイルを出力しました。";

        /// <summary>
        /// Check Program Updates
        /// </summary>
        public static readonly string 最新版チェック_タイトル = "最新版のチェック";
        public static readonly string 最新版チェック_最新版無し = "新しい更新プログラムはありません";
        public static readonly string 最新版チェック_メンテナンス契約期間外 = "メンテナンス契約中ではありませんので、アップデートできません。";
        /// <summary>
        /// Unlike the CRLF-built messages, this one breaks its line with a bare \n.
        /// </summary>
        public static readonly string 最新版チェック_ライセンス認証無し = "ライセンス認証されていません。\nアップデートチェックは行えません。";

        /// <summary>
        /// Lisence Fail
        /// </summary>
        public static readonly string ライセンス_認証失敗 = "ライセンスは認証されませんでした。";
        /// <summary>
        /// Like 場所 and 内容, this heading carries its own blank line before and line break after, so
        /// it can sit directly between a message and its reason text.
        /// </summary>
        public static readonly string ライセンス_原因 = CommonParams.CRLF2 + "◆原因" + CommonParams.CRLF;
        public static readonly string ライセンス_保存完了後_認証失敗 = "保存は完了しましたが、ライセンスは認証されませんでした。" + CommonParams.CRLF + "終了します。";
        public static readonly string ライセンス_認証解除_失敗 = "ライセンス認証の解除は行えませんでした。" + CommonParams.CRLF + "再試行しますか？";


        /// <summary>
        /// [Lisence OK] of  some Message
        /// </summary>
        public static readonly string ライセンス_認証サーバー復旧_認証完了 = "認証サーバーへの接続が復旧し、ライセンスは認証されました。";
        public static readonly string ライセンス_認証サーバー障害_仮認証 = "認証サーバー接続障害により、ライセンスは認証されませんでした。" + CommonParams.CRLF2 + "認証サーバーへの接続が復旧するまで、通常使用可能にします。";

        /// <summary>
        /// Expiry date
        /// </summary>
        public static readonly string ライセンス_仮認証期限_タイトル = CommonParams.CRLF2 + "◆仮認証期限" + CommonParams.CRLF;
        public static readonly string ライセンス_仮認証期限_本日 = "本日";
        public static readonly string ライセンス_仮認証期限_明日 = "明日";
        public static readonly string ライセンス_仮認証期限_年月日_形式 = "yyyy/MM/dd";
        public static readonly string ライセンス_仮認証期限_時分_形式 = "HH:mm";
        public static readonly string ライセンス_仮認証期限_残り_時 = " まで (残り {0}時間)";
        public static readonly string ライセンス_仮認証期限_残り_分 = " まで (残り {0}分)";
        /// <summary>
        /// The remaining-time templates begin with a space and follow a formatted deadline.
        /// String.Format(ライセンス_仮認証期限_残り_時分, 3, 15) gives " まで (残り 3時間15分)", while 残り_時 and 残り_分
        /// each take a single number.
        /// </summary>
        public static readonly string ライセンス_仮認証期限_残り_時分 = " まで (残り {0}時間{1}分)";

        /// <summary>
        /// License message
        /// </summary>
        public static readonly string ライセンス_他プロセス_認証中 = "他のプロセスがライセンス認証中です。";
        public static readonly string ライセンス_USB_認識失敗 = "USBが認識されません";
        public static readonly string ライセンス_ライセンスID_認識失敗 = "ライセンスIDが認識されません";
        /// <summary>
        /// ライセンス_種類 takes one slot, and 種類_社内版 begins with a space, so filling the slot with 種類_USB
        /// + 種類_社内版 gives "ライセンス種類: USB (社内版)".
        /// </summary>
        public static readonly string ライセンス_種類 = "ライセンス種類: {0}";
        public static readonly string ライセンス_種類_不明 = "不明";
        public static readonly string ライセンス_種類_オンライン = "オンライン";
        public static readonly string ライセンス_種類_USB = "USB";
        public static readonly string ライセンス_種類_社内版 = " (社内版)";
        public static readonly string ライセンス_種類_ライセンスID = "ライセンスID";
        public static readonly string ライセンス_状態_無効 = "無効";
        public static readonly string ライセンス_状態_有効_仮認証 = "有効 (仮認証)";
        public static readonly string ライセンス_状態_有効 = "有効";
        /// <summary>
        /// 期間 starts with two spaces and takes two slots. 期間_形式 uses yyyy/M/d, which, unlike
        /// yyyy/MM/dd, leaves month and day without leading zeros.
        /// </summary>
        public static readonly string ライセンス_状態_期間 = "  (期間: {0}～{1})";
        public static readonly string ライセンス_状態_期間_形式 = "yyyy/M/d";
        public static readonly string ライセンス_状況 = "ライセンス状況: {0}";
        public static readonly string ライセンス_残り期間 = "残り{0}日 ({1}まで) ";
        public static readonly string ライセンス_体験版 = "体験版";
        public static readonly string ライセンス_サブスクリプション契約 = "サブスクリプション契約";
        /// <summary>
        /// ライセンス期間 has no slot and ends in ": ", so the period text is concatenated after it rather
        /// than formatted in.
        /// </summary>
        public static readonly string ライセンス期間 = "ライセンス期間: ";


        /// <summary>
        /// VersionInfo
        /// </summary>
        public static readonly string バージョン情報_組織名 = "組織名: {0}";
        public static readonly string バージョン情報_名前 = "名前: {0}";
        public static readonly string バージョン情報_プロダクトキー = "プロダクトキー: {0}";

        /// <summary>
        /// Help
        /// </summary>
        public static readonly string ヘルプ_インストールエラー_タイトル = "[インストールエラー]";
        /// <summary>
        /// Both install-error messages put the reinstall hint on a second line, with {0} as the
        /// name placed directly before "のアドオンモジュール".
        /// </summary>
        public static readonly string ヘルプ_インストールエラー_メッセージ = "ヘルプファイルがインストールされていません。" + CommonParams.CRLF + "{0}のアドオンモジュールの再インストールを行ってください。";
        public static readonly string オンラインサポート_表示エラー_タイトル = "オンラインサポートページ";
        public static readonly string オンラインサポート_表示エラー_メッセージ = "オンラインサポートページを表示できませんでした。";
        public static readonly string 操作マニュアル_インストールエラー_タイトル = "[インストールエラー]";
        public static readonly string 操作マニュアル_インストールエラー_メッセージ = "操作マニュアルがインストールされていません。" + CommonParams.CRLF + "{0}のアドオンモジュールの再インストールを行ってください。";
        /// <summary>
        /// The templated manual and guide names put {0} directly before the base name, so
        /// String.Format with "X" gives "X操作マニュアル.pdf". The two plain names below use the same base
        /// names without a prefix.
        /// </summary>
        public static readonly string ファイル_forRevit操作マニュアル_ファイル名 = "{0}操作マニュアル.pdf";
        public static readonly string ファイル_操作マニュアル_ファイル名 = "操作マニュアル.pdf";
        public static readonly string ファイル_forRevitユーザーガイド_ファイル名 = "{0}ユーザーガイド.pdf";
        public static readonly string ファイル_ユーザーガイド_ファイル名 = "ユーザーガイド.pdf";

        /// <summary>
        /// Log4net
        /// </summary>
        public static readonly string ファイル_Log4NetConfig_ファイル名 = "Log4net.Config.xml";
    }
}
