namespace Belnedex.Brarerex.Convert.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder というクラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Belnedex.Brarerex.Convert.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   テーブル名の変換リスト（旧テーブル名 TAB 新テーブル名）に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ReNameTableList {
            get {
                return ResourceManager.GetString("ReNameTableList", resourceCulture);
            }
        }

        /// <summary>
        ///   マスタのテーブル名の変換リスト（旧テーブル名 TAB 新テーブル名）に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ReNameMasterTableList {
            get {
                return ResourceManager.GetString("ReNameMasterTableList", resourceCulture);
            }
        }

        /// <summary>
        ///   列名の変換リスト（テーブル名 TAB 旧列名 TAB 新列名 TAB 型）に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ReNameColumnList {
            get {
                return ResourceManager.GetString("ReNameColumnList", resourceCulture);
            }
        }

        /// <summary>
        ///   数値型チェックの列リスト（テーブル名 TAB 列名 TAB int|decimal）に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string CheckNumericColumnList {
            get {
                return ResourceManager.GetString("CheckNumericColumnList", resourceCulture);
            }
        }
    }
}
