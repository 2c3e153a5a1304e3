/*
 * Win32 window style and extended style bits as flag enums, meant to be combined with bitwise OR
 * into a window's style values.
 */
using System;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Behavior
{
    [Flags]
    public enum WindowStyleFlags : UInt32
    {
        WS_NONE = 0x00000000,
        WS_SYSMENU = 0x00080000, // sysmenuが入っていないと閉じるボタンを押しても画面が閉じない。
        WS_MAXIMIZEBOX = 0x00010000, // 最大化ボタンを押すためには右ビットが必要
        WS_MINIMIZEBOX = 0x00020000, // 最小化
    }

    [Flags]
    public enum WindowEXStyleFlags : UInt32
    {
        WS_EX_DLGMODALFRAME = 0x00000001,
    }
}
