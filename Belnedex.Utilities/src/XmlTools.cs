using System;
using System.Text;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;

namespace Belnedex.Utilities {
    /// <summary>
    /// XML ツール
    /// </summary>
    public static class XmlTools {
        /// <summary>
        /// XML シリアライズ用日時文字列フォーマット
        /// </summary>
        public const String DateTimeFormat = "yyyy/MM/dd HH:mm:ss";

        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">属性の名前</param>
        /// <returns>属性の値</returns>
        public static String GetAttributeValueString(XmlElement parent, String name) {
            // A missing attribute reads as "", not null.
            return GetAttributeValue(parent, name, "");
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">属性の名前</param>
        /// <returns>属性の値</returns>
        public static Byte GetAttributeValueByte(XmlElement parent, String name) {
            return GetAttributeValue(parent, name, (Byte)0);
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">属性の名前</param>
        /// <returns>属性の値</returns>
        public static Int16 GetAttributeValueShort(XmlElement parent, String name) {
            return GetAttributeValue(parent, name, (Int16)0);
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">属性の名前</param>
        /// <returns>属性の値</returns>
        public static Int32 GetAttributeValueInteger(XmlElement parent, String name) {
            return GetAttributeValue(parent, name, (Int32)0);
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">属性の名前</param>
        /// <returns>属性の値</returns>
        public static Single GetAttributeValueSingle(XmlElement parent, String name) {
            return GetAttributeValue(parent, name, 0f);
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">属性の名前</param>
        /// <returns>属性の値</returns>
        public static Double GetAttributeValueDouble(XmlElement parent, String name) {
            return GetAttributeValue(parent, name, 0d);
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">属性の名前</param>
        /// <returns>属性の値</returns>
        public static Decimal GetAttributeValueDecimal(XmlElement parent, String name) {
            return GetAttributeValue(parent, name, Decimal.Zero);
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">属性の名前</param>
        /// <returns>属性の値</returns>
        public static Boolean GetAttributeValueBoolean(XmlElement parent, String name) {
            return GetAttributeValue(parent, name, false);
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">属性の名前</param>
        /// <returns>属性の値</returns>
        public static DateTime GetAttributeValueDate(XmlElement parent, String name) {
            // DateTime(0) is the same zero value that the writers treat as no value, so skipped
            // dates read back unchanged.
            return GetAttributeValue(parent, name, new DateTime(0));
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">属性の名前</param>
        /// <returns>属性の値</returns>
        public static Color GetAttributeValueColor(XmlElement parent, String name) {
            // Color.Empty is the value the writers omit or store as "", so it survives a round
            // trip.
            return GetAttributeValue(parent, name, Color.Empty);
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="element">対象とする要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="defaultValue">属性値が未設定の場合に返す値</param>
        /// <returns>属性の値</returns>
        public static String GetAttributeValue(XmlElement element, String name, String defaultValue) {
            String ret = defaultValue;
            // Only a missing attribute gives defaultValue; an attribute that is present but empty
            // returns "".
            XmlAttribute attribute = element.GetAttributeNode(name);
            if (attribute != null) {
                ret = attribute.Value;
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="element">対象とする要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="defaultValue">属性値が未設定の場合に返す値</param>
        /// <returns>属性の値</returns>
        public static Byte GetAttributeValue(XmlElement element, String name, Byte defaultValue) {
            Byte ret = defaultValue;
            XmlAttribute attribute = element.GetAttributeNode(name);
            if (attribute != null) {
                // A present attribute is always converted by ConvertValue, so defaultValue plays
                // no part once the attribute exists.
                ret = ConvertValue.ToByte(attribute.Value);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="element">対象とする要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="defaultValue">属性値が未設定の場合に返す値</param>
        /// <returns>属性の値</returns>
        public static Int16 GetAttributeValue(XmlElement element, String name, Int16 defaultValue) {
            Int16 ret = defaultValue;
            XmlAttribute attribute = element.GetAttributeNode(name);
            if (attribute != null) {
                ret = ConvertValue.ToShort(attribute.Value);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="element">対象とする要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="defaultValue">属性値が未設定の場合に返す値</param>
        /// <returns>属性の値</returns>
        public static Int32 GetAttributeValue(XmlElement element, String name, Int32 defaultValue) {
            Int32 ret = defaultValue;
            XmlAttribute attribute = element.GetAttributeNode(name);
            if (attribute != null) {
                ret = ConvertValue.ToInt(attribute.Value);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="element">対象とする要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="defaultValue">属性値が未設定の場合に返す値</param>
        /// <returns>属性の値</returns>
        public static Single GetAttributeValue(XmlElement element, String name, Single defaultValue) {
            Single ret = defaultValue;
            XmlAttribute attribute = element.GetAttributeNode(name);
            if (attribute != null) {
                ret = ConvertValue.ToSingle(attribute.Value);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="element">対象とする要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="defaultValue">属性値が未設定の場合に返す値</param>
        /// <returns>属性の値</returns>
        public static Double GetAttributeValue(XmlElement element, String name, Double defaultValue) {
            Double ret = defaultValue;
            XmlAttribute attribute = element.GetAttributeNode(name);
            if (attribute != null) {
                ret = ConvertValue.ToDouble(attribute.Value);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="element">対象とする要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="defaultValue">属性値が未設定の場合に返す値</param>
        /// <returns>属性の値</returns>
        public static Decimal GetAttributeValue(XmlElement element, String name, Decimal defaultValue) {
            Decimal ret = defaultValue;
            XmlAttribute attribute = element.GetAttributeNode(name);
            if (attribute != null) {
                ret = ConvertValue.ToDecimal(attribute.Value);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="element">対象とする要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="defaultValue">属性値が未設定の場合に返す値</param>
        /// <returns>属性の値</returns>
        public static Boolean GetAttributeValue(XmlElement element, String name, Boolean defaultValue) {
            Boolean ret = defaultValue;
            XmlAttribute attribute = element.GetAttributeNode(name);
            if (attribute != null) {
                ret = ConvertValue.ToBool(attribute.Value);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="element">対象とする要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="defaultValue">属性値が未設定の場合に返す値</param>
        /// <returns>属性の値</returns>
        public static DateTime GetAttributeValue(XmlElement element, String name, DateTime defaultValue) {
            // The writers emit DateTimeFormat with invariant info, for example "2020/01/02
            // 03:04:05", and the invariant parse here reads that form back.
            DateTime ret = defaultValue;
            XmlAttribute attribute = element.GetAttributeNode(name);
            if (attribute != null) {
                // On a failed parse TryParse sets ret to default(DateTime), which equals new
                // DateTime(0), not the caller's defaultValue; an attribute that is present but bad
                // reads the same as DateTime(0).
                DateTime.TryParse(attribute.Value, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out ret);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から属性値を取得します。
        /// </summary>
        /// <param name="element">対象とする要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="defaultValue">属性値が未設定の場合に返す値</param>
        /// <returns>属性の値</returns>
        public static Color GetAttributeValue(XmlElement element, String name, Color defaultValue) {
            // defaultValue applies only when the attribute is absent; a present attribute always
            // goes through ToInt, whatever its text.
            Color ret = defaultValue;
            XmlAttribute attribute = element.GetAttributeNode(name);
            if (attribute != null) {
                // The writers store ToArgb as a signed decimal, so opaque colors come out
                // negative; opaque red, for instance, is -65536.
                Int32 argb = ConvertValue.ToInt(attribute.Value);
                // An ARGB of 0 maps to Color.Empty rather than a transparent black color, which
                // matches the writers that store Empty as "" or leave the attribute out.
                if (argb == 0) {
                    ret = Color.Empty;
                } else {
                    ret = Color.FromArgb(argb);
                }
            }
            return ret;
        }

        /// <summary>
        /// 指定した名前の子要素を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <returns>指定した名前の子要素</returns>
        public static XmlElement GetChildElement(XmlElement parent, String name) {
            // The result is null when there is no such child, so callers must check it before use.
            XmlElement retElement = null;
            // Only element nodes are matched, so text, comment and whitespace nodes are skipped,
            // and the first match wins when a name repeats.
            foreach (XmlNode node in parent.ChildNodes) {
                XmlElement element = node as XmlElement;
                if (element != null && element.Name == name) {
                    retElement = element;
                    break;
                }
            }
            return retElement;
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <returns>要素の値</returns>
        public static String GetElementValueString(XmlElement parent, String name) {
            return GetElementValue(parent, name, "");
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <returns>要素の値</returns>
        public static Byte GetElementValueByte(XmlElement parent, String name) {
            return GetElementValue(parent, name, (Byte)0);
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <returns>要素の値</returns>
        public static Int16 GetElementValueShort(XmlElement parent, String name) {
            return GetElementValue(parent, name, (Int16)0);
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <returns>要素の値</returns>
        public static Int32 GetElementValueInteger(XmlElement parent, String name) {
            return GetElementValue(parent, name, (Int32)0);
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <returns>要素の値</returns>
        public static Single GetElementValueSingle(XmlElement parent, String name) {
            return GetElementValue(parent, name, 0f);
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <returns>要素の値</returns>
        public static Double GetElementValueDouble(XmlElement parent, String name) {
            return GetElementValue(parent, name, 0d);
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <returns>要素の値</returns>
        public static Decimal GetElementValueDecimal(XmlElement parent, String name) {
            return GetElementValue(parent, name, Decimal.Zero);
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <returns>要素の値</returns>
        public static Boolean GetElementValueBoolean(XmlElement parent, String name) {
            return GetElementValue(parent, name, false);
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <returns>要素の値</returns>
        public static DateTime GetElementValueDate(XmlElement parent, String name) {
            // DateTime(0) is the value that the DateTime writers treat as no value.
            return GetElementValue(parent, name, new DateTime(0));
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <returns>要素の値</returns>
        public static Color GetElementValueColor(XmlElement parent, String name) {
            return GetElementValue(parent, name, Color.Empty);
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <returns>要素の値</returns>
        public static Image GetElementValueImage(XmlElement parent, String name) {
            Image ret = null;
            // A missing element and an unreadable one both give null.
            if (ContainsChildElement(parent, name)) {
                try {
                    // The indexer returns the first child element with this name, the same element
                    // that ContainsChildElement found.
                    ret = XmlTextToImage(parent[name].InnerText);
                } catch {
                }
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="defaultValue">要素が未登録の場合に返す値</param>
        /// <returns>要素の値</returns>
        public static String GetElementValue(XmlElement parent, String name, String defaultValue) {
            String ret = defaultValue;
            // Checking first keeps the indexer from returning null, so only a missing element
            // yields defaultValue.
            if (ContainsChildElement(parent, name)) {
                // InnerText joins all descendant text, so nested markup inside the element is
                // flattened into one string.
                ret = parent[name].InnerText;
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="defaultValue">要素が未登録の場合に返す値</param>
        /// <returns>要素の値</returns>
        public static Byte GetElementValue(XmlElement parent, String name, Byte defaultValue) {
            Byte ret = defaultValue;
            if (ContainsChildElement(parent, name)) {
                ret = ConvertValue.ToByte(parent[name].InnerText);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="defaultValue">要素が未登録の場合に返す値</param>
        /// <returns>要素の値</returns>
        public static Int16 GetElementValue(XmlElement parent, String name, Int16 defaultValue) {
            Int16 ret = defaultValue;
            if (ContainsChildElement(parent, name)) {
                ret = ConvertValue.ToShort(parent[name].InnerText);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="defaultValue">要素が未登録の場合に返す値</param>
        /// <returns>要素の値</returns>
        public static Int32 GetElementValue(XmlElement parent, String name, Int32 defaultValue) {
            Int32 ret = defaultValue;
            if (ContainsChildElement(parent, name)) {
                ret = ConvertValue.ToInt(parent[name].InnerText);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="defaultValue">要素が未登録の場合に返す値</param>
        /// <returns>要素の値</returns>
        public static Single GetElementValue(XmlElement parent, String name, Single defaultValue) {
            Single ret = defaultValue;
            if (ContainsChildElement(parent, name)) {
                ret = ConvertValue.ToSingle(parent[name].InnerText);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="defaultValue">要素が未登録の場合に返す値</param>
        /// <returns>要素の値</returns>
        public static Double GetElementValue(XmlElement parent, String name, Double defaultValue) {
            Double ret = defaultValue;
            if (ContainsChildElement(parent, name)) {
                ret = ConvertValue.ToDouble(parent[name].InnerText);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="defaultValue">要素が未登録の場合に返す値</param>
        /// <returns>要素の値</returns>
        public static Decimal GetElementValue(XmlElement parent, String name, Decimal defaultValue) {
            Decimal ret = defaultValue;
            if (ContainsChildElement(parent, name)) {
                ret = ConvertValue.ToDecimal(parent[name].InnerText);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="defaultValue">要素が未登録の場合に返す値</param>
        /// <returns>要素の値</returns>
        public static Boolean GetElementValue(XmlElement parent, String name, Boolean defaultValue) {
            Boolean ret = defaultValue;
            if (ContainsChildElement(parent, name)) {
                ret = ConvertValue.ToBool(parent[name].InnerText);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="defaultValue">要素が未登録の場合に返す値</param>
        /// <returns>要素の値</returns>
        public static DateTime GetElementValue(XmlElement parent, String name, DateTime defaultValue) {
            DateTime ret = defaultValue;
            if (ContainsChildElement(parent, name)) {
                // On a failed parse TryParse overwrites ret with default(DateTime), which is
                // DateTime(0), so a present but unreadable element does not yield defaultValue.
                DateTime.TryParse(parent[name].InnerText, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out ret);
            }
            return ret;
        }
        /// <summary>
        /// 指定した要素から要素値を取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="defaultValue">要素が未登録の場合に返す値</param>
        /// <returns>要素の値</returns>
        public static Color GetElementValue(XmlElement parent, String name, Color defaultValue) {
            Color ret = defaultValue;
            if (ContainsChildElement(parent, name)) {
                // Element colors are decoded by ConvertValue.ToColor, unlike attributes, which go
                // through ToInt and a zero check.
                ret = ConvertValue.ToColor(parent[name].InnerText);
            }
            return ret;
        }

        /// <summary>
        /// XmlDocument を生成します。
        /// </summary>
        /// <returns>XmlDocument</returns>
        public static XmlDocument CreateXmlDocument() {
            // With no argument the declaration reads encoding="UTF-8".
            return CreateXmlDocument(Encoding.UTF8);
        }
        /// <summary>
        /// XmlDocument を生成します。
        /// </summary>
        /// <param name="encoding">文字コード</param>
        /// <returns>XmlDocument</returns>
        public static XmlDocument CreateXmlDocument(Encoding encoding) {
            XmlDocument doc = new XmlDocument();
            // WebName is lower case, for example "utf-8" or "shift_jis".
            String encodingString = encoding.WebName;
            // Only UTF names are upper-cased, so "utf-8" becomes "UTF-8" while a name such as
            // "shift_jis" is kept as it is.
            if (encodingString.ToLower().IndexOf("utf-") >= 0) {
                encodingString = encodingString.ToUpper();
            }
            // The declaration only names the encoding, and the bytes are chosen later when the
            // document is saved, so this must be the first child before any root element is
            // appended.
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", encodingString, null));
            return doc;
        }
        /// <summary>
        /// 指定したパスのファイルが読み取り専用か調べます。
        /// </summary>
        /// <param name="filePath">調べるファイルパス</param>
        /// <returns>読み取り専用ならば true、そうでない場合は false</returns>
        public static Boolean IsFileReadOnly(String filePath) {
            // The result starts as true, so any failure to open for writing counts as read-only,
            // whatever the cause: an access denial, a sharing lock, or a bad path.
            Boolean ret = true;
            try {
                // File.OpenWrite creates the file when it does not exist, so for a missing path
                // this leaves an empty file behind and returns false.
                FileStream stream = File.OpenWrite(filePath);
                if (stream != null) {
                    // Closing at once releases the handle, so a later save to the same path is not
                    // blocked by this check.
                    stream.Close();
                    ret = false;
                }
            } catch {
            }
            return ret;
        }
        /// <summary>
        /// 指定したパスに存在する XML ファイルを読み込んで、XmlDocument を返します。
        /// </summary>
        /// <param name="filePath">読み込むファイルパス</param>
        /// <returns>XmlDocument</returns>
        public static XmlDocument LoadXml(String filePath) {
            XmlDocument ret = null;
            // A missing file returns null with no dialog, and a file that fails to parse also
            // returns null but only after the dialog, so callers cannot tell the two cases apart
            // by the result alone.
            if (File.Exists(filePath)) {
                ret = new XmlDocument();
                // With a null resolver, Load does not fetch external DTDs or entities named in the
                // file, so loading never reaches outside the given path.
                ret.XmlResolver = null;
                try {
                    ret.Load(filePath);
                } catch (Exception ex) {
                    // The message shows the exception text, then a blank line, then the file name.
                    String message = ex.Message + System.Environment.NewLine + System.Environment.NewLine +
                                     "ファイル名: '" + filePath + "'";
                    MessageBox.Show(message, System.Windows.Forms.Application.ProductName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Load may have filled the document partly before failing, so the whole result
                    // is dropped rather than returned half-read.
                    ret = null;
                }
            }
            return ret;
        }
        /// <summary>
        /// 指定した XmlDocument を指定したパスのファイルに保存します。
        /// </summary>
        /// <param name="document">XmlDocument</param>
        /// <param name="filePath">保存先のパス</param>
        /// <returns>保存に成功した場合は、true を、失敗した場合は false を返します。</returns>
        public static Boolean SaveXml(XmlDocument document, String filePath) {
            return SaveXml(document, filePath, false);
        }
        /// <summary>
        /// 指定した XmlDocument を指定したパスのファイルに保存します。
        /// </summary>
        /// <param name="document">XmlDocument</param>
        /// <param name="filePath">保存先のパス</param>
        /// <param name="createFolder">保存先のフォルダが存在しない場合に新規作成を行うかどうかのフラグ。</param>
        /// <returns>保存に成功した場合は、true を、失敗した場合は false を返します。</returns>
        public static Boolean SaveXml(XmlDocument document, String filePath, Boolean createFolder) {
            Boolean ret = true;
            // When createFolder is false and the folder is missing, Save throws and the error
            // dialog path below reports it instead.
            try {
                if (createFolder) {
                    // A bare file name or a root path has no folder part to create; otherwise
                    // CreateDirectory is reached only when the folder does not already exist.
                    String folderPath = Path.GetDirectoryName(filePath);
                    if (!String.IsNullOrEmpty(folderPath) && !Directory.Exists(folderPath)) {
                        Directory.CreateDirectory(folderPath);
                    }
                }
                // Save writes with the encoding named in the document's XML declaration, so
                // documents built by CreateXmlDocument keep the encoding chosen there.
                document.Save(filePath);
            } catch (Exception ex) {
                // The message shows the exception text, then a blank line, then the file name, so
                // the user can see which file failed.
                String message = ex.Message + System.Environment.NewLine + System.Environment.NewLine +
                                 "ファイル名: '" + filePath + "'";
                // The dialog is modal and shown on the calling thread, so this method must be
                // called where Windows Forms UI may be shown.
                MessageBox.Show(message, System.Windows.Forms.Application.ProductName,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Callers only learn of a failure through this false result, because the exception
                // is not rethrown.
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// 指定した名前の子要素を持つかを取得します。
        /// </summary>
        /// <param name="parent">親となる要素</param>
        /// <param name="name">子要素の名前</param>
        /// <returns>指定した名前の子要素を持つ場合は true、持たない場合は false</returns>
        public static Boolean ContainsChildElement(XmlElement parent, String name) {
            Boolean ret = false;
            // The name is compared exactly with element.Name, including any prefix, so "a:item"
            // does not match "item".
            foreach (XmlNode node in parent.ChildNodes) {
                XmlElement element = node as XmlElement;
                if (element != null && element.Name == name) {
                    ret = true;
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// 指定した名前の属性を持つかを取得します。
        /// </summary>
        /// <param name="element">対象とする要素</param>
        /// <param name="name">属性の名前</param>
        /// <returns>指定した名前の属性を持つ場合は true、持たない場合は false</returns>
        public static Boolean ContainsAttribute(XmlElement element, String name) {
            return (element.GetAttributeNode(name) != null);
        }

        /// <summary>
        /// 指定された画像を XML に記録できる文字列に変換して返します。
        /// </summary>
        /// <param name="image">画像</param>
        /// <returns>XML に記録できる文字列</returns>
        public static String ImageToXmlText(Image image) {
            String retString = null;
            // The image is serialized and deserialized first, so the conversion below works on a
            // separate copy that is disposed here, and the caller's image is never touched or
            // disposed.
            using (Image newImage = (Image)SerializeTools.Deserialize(SerializeTools.Serialize(image))) {
                Image convertBuffer = newImage;
                ImageConverter converter = new ImageConverter();
                // ImageConverter returns the encoded image bytes, and these are then stored as hex
                // text.
                Byte[] imageBytes = (Byte[])converter.ConvertTo(convertBuffer, typeof(Byte[]));
                // The result is hex text, so it fits inside XML element content.
                retString = ConvertValue.ToHexText(imageBytes);
            }
            return retString;
        }
        /// <summary>
        /// 指定された文字列を画像に変換して返します。
        /// </summary>
        /// <param name="xmlText">XML に記録された文字列</param>
        /// <returns>画像</returns>
        public static Image XmlTextToImage(String xmlText) {
            ImageConverter converter = new ImageConverter();
            Image retImage = null;
            try {
                // ToBytes reverses the hex text written by ImageToXmlText.
                retImage = converter.ConvertFrom(ConvertValue.ToBytes(xmlText)) as Image;
            } catch {
            }
            // Any decode failure yields null rather than an exception, so a damaged image element
            // reads as no image.
            return retImage;
        }

        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name) {
            // The attribute is created by the element's own document, so the element must already
            // belong to a document.
            XmlAttribute attribute = element.OwnerDocument.CreateAttribute(name);
            // XmlAttributeCollection.Append removes any existing attribute with the same name
            // first, so repeated calls replace the value instead of duplicating it.
            element.Attributes.Append(attribute);
            return attribute;
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, String value) {
            // The short overloads always write, even when the value is empty or zero.
            return AppendAttribute(element, name, value, true);
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, String value, Boolean alwaysAppend) {
            XmlAttribute attribute = null;
            // When alwaysAppend is false, both null and "" skip the attribute and return null;
            // when it is true, null is written as "".
            if ((!String.IsNullOrEmpty(value)) || alwaysAppend) {
                attribute = AppendAttribute(element, name);
                if (value == null) {
                    value = "";
                }
                attribute.Value = value;
            }
            return attribute;
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Byte value) {
            return AppendAttribute(element, name, value, true);
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Byte value, Boolean alwaysAppend) {
            XmlAttribute attribute = null;
            // Zero is the no-value marker; with alwaysAppend false a zero writes nothing and the
            // result is null.
            if ((value != 0) || alwaysAppend) {
                attribute = AppendAttribute(element, name);
                attribute.Value = value.ToString();
            }
            return attribute;
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Int16 value) {
            return AppendAttribute(element, name, value, true);
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Int16 value, Boolean alwaysAppend) {
            XmlAttribute attribute = null;
            if ((value != 0) || alwaysAppend) {
                attribute = AppendAttribute(element, name);
                attribute.Value = value.ToString();
            }
            return attribute;
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Int32 value) {
            return AppendAttribute(element, name, value, true);
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Int32 value, Boolean alwaysAppend) {
            XmlAttribute attribute = null;
            if ((value != 0) || alwaysAppend) {
                attribute = AppendAttribute(element, name);
                attribute.Value = value.ToString();
            }
            return attribute;
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Single value) {
            return AppendAttribute(element, name, value, true);
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Single value, Boolean alwaysAppend) {
            XmlAttribute attribute = null;
            if ((value != 0f) || alwaysAppend) {
                attribute = AppendAttribute(element, name);
                // ToString uses the current culture here, while dates always use the invariant
                // DateTimeFormat.
                attribute.Value = value.ToString();
            }
            return attribute;
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Double value) {
            return AppendAttribute(element, name, value, true);
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Double value, Boolean alwaysAppend) {
            XmlAttribute attribute = null;
            if ((value != 0d) || alwaysAppend) {
                attribute = AppendAttribute(element, name);
                attribute.Value = value.ToString();
            }
            return attribute;
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Decimal value) {
            return AppendAttribute(element, name, value, true);
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Decimal value, Boolean alwaysAppend) {
            XmlAttribute attribute = null;
            if ((value != Decimal.Zero) || alwaysAppend) {
                attribute = AppendAttribute(element, name);
                attribute.Value = value.ToString();
            }
            return attribute;
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Boolean value) {
            return AppendAttribute(element, name, value, true);
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Boolean value, Boolean alwaysAppend) {
            XmlAttribute attribute = null;
            // False counts as no value, so with alwaysAppend false only true is written.
            if (value || alwaysAppend) {
                attribute = AppendAttribute(element, name);
                // The text is written as Boolean.ToString, that is "True" or "False".
                attribute.Value = value.ToString();
            }
            return attribute;
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, DateTime value) {
            return AppendAttribute(element, name, value, true);
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, DateTime value, Boolean alwaysAppend) {
            XmlAttribute attribute = null;
            // DateTime(0) is the no-value marker, matching the default used by the readers.
            if ((value != new DateTime(0)) || alwaysAppend) {
                attribute = AppendAttribute(element, name);
                // The invariant format keeps the text readable by the invariant TryParse in the
                // readers, for example "2020/01/02 03:04:05".
                attribute.Value = value.ToString(DateTimeFormat, DateTimeFormatInfo.InvariantInfo);
            }
            return attribute;
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Color value) {
            return AppendAttribute(element, name, value, true);
        }
        /// <summary>
        /// XML 要素に属性を追加します。
        /// </summary>
        /// <param name="element">追加する要素</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 属性要素</returns>
        public static XmlAttribute AppendAttribute(XmlElement element, String name, Color value, Boolean alwaysAppend) {
            XmlAttribute attribute = null;
            // Color.Empty and transparent black both give ToArgb 0, so both are treated as no
            // value and read back as Color.Empty.
            if ((value.ToArgb() != 0) || alwaysAppend) {
                attribute = AppendAttribute(element, name);
                String convertValue = "";
                // A zero color is written as an empty string rather than "0", which the attribute
                // reader turns back into Empty.
                if (value.ToArgb() != 0) {
                    convertValue = value.ToArgb().ToString();
                }
                attribute.Value = convertValue;
            }
            return attribute;
        }
        /// <summary>
        /// XML 要素の親要素に子要素を追加します。
        /// <para>※ 子要素が空の場合は何もしません。</para>
        /// </summary>
        /// <param name="parent">親要素</param>
        /// <param name="child">子要素</param>
        public static void AppendElementIsChild(XmlElement parent, XmlElement child) {
            // An element with neither attributes nor child nodes is dropped, so optional groups
            // that stayed empty leave no trace in the output.
            if ((child.Attributes.Count != 0) || (child.ChildNodes.Count != 0)) {
                parent.AppendChild(child);
            }
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name) {
            // The child is created by the parent's document and appended at once, so it is always
            // attached even if its value is set later.
            XmlElement child = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(child);
            return child;
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, String value) {
            // The short overloads always append, even when the value is empty or zero.
            return AppendElement(parent, name, value, true);
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, String value, Boolean alwaysAppend) {
            XmlElement child = null;
            // With alwaysAppend false, null and "" both skip the element and return null; with it
            // true, null becomes an empty element.
            if ((value != null && value.Length > 0) || alwaysAppend) {
                child = AppendElement(parent, name);
                if (value == null) {
                    value = "";
                }
                child.InnerText = value;
            }
            return child;
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Byte value) {
            return AppendElement(parent, name, value, true);
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Byte value, Boolean alwaysAppend) {
            XmlElement child = null;
            if ((value != 0) || alwaysAppend) {
                child = AppendElement(parent, name);
                child.InnerText = value.ToString();
            }
            return child;
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Int16 value) {
            return AppendElement(parent, name, value, true);
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Int16 value, Boolean alwaysAppend) {
            XmlElement child = null;
            if ((value != 0) || alwaysAppend) {
                child = AppendElement(parent, name);
                child.InnerText = value.ToString();
            }
            return child;
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Int32 value) {
            return AppendElement(parent, name, value, true);
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Int32 value, Boolean alwaysAppend) {
            XmlElement child = null;
            if ((value != 0) || alwaysAppend) {
                child = AppendElement(parent, name);
                child.InnerText = value.ToString();
            }
            return child;
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Single value) {
            return AppendElement(parent, name, value, true);
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Single value, Boolean alwaysAppend) {
            XmlElement child = null;
            if ((value != 0f) || alwaysAppend) {
                child = AppendElement(parent, name);
                child.InnerText = value.ToString();
            }
            return child;
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Double value) {
            return AppendElement(parent, name, value, true);
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Double value, Boolean alwaysAppend) {
            XmlElement child = null;
            if ((value != 0d) || alwaysAppend) {
                child = AppendElement(parent, name);
                child.InnerText = value.ToString();
            }
            return child;
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Decimal value) {
            return AppendElement(parent, name, value, true);
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Decimal value, Boolean alwaysAppend) {
            XmlElement child = null;
            if ((value != Decimal.Zero) || alwaysAppend) {
                child = AppendElement(parent, name);
                child.InnerText = value.ToString();
            }
            return child;
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Boolean value) {
            return AppendElement(parent, name, value, true);
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Boolean value, Boolean alwaysAppend) {
            XmlElement child = null;
            // False counts as no value, so with alwaysAppend false only true is written, as
            // "True".
            if (value || alwaysAppend) {
                child = AppendElement(parent, name);
                child.InnerText = value.ToString();
            }
            return child;
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, DateTime value) {
            return AppendElement(parent, name, value, true);
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, DateTime value, Boolean alwaysAppend) {
            XmlElement child = null;
            // DateTime(0) is the no-value marker, the same one the readers use as their default.
            if ((value != new DateTime(0)) || alwaysAppend) {
                child = AppendElement(parent, name);
                // The invariant format matches the invariant parse in GetElementValue.
                child.InnerText = value.ToString(DateTimeFormat, DateTimeFormatInfo.InvariantInfo);
            }
            return child;
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Color value) {
            return AppendElement(parent, name, value, true);
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Color value, Boolean alwaysAppend) {
            XmlElement child = null;
            // Unlike the attribute writers, the element form writes "0" for a zero color instead
            // of an empty string.
            if ((value.ToArgb() != 0) || alwaysAppend) {
                child = AppendElement(parent, name);
                child.InnerText = value.ToArgb().ToString();
            }
            return child;
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Image value) {
            return AppendElement(parent, name, value, true);
        }
        /// <summary>
        /// XML 要素を追加します。
        /// </summary>
        /// <param name="parent">追加する親要素</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        /// <returns>XML 要素</returns>
        public static XmlElement AppendElement(XmlElement parent, String name, Image value, Boolean alwaysAppend) {
            XmlElement child = null;
            // A null image is skipped only when alwaysAppend is false; otherwise it is passed on
            // to ImageToXmlText.
            if ((value != null) || alwaysAppend) {
                child = AppendElement(parent, name);
                child.InnerText = ImageToXmlText(value);
            }
            return child;
        }

        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        public static void WriteAttribute(XmlWriter writer, String name, String value) {
            // The short overloads always write, even when the value is empty or zero.
            WriteAttribute(writer, name, value, true);
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteAttribute(XmlWriter writer, String name, String value, Boolean alwaysAppend) {
            // With alwaysAppend false, null and "" write nothing; with it true, null is written as
            // an empty attribute.
            if ((value != null && value.Length > 0) || alwaysAppend) {
                if (value == null) {
                    value = "";
                }
                // The writer must be positioned inside a start tag, before any content, or this
                // call fails.
                writer.WriteAttributeString(name, value);
            }
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        public static void WriteAttribute(XmlWriter writer, String name, Byte value) {
            WriteAttribute(writer, name, value, true);
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteAttribute(XmlWriter writer, String name, Byte value, Boolean alwaysAppend) {
            if ((value != 0) || alwaysAppend) {
                writer.WriteAttributeString(name, value.ToString());
            }
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        public static void WriteAttribute(XmlWriter writer, String name, Int16 value) {
            WriteAttribute(writer, name, value, true);
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteAttribute(XmlWriter writer, String name, Int16 value, Boolean alwaysAppend) {
            if ((value != 0) || alwaysAppend) {
                writer.WriteAttributeString(name, value.ToString());
            }
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        public static void WriteAttribute(XmlWriter writer, String name, Int32 value) {
            WriteAttribute(writer, name, value, true);
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteAttribute(XmlWriter writer, String name, Int32 value, Boolean alwaysAppend) {
            if ((value != 0) || alwaysAppend) {
                writer.WriteAttributeString(name, value.ToString());
            }
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        public static void WriteAttribute(XmlWriter writer, String name, Single value) {
            WriteAttribute(writer, name, value, true);
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteAttribute(XmlWriter writer, String name, Single value, Boolean alwaysAppend) {
            if ((value != 0f) || alwaysAppend) {
                writer.WriteAttributeString(name, value.ToString());
            }
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        public static void WriteAttribute(XmlWriter writer, String name, Double value) {
            WriteAttribute(writer, name, value, true);
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteAttribute(XmlWriter writer, String name, Double value, Boolean alwaysAppend) {
            if ((value != 0d) || alwaysAppend) {
                writer.WriteAttributeString(name, value.ToString());
            }
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        public static void WriteAttribute(XmlWriter writer, String name, Decimal value) {
            WriteAttribute(writer, name, value, true);
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteAttribute(XmlWriter writer, String name, Decimal value, Boolean alwaysAppend) {
            if ((value != Decimal.Zero) || alwaysAppend) {
                writer.WriteAttributeString(name, value.ToString());
            }
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        public static void WriteAttribute(XmlWriter writer, String name, Boolean value) {
            WriteAttribute(writer, name, value, true);
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteAttribute(XmlWriter writer, String name, Boolean value, Boolean alwaysAppend) {
            if (value || alwaysAppend) {
                writer.WriteAttributeString(name, value.ToString());
            }
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        public static void WriteAttribute(XmlWriter writer, String name, DateTime value) {
            WriteAttribute(writer, name, value, true);
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteAttribute(XmlWriter writer, String name, DateTime value, Boolean alwaysAppend) {
            if ((value != new DateTime(0)) || alwaysAppend) {
                // The invariant DateTimeFormat matches the readers' invariant parse.
                writer.WriteAttributeString(name, value.ToString(DateTimeFormat, DateTimeFormatInfo.InvariantInfo));
            }
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        public static void WriteAttribute(XmlWriter writer, String name, Color value) {
            WriteAttribute(writer, name, value, true);
        }
        /// <summary>
        /// XML 属性を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">属性の名前</param>
        /// <param name="value">属性の値</param>
        /// <param name="alwaysAppend">この属性が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteAttribute(XmlWriter writer, String name, Color value, Boolean alwaysAppend) {
            // A zero ARGB counts as no value here, so Color.Empty and transparent black are both
            // skipped when alwaysAppend is false.
            if ((value.ToArgb() != 0) || alwaysAppend) {
                String convertValue = "";
                // With alwaysAppend true a zero color is written as an empty value, not "0".
                if (value.ToArgb() != 0) {
                    convertValue = value.ToArgb().ToString();
                }
                writer.WriteAttributeString(name, convertValue);
            }
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        public static void WriteElement(XmlWriter writer, String name, String value) {
            // The short overloads always write, even when the value is empty or zero.
            WriteElement(writer, name, value, true);
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteElement(XmlWriter writer, String name, String value, Boolean alwaysAppend) {
            // With alwaysAppend false, null and "" write nothing; with it true, null becomes an
            // empty element.
            if ((value != null && value.Length > 0) || alwaysAppend) {
                if (value == null) {
                    value = "";
                }
                writer.WriteElementString(name, value);
            }
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        public static void WriteElement(XmlWriter writer, String name, Byte value) {
            WriteElement(writer, name, value, true);
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteElement(XmlWriter writer, String name, Byte value, Boolean alwaysAppend) {
            if ((value != 0) || alwaysAppend) {
                writer.WriteElementString(name, value.ToString());
            }
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        public static void WriteElement(XmlWriter writer, String name, Int16 value) {
            WriteElement(writer, name, value, true);
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteElement(XmlWriter writer, String name, Int16 value, Boolean alwaysAppend) {
            if ((value != 0) || alwaysAppend) {
                writer.WriteElementString(name, value.ToString());
            }
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        public static void WriteElement(XmlWriter writer, String name, Int32 value) {
            WriteElement(writer, name, value, true);
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteElement(XmlWriter writer, String name, Int32 value, Boolean alwaysAppend) {
            if ((value != 0) || alwaysAppend) {
                writer.WriteElementString(name, value.ToString());
            }
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        public static void WriteElement(XmlWriter writer, String name, Single value) {
            WriteElement(writer, name, value, true);
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteElement(XmlWriter writer, String name, Single value, Boolean alwaysAppend) {
            if ((value != 0f) || alwaysAppend) {
                writer.WriteElementString(name, value.ToString());
            }
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        public static void WriteElement(XmlWriter writer, String name, Double value) {
            WriteElement(writer, name, value, true);
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteElement(XmlWriter writer, String name, Double value, Boolean alwaysAppend) {
            if ((value != 0d) || alwaysAppend) {
                writer.WriteElementString(name, value.ToString());
            }
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        public static void WriteElement(XmlWriter writer, String name, Decimal value) {
            WriteElement(writer, name, value, true);
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteElement(XmlWriter writer, String name, Decimal value, Boolean alwaysAppend) {
            if ((value != Decimal.Zero) || alwaysAppend) {
                writer.WriteElementString(name, value.ToString());
            }
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        public static void WriteElement(XmlWriter writer, String name, Boolean value) {
            WriteElement(writer, name, value, true);
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteElement(XmlWriter writer, String name, Boolean value, Boolean alwaysAppend) {
            if (value || alwaysAppend) {
                writer.WriteElementString(name, value.ToString());
            }
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        public static void WriteElement(XmlWriter writer, String name, DateTime value) {
            WriteElement(writer, name, value, true);
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteElement(XmlWriter writer, String name, DateTime value, Boolean alwaysAppend) {
            if ((value != new DateTime(0)) || alwaysAppend) {
                // The invariant DateTimeFormat matches the readers' invariant parse.
                writer.WriteElementString(name, value.ToString(DateTimeFormat, DateTimeFormatInfo.InvariantInfo));
            }
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        public static void WriteElement(XmlWriter writer, String name, Color value) {
            WriteElement(writer, name, value, true);
        }
        /// <summary>
        /// XML 要素を書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライター</param>
        /// <param name="name">要素の名前</param>
        /// <param name="value">要素の値</param>
        /// <param name="alwaysAppend">この要素が省略可能で、値がない時に新規に追加しないかどうかのフラグ。</param>
        public static void WriteElement(XmlWriter writer, String name, Color value, Boolean alwaysAppend) {
            // A zero ARGB counts as no value, so Color.Empty and transparent black are both
            // skipped when alwaysAppend is false.
            if ((value.ToArgb() != 0) || alwaysAppend) {
                String convertValue = "";
                // With alwaysAppend true a zero color is written as an empty element, not "0".
                if (value.ToArgb() != 0) {
                    convertValue = value.ToArgb().ToString();
                }
                writer.WriteElementString(name, convertValue);
            }
        }
    }
}
