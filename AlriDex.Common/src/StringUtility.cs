using System;
using System.Text;

namespace AlriDex.Common
{
    /// <summary>文字列に関するユーティリティ</summary>
    public static class StringUtility
    {
        #region 文字幅調整関連
        /// <summary>
        /// StringのPadRight拡張メソッド
        /// ※文字幅を正確に調整できるようにした
        /// </summary>
        /// <param name="str">調整する文字列</param>
        /// <param name="totalWidth">合計幅</param>
        /// <returns>文字幅調整した文字列</returns>
        public static string PadRight(string str, int totalWidth)
        {
            if (str == null)
            {
                return "";
            }

            // Each character that takes 2 Shift_JIS bytes counts as double width. Example: "あa" is
            // 3 bytes and 2 chars, so a totalWidth of 10 becomes 9, and the padded text fills 10
            // byte columns.
            totalWidth -= Encoding.GetEncoding(CommonParams.メッセージ_文字コード_Shift_JIS).GetByteCount(str) - str.Length;
            // When the text is wider than totalWidth, no padding is added and the string is never
            // truncated.
            totalWidth = Math.Max(0, totalWidth);   // -値補正

            return str.PadRight(totalWidth);
        }
        #endregion

        #region メッセージフォーマット関連

        /// <summary>
        /// 英語・日本語のフォーマットメッセージを返す
        /// （フォーマットされる可能性があるため動的対応）
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string GetMessage(string format, params string[] args)
        {
            // This always gives the Japanese form. No language is chosen here.
            return GetJPMessage(format, args);
        }

        /// <summary>
        /// 日本語のフォーマットメッセージを返す
        /// （フォーマットされる可能性があるため動的対応）
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string GetJPMessage(string format, params string[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// 付帯フォーマット文字列をワード配列で置き換え呼出し
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="words"></param>
        /// <returns></returns>
        public static string GetFormatAryMessage(string msg, params string[] words)
        {
            if(words == null) { return msg; }
            // Placeholders are 1-based and two-digit: words[0] replaces "%s01", words[1] replaces
            // "%s02". From "%s100" onward the form becomes three digits.
            var i = 1;
            foreach (var word in words)
            {
                // Replacements happen in sequence, so a word that contains a later placeholder
                // such as "%s02" gets replaced too. A null msg throws.
                msg = msg.Replace($"%s{i:D2}", word); i++;
            }

            return msg;
        }



        #endregion
        #region 指定文字置換関連

        /// <summary>
        /// 指定文字を置換する
        /// </summary>
        /// <param name="org"></param>
        /// <param name="remove"></param>
        /// <param name="replace"></param>
        /// <returns></returns>
        public static string GetReplaceString(string org, string remove, string replace)
        {
            return org.Replace(remove, replace);
        }

        #endregion
    }
}
