/*
 * Lets enum members carry a display name through DisplayAttribute. EnumHelper reads that name and
 * turns user text back into an ImportRoomCols value. Parsing tries, in this order: a "Value = n"
 * part inside brackets, the member name, the exact display name, and finally a plain integer. It
 * stops at the first attempt that gives a defined member.
 */
using System;
using System.Reflection;

namespace Belnedex.Brarerex.AcLoad7.Model
{
    public class DisplayAttribute : Attribute
    {
        public string Name { get; set; }
    }

    public static class EnumHelper
    {
        /// <summary>
        /// DisplayAttributeから表示名を取得
        /// </summary>
        public static string GetDisplayName(Enum value)
        {
            // The enum field is looked up by the member's name, which is what ToString returns for
            // a named value.
            var memberInfo = value.GetType().GetField(value.ToString());
            var attribute = memberInfo.GetCustomAttribute<DisplayAttribute>();
            // When the field has no DisplayAttribute, the member name itself is used as the
            // display text.
            return attribute?.Name ?? value.ToString();
        }

        /// <summary>
        /// This is an extension form, so enum values can call value.DisplayName() directly.
        /// </summary>
        public static string DisplayName(this Enum value)
        {
            return GetDisplayName(value);
        }

        public static bool TryParseImportRoomCols(string input, out ImportRoomCols result)
        {
            // The result is preset to なし, so every false return leaves it at that member.
            result = ImportRoomCols.なし;

            if (string.IsNullOrWhiteSpace(input))
                return false;

            //vvv 括弧書き対応ここから vvv

            // 「Display Name (Value = 2)」形式の場合、括弧内のValue部分を抽出して変換する
            string valuePart = ExtractValuePart(input);
            // Enum.TryParse also accepts numeric strings that match no member, so IsDefined is
            // still needed. For example, "名称 (Value = 2)" yields "2", and that is accepted only if
            // some member has the value 2.
            if (!string.IsNullOrEmpty(valuePart) &&
                Enum.TryParse<ImportRoomCols>(valuePart, false, out result) &&
                Enum.IsDefined(typeof(ImportRoomCols), result))
            {
                return true;
            }

            //^^^ 括弧書き対応ここまで ^^^

            // 列挙型名で変換
            if (Enum.TryParse<ImportRoomCols>(input, false, out result) &&
                Enum.IsDefined(typeof(ImportRoomCols), result))
                return true;

            // DisplayAttribute で表示名から検索
            foreach (var field in typeof(ImportRoomCols).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var displayAttr = field.GetCustomAttribute<DisplayAttribute>();
                // The display name must match exactly and with the same case. Surrounding spaces
                // are not trimmed here.
                if (displayAttr?.Name == input)
                {
                    result = (ImportRoomCols)field.GetValue(null);
                    return true;
                }
            }

            // int型の数値なら列挙型に変換できるか確認
            if (int.TryParse(input, out var intValue) && Enum.IsDefined(typeof(ImportRoomCols), intValue))
            {
                result = (ImportRoomCols)intValue;
                return true;
            }

            // A failed TryParse above can leave an undefined value in result, such as 999 from the
            // input "999", so it is reset before returning false.
            result = ImportRoomCols.なし;
            return false;
        }

        /// <summary>
        /// "Value = 2," の2の部分を抽出する。
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static string ExtractValuePart(string s)
        {
            // "Value =" の位置を探す
            int valueIndex = s.IndexOf("Value =", StringComparison.Ordinal);
            // Text without the "Value =" marker gives null, and the caller then goes on to the
            // other parsing attempts.
            if (valueIndex < 0)
                return null;

            // "Value =" の後ろの文字列を取得
            string remainder = s.Substring(valueIndex + "Value =".Length).Trim();

            // "," または ")" があればその手前までを取り出す
            int closeParenIndex = remainder.IndexOfAny(new[] { ',', ')' });
            // For "X (Value = 2, Y)" the remainder "2, Y)" is cut at the comma to give "2". With
            // no comma or closing bracket, the whole trimmed remainder is kept.
            if (closeParenIndex >= 0)
            {
                remainder = remainder.Substring(0, closeParenIndex).Trim();  // 「2」だけ抽出
            }

            // もし数値文字列が抽出できていれば返す
            if (!string.IsNullOrEmpty(remainder))
                return remainder;

            return null;
        }

        /// <summary>
        /// This checks a raw integer against any enum type without casting it first.
        /// </summary>
        public static bool IsValidEnumValue<TEnum>(int value)
            where TEnum : Enum
        {
            return Enum.IsDefined(typeof(TEnum), value);
        }
    }
}
