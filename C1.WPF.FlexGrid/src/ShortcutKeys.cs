/*
 * Names the keys used for editing, navigation, letters and digits as constants. Two helpers report
 * whether Shift or Control is held, reading Keyboard.Modifiers on each call.
 */
using System.Windows.Input;

static class ShortcutKeys
{
    /// <summary>
    /// Enter edit mode
    /// </summary>
    public const Key EditKey = Key.F2;
    /// <summary>
    /// Cancel edit mode.
    /// </summary>
    public const Key CancelKey = Key.Escape;
    /// <summary>
    /// Toggle check box. 
    /// </summary>
    public const Key SpaceKey = Key.Space;
    /// <summary>
    /// Commit edits.
    /// </summary>
    public const Key EnterKey = Key.Return;

    /// <summary>
    /// Set focus to next cell.
    /// </summary>
    public const Key TabKey = Key.Tab;
    public const Key UpKey = Key.Up;
    public const Key DownKey = Key.Down;
    public const Key LeftKey = Key.Left;
    public const Key RightKey = Key.Right;
    public const Key HomeKey = Key.Home;
    public const Key EndKey = Key.End;
    /// <summary>
    /// Key.Prior and Key.Next are the WPF names for Page Up and Page Down.
    /// </summary>
    public const Key PageUpKey = Key.Prior;
    public const Key PageDownKey = Key.Next;

    public const Key InsertKey = Key.Insert;
    public const Key DeleteKey = Key.Delete;
    public const Key BackspaceKey = Key.Back;

    public const Key AddKey = Key.Add;
    public const Key SubtractKey = Key.Subtract;
    public const Key MultiplyKey = Key.Multiply;
    public const Key DivideKey = Key.Divide;
    public const Key DecimalKey = Key.Decimal;

    public const Key AKey = Key.A;
    public const Key CKey = Key.C;
    public const Key XKey = Key.X;
    public const Key VKey = Key.V;
    public const Key ZKey = Key.Z;

    /// <summary>
    /// D0 to D9 and NumPad0 to NumPad9 are contiguous in the Key enumeration, so these bounds can
    /// frame digit range checks.
    /// </summary>
    public const Key D0Key = Key.D0;
    public const Key D9Key = Key.D9;
    public const Key NumPad0Key = Key.NumPad0;
    public const Key NumPad9Key = Key.NumPad9;

    public static bool IsShiftDown()
    {
        // Modifiers is a flag set, so masking still gives true when other modifiers are held too,
        // as with Shift+Alt.
        return (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
    }

    public static bool IsControlDown()
    {
        return (Keyboard.Modifiers & ModifierKeys.Control) != 0;
    }
}
