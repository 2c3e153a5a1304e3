namespace Belnedex.Brarerex.AcLoad.Presentation.Behavior
{
    /// <summary>
    /// WindowStyle
    /// dwStyle of struct CREATESTRUCT
    /// </summary>
    [System.Flags]
    public enum WindowStyleFlags : uint
    {
        /// <summary>
        /// Zero means no style bits, so it cannot be tested with HasFlag.
        /// </summary>
        WS_NONE        = 0x00000000,

        /// システムメニューの追加
        WS_SYSMENU       = 0x00080000,

        /// <summary>
        /// The minimize and maximize boxes only appear together with the system menu.
        /// </summary>
        WS_MINIMIZEBOX   = 0x00020000,

        WS_MAXIMIZEBOX 	= 0x00010000,
    }

    /// <summary>
    /// WindowExStyle
    /// dwExStyle of struct CREATESTRUCT
    /// </summary>
    [System.Flags]
    public enum WindowEXStyleFlags : uint
    {
        /// <summary>
        /// ダイアログフレームスタイルの上部枠と下部枠を削除
        /// </summary>
        WS_EX_DLGMODALFRAME 	= 0x00000001,
    }
}
