/*
 * Reflection and serialization helpers. They cover deep copy by round-tripping an object through
 * JSON, copying and diffing public properties matched by name, and dotted-path property access.
 * They also look up member and caller names and convert between objects, UTF-8 bytes and strings
 * with DataContractJsonSerializer. Property copy and diff take their matching names from
 * GatSameNamePublicInstancePropaties, which caches each type's public instance property names in a
 * static dictionary shared by all calls. Failures are logged through
 * ExceptionUtility.DebugException and become null, default(T), an empty string or a skipped
 * property instead of an exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.Script.Serialization;

namespace AlriDex.Common
{
    /// <summary>リフレクション関連のユーティリティ</summary>
    public static class ReflectionUtility
    {
        #region Variable

        /// <summary>
        /// Maps a type to the names of its public instance properties; filled on first use for each
        /// type and never cleared.
        /// </summary>
        private static ConcurrentDictionary<Type, string[]> publicPropatelis = new ConcurrentDictionary<Type, string[]>();
        #endregion Variable

        #region Public Method(assembly)

        /// <summary>
        /// [ディープコピー]オブジェクトをコピー
        /// </summary>
        /// <typeparam name="T">コピーするオブジェクトの型</typeparam>
        /// <param name="value">コピーするオブジェクト</param>
        /// <param name="useJavaScriptSerializer"></param>
        public static T CopyInstance<T>(this object value, bool useJavaScriptSerializer = true)
        {
            // A null source gives default(T) without reaching either serializer.
            if (value == null)
            {
                return default(T);
            }

            try
            {
                // The JavaScriptSerializer path needs no DataContract attributes, and its
                // MaxJsonLength is raised to int.MaxValue so large graphs are not rejected for
                // length. The other path goes through Serialize and Deserialize, which follow
                // DataContract attributes.
                if (useJavaScriptSerializer)
                {
                    // パフォーマンスを考慮しJavaScriptSerializerで実装
                    JavaScriptSerializer serializer = new JavaScriptSerializer() { MaxJsonLength = int.MaxValue };
                    string json = serializer.Serialize(value);
                    return serializer.Deserialize<T>(json);
                }
                // Serialize returns null on failure and Deserialize returns null for null bytes,
                // so a failed serialization still ends as default(T).
                return (T)Deserialize(Serialize(value), typeof(T));
            }
            catch (Exception ex)
            {
                ExceptionUtility.DebugException(ex, "CopyInstanceに失敗しました", true);
                return default(T);
            }
        }

        /// <summary>
        /// [ディープコピー]オブジェクトを同じ型でコピー
        /// </summary>
        public static T CopyInstance<T>(this T value, bool useJavaScriptSerializer = true)
        {
            // The cast to object selects the other overload; without it this call would resolve to
            // this same method and recurse.
            return CopyInstance<T>((object)value, useJavaScriptSerializer);
        }

        #region プロパティと値のコピー

        /// <summary>
        /// 異なる値のみ上書き(Null許容されます)
        /// </summary>
        /// <param name="source">コピー元</param>
        /// <param name="dest">コピー先</param>
        public static void OverrideDifferentValueProperty(this object source, object dest)
        {
            // Resolves to the three-parameter overload, because C# prefers a candidate that needs
            // no omitted optional arguments.
            OverrideProperty(source, dest, true);
        }

        /// <summary>
        /// 同じ値のプロパティを上書き（Nullは可能を考慮）
        /// </summary>
        /// <param name="source">コピー元</param>
        /// <param name="dest">コピー先</param>
        /// <param name="IsDifferentValueOnly">trueにした場合、異なる値の場合のみ上書き</param>
        public static void OverrideProperty(this object source, object dest, bool IsDifferentValueOnly = false)
        {
            // Nothing is copied when either side is null or both are the same instance.
            if (source == null || dest == null || source == dest) { return; }
            Type typeSource = source.GetType();
            Type typeDist = dest.GetType();

            // 同名のプロパティを取得
            var sourceMembers = typeSource.GetMembers(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).Where(m => m.MemberType == System.Reflection.MemberTypes.Property).ToArray();
            // Properties are matched by name only and their types are not compared, so a type
            // mismatch surfaces as an exception from SetValue; that property is then logged and
            // skipped.
            var destNames = typeDist.GetMembers(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).Where(m => m.MemberType == System.Reflection.MemberTypes.Property).Select(m => m.Name).ToList();

            // 値のコピー
            foreach (var member in sourceMembers)
            {
                if (destNames.Contains(member.Name))
                {
                    try
                    {
                        // Exceptionを出すことあって、スルー可能な場合は処理を継続したいので、try-catch文を入れた。
                        object propertyValueSource = typeSource.GetProperty(member.Name).GetValue(source, null);
                        PropertyInfo propertyInfoDist = typeDist.GetProperty(member.Name);

                        // コピー先がReadOnlyとなるため、コピーしない場合の対策です
                        if (!propertyInfoDist.CanWrite) { continue; }

                        object propertyValueDist = propertyInfoDist.GetValue(dest, null);
                        // With IsDifferentValueOnly false, every writable match is copied. With
                        // true, a copy happens when the source is null and the destination is not,
                        // or when the source is non-null and not Equals the destination. Examples:
                        // source 5 and destination 5 is skipped; source null and destination 3
                        // writes null; both null is skipped.
                        if ((propertyValueSource == null && propertyValueDist != null)
                          || (IsDifferentValueOnly == false || (propertyValueSource != null && !propertyValueSource.Equals(propertyValueDist))))
                        {
                            typeDist.GetProperty(member.Name).SetValue(dest, propertyValueSource);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure affects only this property; the loop goes on with the next
                        // name.
                        ExceptionUtility.DebugException(ex, "プロパティの値コピーに失敗しました", true);
                    }
                }
            }
        }

        /// <summary>
        /// 同じ値のプロパティを上書き（Nullは可能を考慮）
        /// </summary>
        /// <param name="source">コピー元</param>
        /// <param name="dest">コピー先</param>
        /// <param name="isDifferentValueOnly">trueにした場合、異なる値の場合のみ上書き</param>
        /// <param name="targetPropaties">コピーするプロパティを指定</param>
        public static void OverrideProperty(object source, object dest, bool isDifferentValueOnly = false, IEnumerable<string> targetPropaties = null)
        {
            if (source == null || dest == null || source == dest) { return; }
            // Names come from the shared cache, limited to targetPropaties when given and always
            // to those present on the source type.
            IEnumerable<string> names = GatSameNamePublicInstancePropaties(source, dest, targetPropaties);

            Type typeSource = source?.GetType();
            Type typeDist = dest?.GetType();

            // 値のコピー
            foreach (var name in names)
            {
                try
                {
                    // Exceptionを出すことあって、スルー可能な場合は処理を継続したいので、try-catch文を入れた。
                    object propertyValueSource = typeSource.GetProperty(name).GetValue(source, null);
                    PropertyInfo propertyInfoDist = typeDist.GetProperty(name);

                    // コピー先がReadOnlyとなるため、コピーしない場合の対策です
                    if (!propertyInfoDist.CanWrite) { continue; }

                    object propertyValueDist = propertyInfoDist.GetValue(dest, null);
                    // Same write rule as the other overload: always copy unless
                    // isDifferentValueOnly is set, in which case only differing values are
                    // written.
                    if ((propertyValueSource == null && propertyValueDist != null)
                      || (isDifferentValueOnly == false || (propertyValueSource != null && !propertyValueSource.Equals(propertyValueDist))))
                    {
                        typeDist.GetProperty(name).SetValue(dest, propertyValueSource);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionUtility.DebugException(ex, "プロパティの値コピーに失敗しました", true);
                }
            }
        }

        /// <summary>
        /// 同一名称のパブリックインスタンスを取得
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <param name="targetPropaties"></param>
        /// <returns></returns>
        public static IEnumerable<string> GatSameNamePublicInstancePropaties(object value1, object value2, IEnumerable<string> targetPropaties = null)
        {
            // Null or identical arguments give an empty sequence.
            if (value1 == null || value2 == null || value1 == value2) { return new string[0]; }

            Type type1 = value1.GetType();
            // Each type's names are computed once and stored; later calls for the same type read
            // the cache.
            if (!publicPropatelis.ContainsKey(type1))
            {
                publicPropatelis[type1] = type1.GetMembers(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).Where(m => m.MemberType == System.Reflection.MemberTypes.Property).Select(m => m.Name).ToArray();
            }

            Type type2 = value2.GetType();
            if (!publicPropatelis.ContainsKey(type2))
            {
                publicPropatelis[type2] = type2.GetMembers(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).Where(m => m.MemberType == System.Reflection.MemberTypes.Property).Select(m => m.Name).ToArray();
            }

            // 同名のパブリックインスタンスを取得
            var names = targetPropaties ?? publicPropatelis[type2];
            // Keeps the order of value1's properties and is evaluated lazily, so names is
            // consulted each time the result is iterated. Example: value1 has A, B, C and value2
            // has B, C, D, so the result is B, C; with targetPropaties {C, X} it is just C.
            return publicPropatelis[type1].Where(from => names.Contains(from));
        }

        /// <summary>
        /// 異なる値のプロパティ情報をList<Tuple<Key, Value1, Value2>>で返す
        /// </summary>
        /// <param name="value2"></param>
        /// <param name="value1"></param>
        /// <returns>(name, (src1 val ,src2 val))</returns>
        public static List<Tuple<string, object, object>> GetDiffarentValuePropaties(object value1, object value2, IEnumerable<string> targetPropaties = null)
        {
            var list = new List<Tuple<string, object, object>>();
            // Null or identical arguments return an empty list.
            if (value1 == null || value2 == null || value1 == value2) { return list; }
            IEnumerable<string> names = GatSameNamePublicInstancePropaties(value1, value2, targetPropaties);

            Type type1 = value1.GetType();
            Type type2 = value2.GetType();

            foreach (var name in names)
            {
                try
                {
                    object value1Value = type1.GetProperty(name).GetValue(value1, null);
                    object value2Value = type2.GetProperty(name).GetValue(value2, null);

                    // A name is listed when value1 is null and value2 is not, or when value1 is
                    // non-null and Equals reports a difference; value1.X = 1 and value2.X = 2 adds
                    // ("X", 1, 2).
                    if ((value1Value == null && value2Value != null) || (value1Value != null && !value1Value.Equals(value2Value)))
                    {
                        list.Add(new Tuple<string, object, object>(name, value1Value, value2Value));
                    }
                }
                catch (Exception ex)
                {
                    ExceptionUtility.DebugException(ex);
                }
            }

            return list.ToList();
        }

        /// <summary>
        /// 指定階層のプロパティを取得
        /// </summary>
        /// <returns></returns>
        public static object GetHierarchicalPropertyValue(this object value, string name)
        {
            var property = GetHierarchicalProperty(value, name);
            // Gives null when the path resolves to nothing or its last segment names no property.
            return property?.Item1?.GetValue(property.Item2);
        }

        /// <summary>
        /// 指定階層の値を
        /// </summary>
        /// <returns></returns>
        public static void SetHierarchicalPropertyValue(this object propertyValue, string name, object value)
        {
            var property = GetHierarchicalProperty(propertyValue, name);
            // Does nothing when the path resolves to nothing.
            property?.Item1?.SetValue(property.Item2, value);
        }

        /// <summary>
        /// 指定階層の子のプロパティを取得
        /// </summary>
        /// <returns></returns>
        public static Tuple<PropertyInfo, object> GetHierarchicalProperty(object propertyValue, string name)
        {
            if (propertyValue == null || string.IsNullOrWhiteSpace(name)) { return null; }

            // Walks the dotted path one segment at a time. For "A.B.C" it reads property A of the
            // object, then recurses with "B.C" on that value. It finally returns the PropertyInfo
            // for C together with the object that owns it, so callers read or write on that last
            // owner.
            if (name.Contains("."))
            {
                var current = name.Split(".".ToCharArray())[0];
                var curretnValue = propertyValue.GetType().GetProperty(current).GetValue(propertyValue);
                var next = name.Substring(name.IndexOf(".") + 1);
                // A null intermediate value stops the walk at the null check at the top and yields
                // null.
                return GetHierarchicalProperty(curretnValue, next);
            }
            return new Tuple<PropertyInfo, object>(propertyValue.GetType().GetProperty(name), propertyValue);
        }
        #endregion プロパティと値のコピー

        #region Name取得

        /// <summary>
        /// プロパティのNameプロパティに格納されている値を返す
        /// </summary>
        /// <param name="expression">取得値がNameと一致するプロパティ値において、Nameプロパティに格納されている値</param>
        /// <typeparam name="T">プロパティ値の型</typeparam>
        /// <returns>プロパティ名</returns>
        public static string GetName<T>(Expression<Func<T>> expression)
        {
            try
            {
                // Works only when the lambda body is a member access such as () => obj.Prop; any
                // other body fails the cast, and the method returns an empty string.
                dynamic value = ((MemberExpression)expression?.Body).Member;
                // Strips the "$VB$Local_" prefix from the member name when present.
                return value.Name.Replace("$VB$Local_", "");
            }
            catch (Exception ex)
            {
                ExceptionUtility.DebugException(ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// カレントのメソッド名取得のための具象メソッド
        /// </summary>
        public static string GetCurrentPropertyName(int flameindex = 1)
        {
            try
            {
                // Frame 0 is this method, so the default of 1 is its caller. Remove(0, 4) drops
                // the first four characters, turning an accessor name such as get_Title into
                // Title; a shorter name throws and yields an empty string.
                var value = new System.Diagnostics.StackTrace(false).GetFrame(flameindex).GetMethod();
                return value.Name.Remove(0, 4);
            }
            catch (Exception ex)
            {
                ExceptionUtility.DebugException(ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// カレントのメソッド名取得
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentMethodName(int flameindex = 1)
        {
            var methodName = string.Empty;
            try
            {
                // Uses the same frame rule as GetCurrentPropertyName, but returns the method name
                // whole.
                methodName = new System.Diagnostics.StackTrace(false).GetFrame(flameindex).GetMethod().Name;
            }
            catch (Exception ex)
            {
                ExceptionUtility.DebugException(ex);
            }
            return methodName;
        }

        #endregion Name取得

        #region Json
        /// <summary>
        /// オブジェクトをJson文字列にシリアル化
        /// </summary>
        /// <param name="target">シリアル化するオブジェクト</param>
        /// <returns></returns>
        public static string ObjectToJson(object target, IEnumerable<Type> knownTypes = null)
        {
            // null対関する
            if (target == null)
            {
                return null;
            }

            // Decodes as UTF-8 because DataContractJsonSerializer writes UTF-8 JSON by default.
            return Encoding.UTF8.GetString(Serialize(target, knownTypes));
        }
        #endregion Json

        #region Serialize

        /// <summary>
        /// オブジェクトをbyte配列にシリアル化
        /// </summary>
        /// <param name="target">バイナリ化するオブジェクト</param>
        /// <returns>バイナリ化したオブジェクトのbyte配列</returns>
        public static byte[] Serialize(object target, IEnumerable<Type> knownTypes = null)
        {
            // null対応する
            if (target == null)
            {
                return null;
            }

            try
            {
                // シリアライザを作る
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(target.GetType(), knownTypes);
                // The serializer is built for the runtime type of target, so the JSON matches the
                // concrete object; knownTypes adds types it may meet in object-typed members.
                using (MemoryStream mem = new MemoryStream())
                {
                    // シリアライズ
                    serializer.WriteObject(mem, target);

                    // バイト配列で返す
                    return mem.ToArray();
                }
            }
            catch (Exception e)
            {
                ExceptionUtility.DebugException(e, "オブジェクトのシリアライズエラー", true);
                return null;
            }
        }


        /// <summary>
        /// byte配列からオブジェクトをシリアル化
        /// </summary>
        /// <typeparam name="T">戻り値の型</typeparam>
        /// <param name="json">デシリアライズするJSON文字列</param>
        /// <returns>シリアル化したオブジェクト</returns>
        public static T JsonToObject<T>(string json, IEnumerable<Type> knownTypes = null)
        {
            // Empty or whitespace-only JSON gives default(T).
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(T);
            }

            // A deserialized value that cannot be cast to T is logged here and gives default(T).
            try
            {
                // byte配列からオブジェクトへデシリアライズ
                return (T)JsonToObject(json, typeof(T), knownTypes);
            }
            catch (Exception e)
            {
                ExceptionUtility.DebugException(e, "JSON形式からのデシリアライズエラー", true);
                return default(T);
            }
        }

        /// <summary>
        /// byte配列からオブジェクトをシリアル化
        /// </summary>
        /// <param name="json">デシリアライズするJSON文字列</param>
        /// <param name="type">シリアル化するオブジェクトの型</param>
        /// <returns>シリアル化したオブジェクト</returns>
        public static object JsonToObject(string json, Type type, IEnumerable<Type> knownTypes = null)
        {
            // null対応する
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            // Whitespace-only input never reaches the serializer.
            return Deserialize(Encoding.UTF8.GetBytes(json), type, knownTypes);
        }

        /// <summary>
        /// byte配列からオブジェクトをシリアル化
        /// </summary>
        /// <param name="byteArry">バイナリ化するオブジェクトのbyte配列</param>
        /// <param name="type">シリアル化するオブジェクトの型</param>
        /// <returns>シリアル化したオブジェクト</returns>
        public static object Deserialize(byte[] byteArry, Type type, IEnumerable<Type> knownTypes = null)
        {
            // null対応する
            if (byteArry == null || byteArry.Length == 0)
            {
                return null;
            }

            try
            {
                // A new serializer is built on each call; errors, including malformed JSON, are
                // logged and give null.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(type, knownTypes);
                using (MemoryStream memStream = new MemoryStream(byteArry))
                {
                    // デシリアライズ
                    return serializer.ReadObject(memStream);
                }
            }
            catch (Exception e)
            {
                ExceptionUtility.DebugException(e, "byte配列からのデシリアライズエラー", true);
                return null;
            }
        }

        #endregion Serialize

        #endregion Public Method(assembly)
    }
}
