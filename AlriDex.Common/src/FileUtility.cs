/*
 * File helpers that read bytes, text or lines with a named encoding, or open a writer. They fail
 * differently. LoadBytes lets I/O exceptions propagate, and ReadFileReturnText returns null for a
 * missing file. ReadFile and OpenStreamWriter catch exceptions through ExceptionUtility.Try, log
 * them at debug level, and return whatever they have built.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Web.Script.Serialization;

namespace AlriDex.Common
{
    /// <summary>
    /// ファイル関連ユーティリティクラス
    /// </summary>
    public static class FileUtility
    {
        /// <summary>
        /// バイナリファイルをbyte配列で取り出すメソッド
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns>byte配列</returns>
        public static byte[] LoadBytes(string filePath)
        {
            byte[] data = null;
            // FileMode.Open throws if the file is missing; the whole length is read in a single
            // call.
            using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(fileStream))
                {
                    data = reader.ReadBytes((int)fileStream.Length);
                }
            }
            return data;
        }

        /// <summary>
        /// 文字コード指定のファイル読込み（テキストファイル用）
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="encode">エンコード</param>
        /// <returns>読込みデータ</returns>
        public static string ReadFileReturnText(string filePath, Encoding encode)
        {
            if (File.Exists(filePath) == true)
            {
                return File.ReadAllText(filePath, encode);
            }

            return null;
        }

        /// <summary>
        /// 文字コード指定のファイル読込み
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="encode">エンコード</param>
        /// <returns>読込みデータ</returns>
        public static IList<string> ReadFile(string filePath, string encode)
        {
            //読込みレコードリスト
            List<string> readRecords = new List<string>();

            // Exceptions are swallowed, so a missing file gives an empty list and a failure midway
            // returns the lines read before it. An encoding name such as
            // CommonParams.メッセージ_文字コード_Shift_JIS selects the decoding.
            ExceptionUtility.Try(() =>
            {
                using (StreamReader sr = new StreamReader(filePath, Encoding.GetEncoding(encode)))
                {
                    while (sr.Peek() >= 0)
                    {   // ファイルから一行読み込む
                        string line = sr.ReadLine();

                        //読込みレコードリストに読込みデータを格納
                        readRecords.Add(line);
                    }
                }
            });

            return readRecords;
        }

        /// <summary>
        /// 文字コード指定ファイル書込みStreamWriterを開く
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="encode">文字コード</param>
        /// <returns>StreamWriter</returns>
        public static StreamWriter OpenStreamWriter(string filePath, string encode)
        {
            StreamWriter sw = null;
            // FileMode.Create truncates an existing file, and FileShare.None locks it until the
            // writer is disposed, which is the caller's job. Any failure, such as an unknown
            // encoding name, returns null.
            ExceptionUtility.Try(() =>
            {
                //ファイルストリームを開く
                FileStream fileStream = new FileStream(Path.Combine(filePath), FileMode.Create, FileAccess.Write, FileShare.None);

                //ストリームライターを取得
                sw = new StreamWriter(fileStream, Encoding.GetEncoding(encode));
            });
            return sw;
        }
    }
}
