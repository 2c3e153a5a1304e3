/*
 * Bit masks for single bits, the lower seven, and all eight.
 */
using System;

[Flags]
internal enum BitFlags
{
	Bit0 = 1,
	Bit1 = 2,
	Bit2 = 4,
	Bit3 = 8,
	Bit4 = 0x10,
	Bit5 = 0x20,
	Bit6 = 0x40,
	Bit7 = 0x80,
	LowerSevenBits = Bit0 | Bit1 | Bit2 | Bit3 | Bit4 | Bit5 | Bit6,
	AllBits = 0xFF
}
