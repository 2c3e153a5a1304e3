/*
 * Reports modifier state and converts between key events and typed characters through one lazily
 * built table. Each modifier reads true if the live Keyboard.Modifiers has it or an internal
 * override flag is set. GetKeyString rebases the key value, packs it with the platform key code
 * into one integer whose sign follows Shift, and looks that integer up in the table. GetKeyArgs
 * goes the other way: it searches the table by character and unpacks the matching entry through
 * RestoreKey.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace C1.WPF
{
  public static class KeyboardUtil
  {
    /// <summary>
    /// Override flags set through the internal setters; they are ORed with the real keyboard state,
    /// so they can force a modifier on but can never hide a held one.
    /// </summary>
    private static bool _shift;
    private static bool _ctrl;
    private static bool _alt;

    public static bool Shift
    {
      get { return (Keyboard.Modifiers & ModifierKeys.Shift) > 0 || _shift; }
      internal set { _shift = value; }
    }

    public static bool Ctrl
    {
      get { return (Keyboard.Modifiers & ModifierKeys.Control) > 0 || _ctrl; }
      internal set { _ctrl = value; }
    }

    public static bool Alt
    {
      get { return (Keyboard.Modifiers & ModifierKeys.Alt) > 0 || _alt; }
      internal set { _alt = value; }
    }

    internal static bool Command
    {
      get { return Ctrl; }
    }

    internal static string GetKeyString(KeyEventArgs e)
    {
      return GetKeyString(new C1KeyEventArgs(e));
    }

    internal static string GetKeyString(C1KeyEventArgs e)
    {
      // Any key pressed with Ctrl yields no character.
      if (Ctrl)
      {
        return null;
      }

      int newEcKey = (int)e.Key;

      // Key values are rebased by range, tested from the highest range down so each key gets only
      // one offset. Space becomes 9, and other keys below D0 keep their value.
      if (e.Key >= Key.Subtract)
      {
        newEcKey -= 7;
      }
      else if (e.Key >= Key.NumPad0)
      {
        newEcKey -= 6;
      }
      else if (e.Key >= Key.D0)
      {
        newEcKey -= 14;
      }
      else if (e.Key == Key.Space)
      {
          newEcKey = 9;
      }

      // Places the rebased value above a low byte that holds the platform key code and negates the
      // result when Shift is up. For example, value 10 and code 20 give 10*256+20 = 2580, or -2580
      // without Shift. The table uses the same form: negative keys for unshifted characters and
      // positive keys for shifted ones.
      newEcKey = (newEcKey * 256) + e.PlatformKeyCode;
      if (!Shift)
      {
        newEcKey *= -1;
      }

      char k;
      if (GetCharacterMap().TryGetValue(newEcKey, out k))
      {
        return new string(k, 1);
      }
      else
      {
        return null;
      }
    }

    static Dictionary<int, char> _charMap;

    static Dictionary<int, char> GetCharacterMap()
    {
      if (_charMap == null)
      {
        _charMap = new Dictionary<int, char>();
        var cm = _charMap;
        cm[-2336] = ' ';
        cm[-5168] = '0';
        cm[-5425] = '1';
        cm[-5682] = '2';
        cm[-5939] = '3';
        cm[-6196] = '4';
        cm[-6453] = '5';
        cm[-6710] = '6';
        cm[-6967] = '7';
        cm[-7224] = '8';
        cm[-7481] = '9';
        cm[-7745] = 'a';
        cm[-8002] = 'b';
        cm[-8259] = 'c';
        cm[-8516] = 'd';
        cm[-8773] = 'e';
        cm[-9030] = 'f';
        cm[-9287] = 'g';
        cm[-9544] = 'h';
        cm[-9801] = 'i';
        cm[-10058] = 'j';
        cm[-10315] = 'k';
        cm[-10572] = 'l';
        cm[-10829] = 'm';
        cm[-11086] = 'n';
        cm[-11343] = 'o';
        cm[-11600] = 'p';
        cm[-11857] = 'q';
        cm[-12114] = 'r';
        cm[-12371] = 's';
        cm[-12628] = 't';
        cm[-12885] = 'u';
        cm[-13142] = 'v';
        cm[-13399] = 'w';
        cm[-13656] = 'x';
        cm[-13913] = 'y';
        cm[-14170] = 'z';
        cm[-34234] = ';';
        cm[-34491] = '=';
        cm[-34748] = ',';
        cm[-35005] = '-';
        cm[-35262] = '.';
        cm[-35519] = '/';
        cm[-35776] = '`';
        cm[-36571] = '[';
        cm[-36828] = '\\';
        cm[-37085] = ']';
        cm[-37342] = '\'';

        cm[2336] = ' ';
        cm[5168] = ')';
        cm[5425] = '!';
        cm[5682] = '@';
        cm[5939] = '#';
        cm[6196] = '$';
        cm[6453] = '%';
        cm[6710] = '^';
        cm[6967] = '&';
        cm[7224] = '*';
        cm[7481] = '(';
        cm[7745] = 'A';
        cm[8002] = 'B';
        cm[8259] = 'C';
        cm[8516] = 'D';
        cm[8773] = 'E';
        cm[9030] = 'F';
        cm[9287] = 'G';
        cm[9544] = 'H';
        cm[9801] = 'I';
        cm[10058] = 'J';
        cm[10315] = 'K';
        cm[10572] = 'L';
        cm[10829] = 'M';
        cm[11086] = 'N';
        cm[11343] = 'O';
        cm[11600] = 'P';
        cm[11857] = 'Q';
        cm[12114] = 'R';
        cm[12371] = 'S';
        cm[12628] = 'T';
        cm[12885] = 'U';
        cm[13142] = 'V';
        cm[13399] = 'W';
        cm[13656] = 'X';
        cm[13913] = 'Y';
        cm[14170] = 'Z';
        cm[34234] = ':';
        cm[34491] = '+';
        cm[34748] = '<';
        cm[35005] = '_';
        cm[35262] = '>';
        cm[35519] = '?';
        cm[35776] = '~';
        cm[36571] = '{';
        cm[36828] = '|';
        cm[37085] = '}';
        cm[37342] = '"';

        // numpad
        cm[-17504] = '0';
        // The keypad entries have only negative keys, so with Shift held a keypad key finds no
        // entry and produces no character.
        cm[-17761] = '1';
        cm[-18018] = '2';
        cm[-18275] = '3';
        cm[-18532] = '4';
        cm[-18789] = '5';
        cm[-19046] = '6';
        cm[-19303] = '7';
        cm[-19560] = '8';
        cm[-19817] = '9';
        cm[-20331] = '+';
        cm[-20589] = '-';
        cm[-21103] = '/';
        cm[-20074] = '*';
        cm[-20846] = '.';
      }
      return _charMap;
    }

    internal static C1KeyEventArgs GetKeyArgs(char c)
    {
      // Returns the first entry whose character matches. A character listed under several keys,
      // such as '0', resolves by the Dictionary's enumeration order, and an unmatched character
      // gives default args. Math.Abs drops the sign, so the Shift state does not reach the result.
      foreach (var item in GetCharacterMap())
      {
        if (item.Value == c)
        {
          // Unpacks the lookup key: the high bits give the key value and the low byte gives the
          // platform key code, reversing the packing in GetKeyString. The group shift applied
          // there is added back.
          return new C1KeyEventArgs { Key = RestoreKey(Math.Abs(item.Key) >> 8), PlatformKeyCode = Math.Abs(item.Key) & 0x0FF };
        }
      }
      return new C1KeyEventArgs();
    }

    /// <summary>
    /// Undoes the range offsets that GetKeyString applies, testing the rebased range starts from
    /// the highest down; value 9 turns back into Space.
    /// </summary>
    private static Key RestoreKey(int value)
    {
      if (value >= (int)Key.Subtract - 7)
      {
        return (Key)(value + 7);
      }
      if (value >= (int)Key.NumPad0 - 6)
      {
        return (Key)(value + 6);
      }
      if (value >= (int)Key.D0 - 14)
      {
        return (Key)(value + 14);
      }
      if (value == 9)
      {
        return Key.Space;
      }
      return (Key)value;
    }
  }
}
