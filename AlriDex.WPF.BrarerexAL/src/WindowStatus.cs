using System;

namespace AlriDex.WPF
{
    /// <summary>
    /// 画面の状態(組み合わせ可)
    /// </summary>
    [Flags]
    public enum WindowStatus : long
    {
        /// <summary>処理なし</summary>
        Idle = 0,
        /// <summary>処理なし(Idleと同じ)</summary>
        Default = Idle,
        /// <summary>初期化中</summary>
        Initialize = 1L << 0,
        /// <summary>初期化処理</summary>
        Init = 1L << 1,
        /// <summary>ユーザ操作(ページ移動)の禁止</summary>
        NavigationLock = 1L << 2,
        /// <summary>読込</summary>
        Load = 1L << 3,
        /// <summary>読込中</summary>
        Loading = 1L << 4,
        /// <summary>読込完了</summary>
        Loaded = 1L << 5,
        /// <summary>読込済み</summary>
        HasLoaded = 1L << 6,
        /// <summary>終了処理(起動完了)</summary>
        Finalize = 1L << 7,
        /// <summary>メニュー処理中(Idleと同じ)</summary>
        BusyMenu = Idle,
        /// <summary>履歴(バックアップ)作成中</summary>
        Backuping = 1L << 9,
        /// <summary>元に戻す処理中</summary>
        Undoing = 1L << 10,
        /// <summary>画面間連携中</summary>
        CrossLinking = 1L << 11,
        /// <summary>ファイルを開いている</summary>
        Opening = 1L << 12,
        /// <summary>ページ移動中</summary>
        Navigating = 1L << 13,
        /// <summary>ページ表示</summary>
        ViewPage = 1L << 14,
        /// <summary>表示</summary>
        View = 1L << 15,
        /// <summary>編集中</summary>
        Edit = 1L << 16,
        /// <summary>編集中(Editと同じ)</summary>
        EDIT = Edit,
        /// <summary>基本設定の編集中</summary>
        BaseSetEdit = 1L << 17,
        /// <summary>データ選択中(Idleと同じ)</summary>
        SelectData = Idle,
        /// <summary>選択中</summary>
        Selecting = 1L << 19,
        /// <summary>変更中</summary>
        Changing = 1L << 20,
        /// <summary>履歴の復元中</summary>
        RestoreHistory = 1L << 21,
        /// <summary>ドキュメントファイルの追加(Idleと同じ)</summary>
        AddDocFile = Idle,
        /// <summary>入力可能(Idleと同じ)</summary>
        Inputable = Idle,
        /// <summary>追加処理中</summary>
        Addon = 1L << 24,
        /// <summary>補助データ読込中</summary>
        SupportLoading = 1L << 25,
        /// <summary>設計中(Idleと同じ)</summary>
        design = Idle,
        /// <summary>一時停止</summary>
        pause = 1L << 27,
        /// <summary>メインウィンドウを開いている</summary>
        OpenMainWindow = 1L << 28,
        /// <summary>データ読込(中核)中</summary>
        DataLoadingCore = 1L << 29,
        /// <summary>新規コピー</summary>
        NewCopy = 1L << 30,
        /// <summary>ドキュメント作成中</summary>
        Documenting = 1L << 31,
        /// <summary>メニュー項目選択時</summary>
        メニュー項目選択時 = 1L << 32,
        /// <summary>処理開始中</summary>
        処理開始中 = 1L << 33,
    }
}
