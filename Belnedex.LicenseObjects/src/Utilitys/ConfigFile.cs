/*
 * Keeps an XML configuration file in memory as a two-level tree under a root element: key elements
 * hold value elements, which carry text and attributes. Entries are read and written by key, value
 * and attribute name. The constructor loads the file, or builds a document with a configuration
 * root when the loader returns null, then hooks the document's change events so that any edit
 * clears the saved flag. Save writes the document back only while that flag is clear. The int and
 * bool getters and setters go through the string versions, converting with ToString and TryParse.
 */
using System;
using System.IO;
using System.Xml;
using Belnedex.Utilities;

namespace Belnedex.LicenseObjects.Utilitys
{
    public class ConfigFile : IDisposable
    {
        protected bool _disposed;
        protected XmlDocument _xmlDocument;			            // configファイル
        protected XmlElement _xmlRoot;				            // ルート要素

        protected string _folderPath = "";			            // フォルダパス
        protected string _fileName = "";			            // ファイル名
        protected string _filePath = "";			            // ファイルフルパス
        /// <summary>
        /// Load and a successful Save set this to true, and the three node event handlers set it to
        /// false; Save does nothing while it is true.
        /// </summary>
        protected bool _seved = true;				            // 保存済みフラグ,changedEvents()で変更項目が発生していない場合に保存不要とする

        // コンストラクタ・ファイルからパラメータを取得、ルート要素を取得
        // filePath：コンフィグファイル保存場所
        public ConfigFile(string filePath)
        {
            // A null or empty path skips loading and leaves the document and root null; every
            // getter then returns its default, and the setters, deletes and Save do nothing.
            if ((filePath != null) && (filePath.Length > 0))
            {
                _filePath = filePath;
                _folderPath = System.IO.Path.GetDirectoryName(filePath);
                _fileName = System.IO.Path.GetFileName(filePath);

                Load();

                // The handlers are attached after Load, so building a fresh root inside Load does
                // not mark the document unsaved.
                _xmlDocument.NodeChanged += new XmlNodeChangedEventHandler(xmlDocument_NodeChanged);
                _xmlDocument.NodeInserted += new XmlNodeChangedEventHandler(xmlDocument_NodeInserted);
                _xmlDocument.NodeRemoved += new XmlNodeChangedEventHandler(xmlDocument_NodeRemoved);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // protected method //

        // Finalizable object 用処理
        protected virtual void Dispose(bool disposing)
        {
            if (this._disposed) return;

            // Only the references are dropped and no file is written, so unsaved edits are lost
            // unless Save ran first.
            this._xmlDocument = null;
            this._xmlRoot = null;

            this._disposed = true;
        }


        // XmlDocument を取得
        protected void Load()
        {
            if (_filePath.Length > 0)
            {
                // A null result from LoadXml is treated as no usable file. A new document is built
                // instead, but nothing is written until a change is made and Save runs.
                _xmlDocument = XmlTools.LoadXml(_filePath);
                // ファイルが無い場合、新規作成
                if (_xmlDocument == null)
                {
                    _xmlDocument = XmlTools.CreateXmlDocument();

                    _xmlRoot = _xmlDocument.CreateElement("configuration");
                    _xmlDocument.AppendChild(_xmlRoot);
                }
                else
                {
                    _xmlRoot = _xmlDocument.DocumentElement;
                }

                _seved = true;
            }
        }

        // public method // 

        // xmlを保存する
        public void Save()
        {
            // Writes only when a path exists and a change event has fired since the last load or
            // save. If SaveXml returns false, the flag stays clear and a later Save tries again.
            if ((_filePath.Length > 0) && (!_seved))
            {
                if (XmlTools.SaveXml(_xmlDocument, _filePath, true))
                {
                    _seved = true;
                }
            }
        }


        // フォルダパス(read only)
        public string FolderPath
        {
            get { return _folderPath; }
        }

        // ファイル名(read only)
        public string FileName
        {
            get { return _fileName; }
        }

        // ファイルフルパス(read only)
        public string FilePath
        {
            get { return _filePath; }
        }


        // キー：keyName を取得、見つからなければ null
        // parantElement：親要素
        // ・parentElement にキー名：keyName が在るかどうか確認し、その要素を返す。
        protected XmlElement GetKey(XmlElement parentElement, string keyName)
        {
            XmlElement el = null;

            if (parentElement != null)
            {
                // The indexer returns the first child element with that name, so when names repeat
                // only the first is found.
                if (XmlTools.ContainsChildElement(parentElement, keyName))
                {
                    el = parentElement[keyName];
                }
            }

            return el;
        }


        // setting 情報の取得用メソッド //

        // keyName が在るかどうか
        // keyName：キー名
        public bool ContainKey(string keyName)
        {
            bool exists = false;

            XmlElement el = GetKey(_xmlRoot, keyName);
            if (el != null)
            {
                exists = true;
            }

            return exists;
        }

        // keyName 以下に、valueName が在るかどうか
        // keyName：キー名
        // valueName：値の名前
        public bool ContainValueName(string keyName, string valueName)
        {
            bool exists = false;

            XmlElement el = GetKey(_xmlRoot, keyName);
            if (el != null)
            {
                if (XmlTools.ContainsChildElement(el, valueName))
                {
                    exists = true;
                }
            }

            return exists;
        }

        // keyName 以下に、valueName が在り、指定の値(value)であるかどうか
        // keyName：キー名
        // valueName：値の名前
        // value：value name が指定した値であるかどうか
        public bool ContainValue(string keyName, string valueName, string value)
        {
            bool exists = false;

            XmlElement el = GetKey(_xmlRoot, keyName);
            if (el != null)
            {
                // InnerText is compared with ==, so the match is ordinal and case-sensitive, and
                // surrounding whitespace counts.
                if ((XmlTools.ContainsChildElement(el, valueName)) && (el[valueName].InnerText == value))
                {
                    exists = true;
                }
            }

            return exists;
        }

        // 属性(attrName) が valueName に在るかどうか
        // keyName：キー名
        // valueName：値の名前
        // attrName：属性名
        public bool ContainAttr(string keyName, string valueName, string attrName)
        {
            bool exists = false;

            XmlElement el = GetKey(_xmlRoot, keyName);
            if (el != null)
            {
                if (XmlTools.ContainsChildElement(el, valueName))
                {
                    if (XmlTools.ContainsAttribute(el[valueName], attrName))
                    {
                        exists = true;
                    }
                }
            }

            return exists;
        }


        // キー削除
        public void DeleteKey(string keyName)
        {
            if (_xmlRoot != null)
            {
                XmlNode el = GetKey(_xmlRoot, keyName);
                if (el != null)
                {
                    // Removes only the first key element with that name, together with all of its
                    // values.
                    _xmlRoot.RemoveChild(el);
                }
            }
        }

        // keyName 以下、値名(valueName) を削除
        // keyName：キー名
        // valueName：値の名前
        public void DeleteValue(string keyName, string valueName)
        {
            if (ContainValueName(keyName, valueName))
            {
                XmlNode el = GetKey(_xmlRoot, keyName);
                // Only the first value element of that name, under the first matching key, is
                // removed.
                el.RemoveChild(el[valueName]);
            }
        }


        // keyName 以下、値名：valueName の値を取得。指定の値名が無い場合は defaultValue を返す
        // valueName：値の名前
        // defaultValue：値が無い場合に返値として返す値
        public string GetValue(string keyName, string valueName, string defaultValue)
        {
            string value = defaultValue;
            if (_xmlRoot != null)
            {
                if (ContainKey(keyName))
                {
                    if (ContainValueName(keyName, valueName))
                    {
                        // By this point ContainKey and ContainValueName have both confirmed the
                        // path, so the chained indexers cannot return null here.
                        value = _xmlRoot[keyName][valueName].InnerText;
                    }
                }
            }
            return value;
        }

        // keyName 以下、値名：valueName の値を取得。指定の値名が無い場合は defaultValue を返す
        // valueName：値の名前
        // defaultValue：値が無い場合に返値として返す値
        public int GetValue(string keyName, string valueName, int defaultValue)
        {
            int value = defaultValue;
            // The default is turned into text so that a missing entry parses back to it. A present
            // entry that does not parse makes TryParse write 0 instead: with default 5, a missing
            // entry gives 5 and the text "abc" gives 0.
            Int32.TryParse(GetValue(keyName, valueName, defaultValue.ToString()), out value);
            return value;
        }

        // keyName 以下、値名：valueName の値を取得。指定の値名が無い場合は defaultValue を返す
        // valueName：値の名前
        // defaultValue：値が無い場合に返値として返す値
        public bool GetValue(string keyName, string valueName, bool defaultValue)
        {
            bool value = defaultValue;
            // TryParse ignores case, so "true" and "True" both read as true. Text such as "1" or
            // "yes" yields false rather than the default.
            Boolean.TryParse(GetValue(keyName, valueName, defaultValue.ToString()), out value);
            return value;
        }


        // keyName 以下、値名：valueName の属性：attrName の属性値を取得。属性もしくは値名が無い場合は defaultAttr を返す
        // valueName：値の名前
        // attrName：属性名
        // defaultAttr：属性（値）が無い場合、返値として返す値
        public string GetAttr(string keyName, string valueName, string attrName, string defaultAttr)
        {
            string value = defaultAttr;
            if (_xmlRoot != null)
            {
                if (ContainAttr(keyName, valueName, attrName))
                {
                    value = _xmlRoot[keyName][valueName].Attributes[attrName].Value;
                }
            }
            return value;
        }

        // keyName 以下、値名：valueName の属性：attrName の属性値を取得。属性もしくは値名が無い場合は defaultAttr を返す
        // valueName：値の名前
        // attrName：属性名
        // defaultAttr：属性（値）が無い場合、返値として返す値
        public int GetAttr(string keyName, string valueName, string attrName, int defaultAttr)
        {
            int value = defaultAttr;
            // The default survives only when the attribute or its element is absent; unparseable
            // attribute text gives 0.
            Int32.TryParse(GetAttr(keyName, valueName, attrName, defaultAttr.ToString()), out value);
            return value;
        }

        // keyName 以下、値名：valueName の属性：attrName の属性値を取得。属性もしくは値名が無い場合は defaultAttr を返す
        // valueName：値の名前
        // attrName：属性名
        // defaultAttr：属性（値）が無い場合、返値として返す値
        public bool GetAttr(string keyName, string valueName, string attrName, bool defaultAttr)
        {
            bool value = defaultAttr;
            // Unparseable attribute text gives false, whatever defaultAttr is.
            Boolean.TryParse(GetAttr(keyName, valueName, attrName, defaultAttr.ToString()), out value);
            return value;
        }


        // セッティング・変更

        // keyName 以下、値名：valueName の値を設定。値名が無い場合は add に従って追加 or 無視。
        // valueName：値の名前
        // value：valueName に設定する値
        // add：値名：valueName が存在しない場合に追加するかどうか
        public void SetValue(string keyName, string valueName, string value, bool add)
        {
            if (_xmlRoot != null)
            {
                XmlElement keyEle = GetKey(_xmlRoot, keyName);
                if (keyEle == null)
                {
                    // A missing key element is created under the root first, so setting a value
                    // never fails for lack of a key.
                    keyEle = _xmlDocument.CreateElement(keyName);
                    _xmlRoot.AppendChild(keyEle);
                }

                XmlElement valEle = GetKey(keyEle, valueName);
                // With add true, a new value element is appended even when one of that name
                // exists, and readers still see the older first element. With add false, an
                // existing element only has its text replaced.
                if ((valEle == null) | add)
                {
                    valEle = _xmlDocument.CreateElement(valueName);
                    valEle.InnerText = value;
                    keyEle.AppendChild(valEle);
                }
                else
                {
                    valEle.InnerText = value;
                }
            }
        }

        // keyName 以下、値名：valueName の値を設定。値名が無い場合は xamlDocument に追加する。
        // valueName：値の名前
        // value：valueName に設定する値
        public void SetValue(string keyName, string valueName, string value)
        {
            // Overwrites an existing value in place and adds the element only when it is missing.
            SetValue(keyName, valueName, value, false);
        }

        // keyName 以下、値名：valueName の値を設定。値名が無い場合は xamlDocument に追加する。
        // valueName：値の名前
        // value：valueName に設定する値
        public void SetValue(string keyName, string valueName, int value)
        {
            SetValue(keyName, valueName, value.ToString());
        }

        // keyName 以下、値名：valueName の値を設定。値名が無い場合は xamlDocument に追加する。
        // valueName：値の名前
        // value：valueName に設定する値
        public void SetValue(string keyName, string valueName, bool value)
        {
            // Stored as "True" or "False", which GetValue(bool) reads back with Boolean.TryParse.
            SetValue(keyName, valueName, value.ToString());
        }


        // 属性(attrName) に val を設定
        // valueName：値の名前
        // attrName：属性名
        // attr：属性に設定する値
        public void SetAttr(string keyName, string valueName, string attrName, string attr)
        {
            if (_xmlRoot != null)
            {
                XmlElement keyEle = GetKey(_xmlRoot, keyName);
                if (keyEle == null)
                {
                    keyEle = _xmlDocument.CreateElement(keyName);
                    _xmlRoot.AppendChild(keyEle);
                }

                // The value element is reused when present; when it is missing, an empty one is
                // created so the attribute has a place.
                XmlElement valEle = GetKey(keyEle, valueName);
                if (valEle == null)
                {
                    valEle = _xmlDocument.CreateElement(valueName);
                    keyEle.AppendChild(valEle);
                }

                // An existing attribute keeps its node, and only its value is replaced.
                XmlAttribute xmlAttr = valEle.GetAttributeNode(attrName);
                if (xmlAttr == null)
                {
                    xmlAttr = _xmlDocument.CreateAttribute(attrName);
                    valEle.Attributes.Append(xmlAttr);
                }
                xmlAttr.Value = attr;
            }
        }

        // 属性(attrName) に val を設定
        // valueName：値の名前
        // attrName：属性名
        // attr：属性に設定する値
        public void SetAttr(string keyName, string valueName, string attrName, int attr)
        {
            SetAttr(keyName, valueName, attrName, attr.ToString());
        }

        // 属性(attrName) に val を設定
        // valueName：値の名前
        // attrName：属性名
        // attr：属性に設定する値
        public void SetAttr(string keyName, string valueName, string attrName, bool attr)
        {
            SetAttr(keyName, valueName, attrName, attr.ToString());
        }


        // 変更があれば未保存とする
        private void xmlDocument_NodeChanged(object sender, XmlNodeChangedEventArgs e)
        {
            // Every insert, change or removal in the document, including those made by the Set and
            // Delete methods, clears the flag so that the next Save writes the file.
            _seved = false;
        }

        private void xmlDocument_NodeInserted(object sender, XmlNodeChangedEventArgs e)
        {
            _seved = false;
        }

        private void xmlDocument_NodeRemoved(object sender, XmlNodeChangedEventArgs e)
        {
            _seved = false;
        }
    }
}
