/*
 * Pairs a display name with a typed value so it can be shown in lists. ToString returns the name,
 * and the static converters turn value-to-text dictionary entries into pairs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model
{
    /// <summary>
    /// The parameterless constructor leaves the name null and the value at its default.
    /// </summary>
    public class NameValuePair<T>
    {

        public NameValuePair()
        {
        }
        public NameValuePair(string name, T value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public T Value { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The order is swapped: the key becomes Value and the text becomes Name. For example, the
        /// entry (3, "北") becomes Name "北" and Value 3.
        /// </summary>
        public static NameValuePair<T> Convert(KeyValuePair<T, string> keyValue)
        {
            return new NameValuePair<T>(keyValue.Value, keyValue.Key);
        }

        /// <summary>
        /// The result is built eagerly into a new list in source order, so later changes to the
        /// source do not affect it.
        /// </summary>
        public static IEnumerable<NameValuePair<T>> ConvertCollection(IEnumerable<KeyValuePair<T, string>> keyValues)
        {
            List<NameValuePair<T>> ret = new List<NameValuePair<T>>();
            foreach (var keyValue in keyValues)
            {
                ret.Add(Convert(keyValue));
            }

            return ret;
        }
    }
}
