/*
 * Static, stateless text helpers: counting substrings, making file names valid, replacing control
 * characters, checking numeric text, parsing tab-separated clipboard text into a grid, and
 * comparing strings so that embedded numbers sort by value. Most of the file handles index labels,
 * which are runs of half- or full-width digits or letters used as counters. GetIndexLabelType
 * classifies one character, and the position finders use it to locate a run. GetIndexLabelValue
 * and GetIndexLabel convert between a run and a zero-based value. IncrementIndexLabel uses the
 * last run in a text, and CompareNumberTo uses the first-run finder to line up digit runs.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Belnedex.Utilities
{
	/// <summary>
	/// テキスト関係の関数群.
	/// </summary>
	public static class TextTools
	{
		/// <summary>
		/// 文字列の中にある、指定した文字列をカウントする.
		/// </summary>
		/// <param name="text">検索する文字列.</param>
		/// <param name="find">探し出す文字列.</param>
		/// <returns>見つかった数.</returns>
		public static int GetSubstringCount(string text, string find)
		{
			// Counts non-overlapping matches, because each search resumes at the end of the
			// previous hit: "aaaa" with "aa" gives 2 (hits at 0 and 2). An empty text returns 0
			// without searching.
			int count = 0;
			int pos = 0;
			while (pos < text.Length)
			{
				int findPos = text.IndexOf(find, pos);
				if (findPos < 0)
				{
					break;
				}
				count++;
				pos = findPos + find.Length;
			}
			return count;
		}
		/// <summary>
		/// ファイル名として適正な文字列に変更する.
		/// </summary>
		/// <param name="text">適正化する文字列.</param>
		/// <returns>適正化した文字列.</returns>
		public static string GetValidateFileName(string text)
		{
			// タブを半角スペースへ.
			// パスに使う文字をすべて全角へ.

			text = text.Replace('\\', '￥');
			// Path separators and reserved characters become full-width look-alikes before the
			// removal loop below, so they survive as visible text instead of being deleted:
			// "a/b:c" becomes "a／b：c".
			text = text.Replace('\t', ' ');
			text = text.Replace('/', '／');
			text = text.Replace(':', '：');
			text = text.Replace('*', '＊');
			text = text.Replace('?', '？');
			text = text.Replace('\"', '″');
			text = text.Replace('<', '＜');
			text = text.Replace('>', '＞');
			text = text.Replace('|', '｜');
			// Only the whole Environment.NewLine sequence is removed here; a lone CR or LF is
			// dropped by the loop below wherever the platform lists control characters as invalid.
			text = text.Replace(Environment.NewLine, "");

			// そもそもパスに使えない文字を削除.
			char[] invalidChars = Path.GetInvalidFileNameChars();
			// The platform supplies this set, so what gets dropped differs by OS; the full-width
			// replacements made above are not in it and stay.
			foreach (char c in invalidChars)
			{
				text = text.Replace(c.ToString(), "");
			}
			return text;
		}
		/// <summary>
		/// コントロールコードを置き換える.
		/// </summary>
		/// <param name="text">置き換え対象の文字列.</param>
		/// <param name="newStr">代わりの文字列.</param>
		/// <returns>処理済みの文字列.</returns>
		public static string ReplaceControlChars(string text, string newStr)
		{
			// A null input returns null rather than an empty string. Otherwise each char from
			// U+0000 to U+001F, including tab, CR and LF, is replaced separately, so "a\r\nb" with
			// "_" gives "a__b".
			string resultStr = null;
			if (text != null)
			{
				resultStr = "";
				foreach (char c in text)
				{
					if (c >= 0 && c <= 0x001F)
					{
						// An empty or null newStr deletes control characters, since concatenating
						// either adds nothing.
						resultStr += newStr;
					}
					else
					{
						resultStr += c.ToString();
					}
				}
			}
			return resultStr;
		}

		/// <summary>
		/// 文字列が純粋な数値であるかどうか.
		/// 必ず 0-9 の文字を含んでいないと数値と判定しない.
		/// 整数、小数判定はするが、有効な数値であるかは検証していない.
		/// 符号やカンマが含まれていても良い.
		/// 1つでも数値でない文字があったら false になる.
		/// </summary>
		/// <param name="text">文字列.</param>
		/// <returns>数値であるなら true.</returns>
		public static bool IsNumberText(string text)
		{
			// The text is trimmed, so surrounding whitespace is allowed, but it is not
			// null-checked. Sign, point and comma are accepted anywhere and any number of times,
			// so "1-2..3" passes. The only rules are that each char is a digit or one of those
			// four, and that at least one digit occurs.
			bool result = true;
			bool isNumberChar = false;
			string s = text.Trim();
			foreach (char c in s)
			{
				if (c >= '0' && c <= '9')
				{
					isNumberChar = true;
				}
				else
				{
					switch (c)
					{
					case '+':
					case '-':
					case '.':
					case ',':
						break;
					default:
						result = false;
						break;
					}
				}
				if (result == false)
				{
					break;
				}
			}
			// Empty or whitespace-only text, or text such as "+-.,", reaches here with result
			// still true but no digit seen, and is rejected.
			if (result && !isNumberChar)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// インデックスラベルの種類.
		/// </summary>
		public enum IndexLabelTypes
		{
			/// <summary>
			/// None marks a character outside all six ranges; GetIndexLabel returns an empty string
			/// for it and GetIndexLabelValue returns -1.
			/// </summary>
			None,
			半角数字,
			全角数字,
			半角大文字アルファベット,
			半角小文字アルファベット,
			全角大文字アルファベット,
			全角小文字アルファベット,
		};
		/// <summary>
		/// 文字から、インデックスラベルの種類を判定する.
		/// </summary>
		/// <param name="c">半角数字 '0'-'9',全角数字 ０-９,半角大文字 'A'-'Z',半角小文字 'a'-'z',全角大文字 'Ａ'-'Ｚ',全角小文字 'ａ'-'ｚ'</param>
		/// <returns>先頭文字列の種別. 判別できない場合は、 None
		/// </returns>
		public static IndexLabelTypes GetIndexLabelType(char c)
		{
			// Each set is contiguous in Unicode (the full-width digits and letters lie between
			// U+FF10 and U+FF5A), so one range test per set is enough.
			IndexLabelTypes indexLabelType = IndexLabelTypes.None;

			if (c >= '0' && c <= '9')
			{
				indexLabelType = IndexLabelTypes.半角数字;
			}
			else if (c >= '０' && c <= '９')
			{
				indexLabelType = IndexLabelTypes.全角数字;
			}
			else if (c >= 'A' && c <= 'Z')
			{
				indexLabelType = IndexLabelTypes.半角大文字アルファベット;
			}
			else if (c >= 'a' && c <= 'z')
			{
				indexLabelType = IndexLabelTypes.半角小文字アルファベット;
			}
			else if (c >= 'Ａ' && c <= 'Ｚ')
			{
				indexLabelType = IndexLabelTypes.全角大文字アルファベット;
			}
			else if (c >= 'ａ' && c <= 'ｚ')
			{
				indexLabelType = IndexLabelTypes.全角小文字アルファベット;
			}
			return indexLabelType;
		}

		/// <summary>
		/// インデックスラベルのインデックスの開始文字を取得する.
		/// </summary>
		/// <param name="indexLabelType">IndexLabelTypes</param>
		/// <returns>開始文字</returns>
		private static char GetIndexLabelStartChar(IndexLabelTypes indexLabelType)
		{
			// Gives the character that counts as the first symbol of each set, used to shift
			// characters into or out of the half-width 'A' range; None falls through to '0'.
			char startChar = '0';
			switch (indexLabelType)
			{
				case IndexLabelTypes.半角数字:
					startChar = '0';
					break;
				case IndexLabelTypes.全角数字:
					startChar = '０';
					break;
				case IndexLabelTypes.半角大文字アルファベット:
					startChar = 'A';
					break;
				case IndexLabelTypes.半角小文字アルファベット:
					startChar = 'a';
					break;
				case IndexLabelTypes.全角大文字アルファベット:
					startChar = 'Ａ';
					break;
				case IndexLabelTypes.全角小文字アルファベット:
					startChar = 'ａ';
					break;
			}
			return startChar;
		}

		/// <summary>
		/// 先頭文字列からインデックスラベルの値を判定する.
		/// </summary>
		/// <param name="indexLavel"> 半角数字 '0'-'9',全角数字 ０-９,半角大文字 'A'-'Z',半角小文字 'a'-'z',全角大文字 'Ａ'-'Ｚ',全角小文字 'ａ'-'ｚ' で構成される文字列.</param>
		/// <returns> 判別できない場合は、 -1.
		/// </returns>
		public static int GetIndexLabelValue(string indexLavel)
		{
			// The label type is taken from the first character only, and an empty string gives -1.
			// "Ｃ1" is read as full-width uppercase: only "Ｃ" matches, so the result is 2.
			int result = -1;
			if (indexLavel.Length > 0)
			{
				result = GetIndexLabelValue(indexLavel, GetIndexLabelType(indexLavel[0]));
			}
			return result;
		}
		/// <summary>
		/// 先頭文字列から指定したインデックスラベルの値を判定する.
		/// </summary>
		/// <param name="indexLavel">半角数字 '0'-'9',全角数字 ０-９,半角大文字 'A'-'Z',半角小文字 'a'-'z',全角大文字 'Ａ'-'Ｚ',全角小文字 'ａ'-'ｚ' で構成される文字列.</param>
		/// <param name="labelType">インデックスラベルの種別.</param>
		/// <returns>インデックスラベルの値.値であるが、負数は入らない.判別できない場合は、 -1.</returns>
		public static int GetIndexLabelValue(string indexLavel, IndexLabelTypes labelType)
		{
			int result = -1;
			if (indexLavel.Length > 0)
			{
				// None matches no case and keeps -1.
				switch (labelType)
				{
					case IndexLabelTypes.半角数字:
						{
							int length = 0;
							// Half-width digits use the last run anywhere in the string, not a
							// leading one: "ab12cd34" reads "34". Text with no digits gives 0
							// rather than -1. The digits are passed to ConvertValue.ToInt
							// unchanged.
							int pos = GetLastIndexLabelPosition(indexLavel, labelType, out length);
							if (pos >= 0)
							{
								result = ConvertValue.ToInt(indexLavel.Substring(pos, length));
							}
							else
							{
								result = 0;
							}
						}
						break;
					case IndexLabelTypes.全角数字:
						{
							// Only the leading run of full-width digits is mapped to half-width
							// and re-read through the one-argument overload, so "１２ab" is read as
							// "12". If the first char is not a full-width digit, s stays empty and
							// the result is -1.
							string s = "";
							for (int i = 0; i < indexLavel.Length; i++)
							{
								if (GetIndexLabelType(indexLavel[i]) != labelType)
								{
									break;
								}
								s += (char)(('0') + (indexLavel[i] - '０'));
							}
							result = GetIndexLabelValue(s);
						}
						break;
					case TextTools.IndexLabelTypes.半角大文字アルファベット:
						{
							// Reads the leading run as bijective base 26 with A=1 through Z=26,
							// then subtracts one so values start at 0. "A" gives 0, "Z" gives 25,
							// "AA" gives 1*26+1-1 = 26, "AZ" gives 1*26+26-1 = 51. If the first
							// char is outside A to Z, result stays 0 and becomes -1.
							result = 0;
							for (int i = 0; i < indexLavel.Length; i++)
							{
								if (GetIndexLabelType(indexLavel[i]) != labelType)
								{
									break;
								}
								result = result * 26 + (indexLavel[i] - 'A' + 1);
							}
							result--;
						}
						break;
					case TextTools.IndexLabelTypes.半角小文字アルファベット:
					case TextTools.IndexLabelTypes.全角大文字アルファベット:
					case TextTools.IndexLabelTypes.全角小文字アルファベット:
						{
							// The other letter sets are shifted onto 'A' to 'Z' by their own start
							// character and read through the uppercase path, so "ｂａ" becomes "BA"
							// and gives 52.
							string s = "";
							char startChar = GetIndexLabelStartChar(labelType);
							for (int i = 0; i < indexLavel.Length; i++)
							{
								if (GetIndexLabelType(indexLavel[i]) != labelType)
								{
									break;
								}
								s += (char)(('A') + (indexLavel[i] - startChar));
							}
							result = GetIndexLabelValue(s);
						}
						break;
				}
			}
			return result;
		}
		/// <summary>
		/// 値からインデックスラベルを作成する.
		/// </summary>
		/// <param name="value">インデックスラベルの値.
		/// システム的には 0 から始まる.</param>
		/// <param name="indexLabelType">インデックスラベルの種別.</param>
		/// <returns>インデックスラベルの文字列.</returns>
		public static string GetIndexLabel(int value, IndexLabelTypes indexLabelType)
		{
			// None gives an empty string.
			string result = "";
			switch (indexLabelType)
			{
				case IndexLabelTypes.半角数字:
					result = value.ToString();
					break;
				case IndexLabelTypes.全角数字:
					{
						// Each digit of the decimal form is shifted into the full-width range, so
						// 105 becomes "１０５".
						string s = value.ToString();
						for (int i = 0; i < s.Length; i++)
						{
							result += (char)(('０') + s[i] - '0');
						}
					}
					break;
				case IndexLabelTypes.半角大文字アルファベット:
				case IndexLabelTypes.半角小文字アルファベット:
				case IndexLabelTypes.全角大文字アルファベット:
				case IndexLabelTypes.全角小文字アルファベット:
					// This is the inverse of the base-26 reading in GetIndexLabelValue, so a value
					// round-trips: 51 gives "AZ" and back.
					result = GetAlphabetIndexLabel(value, indexLabelType);
					break;
			}
			return result;
		}
		/// <summary>
		/// アルファベットで、値からインデックスラベルを作成する.
		/// </summary>
		/// <param name="value">システム的には 0 から始まる.</param>
		/// <param name="indexLabelType">インデックスラベルの種別.</param>
		/// <returns>インデックスラベルの文字列.</returns>
		private static string GetAlphabetIndexLabel(int value, IndexLabelTypes indexLabelType)
		{
			string result = "";
			// There are 26 letters per place. Half-width uppercase keeps the initial 'A', and the
			// other three sets take their own start character.
			int len = 'Z' - 'A' + 1;
			char startChar = 'A';
			switch (indexLabelType)
			{
				case IndexLabelTypes.半角小文字アルファベット:
				case IndexLabelTypes.全角大文字アルファベット:
				case IndexLabelTypes.全角小文字アルファベット:
					startChar = GetIndexLabelStartChar(indexLabelType);
					break;
			}
			// Shifting to 1-based makes the loop bijective base 26: each step takes (value-1)%26
			// as the next letter from the right and keeps (value-1)/26. For 27, value 28 yields
			// 'B' with 1 left, then 'A', giving "AB". Value 0 gives "A", and -1 gives an empty
			// string because the loop never runs.
			value++;
			// ちょっと除算テクでうまく作ろうと思ったが100超になると、少し値が異なるので地道に作る.
			while (value > 0)
			{
				result = (char)(startChar + (value - 1) % len) + result;
				value = (value - 1) / len;
			}
			return result;
		}
		/// <summary>
		/// インデックスラベルをインクリメントさせる.
		/// デフォルトは半角数字.
		/// </summary>
		/// <param name="text">半角数字 '0'-'9',全角数字 ０-９,半角大文字 'A'-'Z',半角小文字 'a'-'z',全角大文字 'Ａ'-'Ｚ',全角小文字 'ａ'-'ｚ' で構成される文字列</param>
		/// <returns>インクリメントしたインデックスラベルの文字列.</returns>
		public static string IncrementIndexLabel(string text)
		{
			// Only half-width digits are looked for here, so "Copy(ａ)" counts as having no label
			// and becomes "Copy(ａ)2".
			return IncrementIndexLabel(text, IndexLabelTypes.半角数字);
		}
		/// <summary>
		/// インデックスラベルをインクリメントさせる.
		/// </summary>
		/// <param name="text">半角数字 '0'-'9',全角数字 ０-９,半角大文字 'A'-'Z',半角小文字 'a'-'z',全角大文字 'Ａ'-'Ｚ',全角小文字 'ａ'-'ｚ' で構成される文字列</param>
		/// <param name="indexLabelType">インデックスラベルの種別.</param>
		/// <returns>インクリメントしたインデックスラベルの文字列.</returns>
		public static string IncrementIndexLabel(string text, IndexLabelTypes indexLabelType)
		{
			string result = "";
			int length = 0;
			// Works on the last run of the chosen type and keeps the text before and after it, so
			// "v1.09b" becomes "v1.10b". posEnd only matters when a run was found.
			int pos = GetLastIndexLabelPosition(text, indexLabelType, out length);
			int posEnd = pos + length - 1;
			if (pos < 0)
			{
				// もとの数字が見つからないなら、"2" を付加しておしまい.
				char c = '\0';
				// With no run found, the set's second symbol is appended: "file" becomes "file2",
				// or "fileB" for half-width uppercase.
				switch (indexLabelType)
				{
					case IndexLabelTypes.半角数字:
						c = '2';
						break;
					case IndexLabelTypes.全角数字:
						c = '２';
						break;
					case IndexLabelTypes.半角大文字アルファベット:
						c = 'B';
						break;
					case IndexLabelTypes.半角小文字アルファベット:
						c = 'b';
						break;
					case IndexLabelTypes.全角大文字アルファベット:
						c = 'Ｂ';
						break;
					case IndexLabelTypes.全角小文字アルファベット:
						c = 'ｂ';
						break;
				}
				result = text + c;
			}
			else
			{
				string oldStr = text.Substring(pos, (posEnd - pos + 1));
				if (indexLabelType == IndexLabelTypes.半角数字
					|| indexLabelType == IndexLabelTypes.全角数字)
				{
					int i;
					// Carries on characters rather than parsing a number, so width and leading
					// zeros are kept: "099" becomes "100" and "009" becomes "010". Checking both
					// '9' and '９' lets one loop serve both digit widths.
					for (i = oldStr.Length - 1; i >= 0; i--)
					{
						string s = oldStr.Substring(i, 1);
						// 9 なら、繰り上がる.
						if (s[0] == '9')
						{
							// 既存の文字を除去.
							oldStr = oldStr.Remove(i, 1);
							// 数字 0 を挿入.
							oldStr = oldStr.Insert(i, "0");
						}
						else if (s[0] == '９')
						{
							// 既存の文字を除去.
							oldStr = oldStr.Remove(i, 1);
							// 数字 ０ を挿入.
							oldStr = oldStr.Insert(i, "０");
						}
						// 9以外なら、インクリメントして終わり.
						else
						{
							char[] ca = oldStr.ToCharArray(i, 1);
							// Incrementing the code point of a digit below 9 stays within the same
							// digit set, half- or full-width.
							ca[0]++;
							// 既存の数字除去.
							oldStr = oldStr.Remove(i, 1);
							// インクリメントした数字挿入.
							oldStr = oldStr.Insert(i, ca[0].ToString());
							break;
						}
					}
					// 全て繰り上がった場合、先頭に 1 を挿入.
					if (i < 0)
					{
						// Reaching here means every digit was 9 and is now 0, as when "99" becomes
						// "00". The first character decides which width of 1 to prepend, giving
						// "100".
						string comp = oldStr.Substring(0, 1);
						if (comp[0] >= '0' && comp[0] <= '9')
						{
							oldStr = "1" + oldStr;
						}
						else
						{
							oldStr = "１" + oldStr;
						}
					}
				}
				else
				{
					// Letter labels go through their value and back, which handles carry and
					// growth in length: "AZ" is 51, plus 1 is 52, which gives "BA"; "Z" becomes
					// "AA".
					int indexValue = GetIndexLabelValue(oldStr, indexLabelType) + 1;
					oldStr = GetIndexLabel(indexValue, indexLabelType);
				}

				// インクリメントしたラベルを付加.
				result = text.Substring(0, pos) + oldStr + text.Substring(posEnd + 1);
			}
			return result;
		}
		/// <summary>
		/// 数値ラベルの最初の位置を取得する.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="indexLabelType"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public static int GetFirstIndexLabelPosition(string text, IndexLabelTypes indexLabelType, out int length)
		{
			// Returns the start of the first maximal run of the given type and sets length. Null,
			// empty or no match gives -1 with length 0. "ab12c34" gives 2 with length 2.
			int pos = -1;
			int endPos = -1;
			length = 0;
			if (text != null && text.Length != 0)
			{
				// IndexOf では、ややこしい文字が怖いからマニュアル検索.
				for (int i = 0; i < text.Length; i++)
				{
					if (GetIndexLabelType(text[i]) == indexLabelType)
					{
						if (pos < 0)
						{
							pos = i;
						}
						endPos = i;
					}
					else if (endPos >= 0)
					{
						// 終端が見つかれば、もう判定続けない.
						break;
					}
				}
				if (pos >= 0)
				{
					length = endPos - pos+1;
				}
			}
			return pos;
		}
		/// <summary>
		/// 数値ラベルが含まれている最後の位置を取得する.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="indexLabelType"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public static int GetLastIndexLabelPosition(string text, IndexLabelTypes indexLabelType, out int length)
		{
			// Mirrors the first-run search from the end: pos moves left while the run continues
			// and endPos keeps the run's last char, so "ab12c34" gives 5 with length 2.
			int pos = -1;
			int endPos = -1;
			length = 0;
			if (text != null && text.Length != 0)
			{
				// LastIndexOf では、ややこしい文字が怖いからマニュアル検索.
				for (int i = text.Length - 1; i >= 0; i--)
				{
					if (GetIndexLabelType(text[i]) == indexLabelType)
					{
						pos = i;
						if (endPos < 0)
						{
							endPos = i;
						}
					}
					else if (pos >= 0)
					{
						// 終端が見つかれば、もう判定続けない.
						break;
					}
				}
				if (pos >= 0)
				{
					length = endPos - pos + 1;
				}
			}
			return pos;
		}

		/// <summary>
		/// クリップボードのテキストを 行列単位の配列に戻す.
		/// </summary>
		/// <param name="clipboardText"></param>
		/// <returns></returns>
		public static string[,] ToMatrixText(string clipboardText)
		{
			// 末尾が改行なら削除する.
			// Windowsであれば ... 改行 + Macであれば ... 改行"\r"だけになるかもだけど.
			if (clipboardText.Length >= Environment.NewLine.Length
				&& (clipboardText.Substring(clipboardText.Length - Environment.NewLine.Length, Environment.NewLine.Length) == Environment.NewLine))
			{
				// Only one trailing line break is removed, so a final row that ends with a break
				// adds no empty row; any further breaks still do.
				clipboardText = clipboardText.Substring(0, clipboardText.Length - Environment.NewLine.Length);
			}

			// A tab ends a cell, and CRLF or LF ends a row; a lone CR is kept as data. line
			// collects rows, strings the current row and s the current cell.
			List<List<string>> line = new List<List<string>>();
			List<string> strings = new List<string>();
			string s = "";
			int lineCount = 0;

			for (int i = 0; i < clipboardText.Length; i++)
			{
				char c = clipboardText[i];
				switch (c)
				{
					case '\t':
						strings.Add(s);
						s = "";
						break;
					case '\"':
						{
							// まだ何もないということは、開始の印.
							if (s.Length == 0)
							{
								// 終端を判定して、途中で撤退し、続行させるべし.
								// 以下のパターンのどれか.
								// "\t
								// "\r\n
								// "\n
								// "
								int j = -1;
								// A quote at the start of a cell opens a quoted cell. Its end is
								// the nearest quote followed by tab, CRLF or LF, and failing
								// those, the last quote in the text. That fallback can find the
								// opening quote itself, so j stays -1 only when the quote is the
								// final char.
								if (clipboardText.Length - i >= 2)
								{
									j = clipboardText.IndexOf("\"\t", i + 1);
									foreach (string rowEndMark in new[] { "\"\r\n", "\"\n" })
									{
										int rowEnd = clipboardText.IndexOf(rowEndMark, i + 1);
										if (rowEnd >= 0 && (j < 0 || rowEnd < j))
										{
											j = rowEnd;
										}
									}
									if (j < 0)
									{
										j = clipboardText.LastIndexOf('\"', clipboardText.Length - 1);
									}
								}
								if (j >= 0)
								{
									// 中を取り出して、途中にタブか改行があれば両端のダブルクォートはずす.
									s = clipboardText.Substring(i, j - i + 1);
									// 取り出す段階では、本当に最低限のパースしかしちゃだめ、あくまでタブ区切りテキストなので.
									if (s.IndexOf('\t', 0) >= 0
										|| s.IndexOf('\n', 0) >= 0)
									{
										// The quotes are kept unless the cell spans a tab or LF.
										// In a<tab>"x<tab>y"<tab>b the quote at 2 closes at 6, and
										// the row is a, x<tab>y, b.
										s = s.Substring(1, s.Length - 2);
									}
									// Setting i to the closing quote lets the loop's increment
									// resume at the delimiter after it, which then closes the cell
									// or row as usual.
									i = j;
								}
								else
								{
									s = clipboardText.Substring(i, clipboardText.Length - i);
									i = clipboardText.Length - 1;
								}
							}
							else
							{
								// A quote after other characters is ordinary data.
								s += c;
							}
						}
						break;
					case '\r':
						if (clipboardText.IndexOf("\r\n", i) == i) // 改行コードなら
						{
							// 行末に来たので、次の行へ.
							strings.Add(s);
							line.Add(strings);
							strings = new List<string>();
							s = "";
							// Skips the LF of the pair so it does not end a second, empty row.
							i++;
							break;
						}
						s += c;
						break;
					case '\n':
						// 行末に来たので、次の行へ.
						strings.Add(s);
						line.Add(strings);
						strings = new List<string>();
						s = "";
						break;
					default:
						s += c;
						break;
				}
			}
			// The last cell and row are always added, so empty input yields one row with one empty
			// cell: a 1×1 array holding "".
			strings.Add(s);
			line.Add(strings);

			// lineCount チェック.
			lineCount = 0;
			for (int i = 0; i < line.Count; i++)
			{
				// lineCount ends up as the widest row's cell count.
				lineCount = Math.Max(line[i].Count, lineCount);
			}

			// The array is indexed [cell, row]. Rows shorter than the widest leave null entries.
			string[,] result = new string[lineCount, line.Count];
			for (int i = 0; i < line.Count; i++)
			{
				for (int j = 0; j < line[i].Count; j++)
				{
					result[j, i] = line[i][j];
				}
			}

			return result;
		}


		private struct TextNumberInfo
		{
			/// <summary>
			/// Position is an offset into the whole string, and Length is the length of the digit
			/// run there.
			/// </summary>
			public int Position;
			public int Length;
			public TextNumberInfo(int position, int length)
			{
				Position = position;
				Length = length;
			}
			public bool IsEmpty
			{
				get { return Length != 0; }
			}
		}

		/// <summary>
		/// 2つの文字列で、数値を判定して、テキストをソートする.
		/// </summary>
		/// <param name="text1">1つ目の文字列.</param>
		/// <param name="text2">2つ目の文字列.</param>
		/// <returns></returns>
		public static int CompareNumberTo(string text1, string text2)
		{
			// 見つけた数値の枝番を文字で比較できるように位置を揃える.
			int result = 0;

			// Each search runs on the remainder starting at i, so the found position is shifted
			// back by i. The loop's own increment then skips the char after the run, which cannot
			// be a digit.
			List<TextNumberInfo> textNumber1 = new List<TextNumberInfo>();
			for (int i = 0; i < text1.Length; i++)
			{
				int length = 0;
				int pos1 = GetFirstIndexLabelPosition(text1.Substring(i), IndexLabelTypes.半角数字, out length);
				if (pos1 < 0)
				{
					break;
				}
				textNumber1.Add(new TextNumberInfo(i + pos1, length));
				i = i + pos1 + length;
			}

			List<TextNumberInfo> textNumber2 = new List<TextNumberInfo>();
			for (int i = 0; i < text2.Length; i++)
			{
				int length = 0;
				int pos2 = GetFirstIndexLabelPosition(text2.Substring(i), IndexLabelTypes.半角数字, out length);
				if (pos2 < 0)
				{
					break;
				}
				textNumber2.Add(new TextNumberInfo(i + pos2, length));
				i = i + pos2 + length;
			}

			// 数の数を合わせる. 少ない側に合わせる.
			if (textNumber1.Count < textNumber2.Count)
			{
				// Runs are dropped from the front, so the last runs of each text are paired in
				// order, and extra leading runs keep their digits. "x1y2" against "3" pairs 2 with
				// 3.
				textNumber2.RemoveRange(0, textNumber2.Count - textNumber1.Count);
			}
			else if (textNumber1.Count > textNumber2.Count)
			{
				textNumber1.RemoveRange(0, textNumber1.Count - textNumber2.Count);
			}

			// 0埋めの記号を付ける.
			if (textNumber1.Count > 0)
			{
				for (int i = textNumber1.Count - 1; i >= 0; i--)
				{
					// Going from the last pair backward keeps earlier Positions valid, since
					// rewriting a run only shifts text after it. Both runs are padded to the
					// longer length with a zero format, so "a9" and "a10" become "a09" and "a10"
					// and sort in number order.
					int maxLength = Math.Max(textNumber1[i].Length, textNumber2[i].Length);

					text1 = (textNumber1[i].Position > 0 ? text1.Substring(0, textNumber1[i].Position) : "")
									+ ConvertValue.ToInt(text1.Substring(textNumber1[i].Position, textNumber1[i].Length)).ToString(new string('0', maxLength))
									+ (textNumber1[i].Position + textNumber1[i].Length < text1.Length ? text1.Substring(textNumber1[i].Position + textNumber1[i].Length) : "");
					text2 = (textNumber2[i].Position > 0 ? text2.Substring(0, textNumber2[i].Position) : "")
									+ ConvertValue.ToInt(text2.Substring(textNumber2[i].Position, textNumber2[i].Length)).ToString(new string('0', maxLength))
									+ (textNumber2[i].Position + textNumber2[i].Length < text2.Length ? text2.Substring(textNumber2[i].Position + textNumber2[i].Length) : "");
				}
			}

			// 文字で比較.
			result = string.Compare(text1, text2);
			// string.Compare uses the current culture's rules, and only the sign of the result
			// carries the order.
			return result;
		}
	}
}
