/*
 * Splits delimited text, character by character, into one string array per record without trimming
 * or converting any field. A small state machine tracks whether it is inside quotes and whether
 * the current field has begun. A shared closure ends each record: it counts rows, drops blank
 * lines on request and records the widest record for the completion callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic
{
    /// <summary>
    /// 区切り文字テキスト（CSV/TSV）を加工せずにレコード単位のフィールド配列として読み込む
    /// </summary>
    public static class CsvRawReader
    {
        /// <summary>
        /// ファイルを読み込み、レコードごとのフィールド配列を返す。
        /// ダブルクォートで囲まれたフィールドは区切り文字・改行・""（クォート）を含められる。
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="encoding">文字コード</param>
        /// <param name="delimiter">区切り文字</param>
        /// <param name="newLine">改行文字列</param>
        /// <param name="skipEmptyLines">空行を読み飛ばすか</param>
        /// <param name="completed">読込完了時に（最大列数, 最終行番号）を通知する</param>
        public static List<string[]> ReadRecordsAsFields(string path, Encoding encoding, string delimiter, string newLine, bool skipEmptyLines, Action<int, long> completed = null)
        {
            if (string.IsNullOrEmpty(delimiter)) throw new ArgumentException(nameof(delimiter));
            if (string.IsNullOrEmpty(newLine)) throw new ArgumentException(nameof(newLine));

            string text = File.ReadAllText(path, encoding);
            var records = new List<string[]>();
            var fields = new List<string>();
            var field = new StringBuilder();
            int maxCols = 0;
            long row = 0;
            bool inQuotes = false;
            bool fieldStarted = false;
            int pos = 0;

            Action endRecord = () =>
            {
                fields.Add(field.ToString());
                field.Clear();
                fieldStarted = false;
                row++;
                // A blank line produces exactly one empty field, so only that shape is dropped.
                // The row counter still counts it, so the reported row count includes skipped
                // lines.
                if (!(skipEmptyLines && fields.Count == 1 && fields[0].Length == 0))
                {
                    records.Add(fields.ToArray());
                    if (fields.Count > maxCols) maxCols = fields.Count;
                }
                fields.Clear();
            };

            while (pos < text.Length)
            {
                char c = text[pos];
                if (inQuotes)
                {
                    if (c == '"')
                    {
                        // Inside quotes, a doubled quote becomes one literal quote. A single quote
                        // ends the quoted part but leaves fieldStarted set, so any text after it
                        // is added to the same field.
                        if (pos + 1 < text.Length && text[pos + 1] == '"')
                        {
                            field.Append('"');
                            pos += 2;
                            continue;
                        }
                        inQuotes = false;
                        pos++;
                        continue;
                    }
                    // Delimiters and newlines inside quotes are kept as data, and an unclosed
                    // quote takes in the rest of the file.
                    field.Append(c);
                    pos++;
                    continue;
                }

                // A quote starts quoting only as the first character of a field; later quotes are
                // literal. For example, a,"b,""c""" gives the fields a and b,"c".
                if (c == '"' && !fieldStarted)
                {
                    inQuotes = true;
                    fieldStarted = true;
                    pos++;
                    continue;
                }
                // The delimiter is matched before the newline, and each is matched as a whole
                // string. So with "\r\n" as newLine, a lone "\n" stays inside the field.
                if (string.CompareOrdinal(text, pos, delimiter, 0, delimiter.Length) == 0)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                    fieldStarted = false;
                    pos += delimiter.Length;
                    continue;
                }
                if (string.CompareOrdinal(text, pos, newLine, 0, newLine.Length) == 0)
                {
                    endRecord();
                    pos += newLine.Length;
                    continue;
                }
                field.Append(c);
                fieldStarted = true;
                pos++;
            }

            // 最終行（改行で終わらない場合）
            if (fieldStarted || field.Length > 0 || fields.Count > 0)
                endRecord();

            // Text that ends in a newline adds no extra empty record. A final line without a
            // newline was closed just above. completed receives the widest field count and the
            // total row count.
            completed?.Invoke(maxCols, row);
            return records;
        }
    }
}
