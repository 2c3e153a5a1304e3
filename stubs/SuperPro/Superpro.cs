// Stand-in for the Sentinel SuperPro dongle's .NET interface (the driver class "Superpro"), a
// device and vendor library that cannot be had here. It behaves as a driver with no key attached:
// packet set-up succeeds, every unit search and key access answers "unit not found". It holds no
// key data and never reports a key.
using System;

public class Superpro : IDisposable
{
	// The stand-in's own status values: 0 is success, any other value a failure (HardwareKey
	// takes 72 from a unit search as "found", so it is not used).
	public const ushort SP_SUCCESS = 0;
	public const ushort SP_UNIT_NOT_FOUND = 3;
	public const ushort SPRO_APIPACKET_SIZE = 1028;

	private bool formatted;
	private bool initialized;

	public ushort RNBOsproFormatPacket(ushort packetSize)
	{
		formatted = packetSize > 0;
		return formatted ? SP_SUCCESS : SP_UNIT_NOT_FOUND;
	}

	public ushort RNBOsproInitialize()
	{
		initialized = formatted;
		return initialized ? SP_SUCCESS : SP_UNIT_NOT_FOUND;
	}

	public ushort RNBOsproSetContactServer(string serverName)
	{
		return initialized ? SP_SUCCESS : SP_UNIT_NOT_FOUND;
	}

	public ushort RNBOsproCheckTerminalService(ushort flag)
	{
		return initialized ? SP_SUCCESS : SP_UNIT_NOT_FOUND;
	}

	// No key is attached, so no unit is ever found.
	public ushort RNBOsproFindFirstUnit(ushort developerID)
	{
		return SP_UNIT_NOT_FOUND;
	}

	public ushort RNBOsproFindNextUnit()
	{
		return SP_UNIT_NOT_FOUND;
	}

	public ushort RNBOsproRead(ushort address, ref ushort data)
	{
		return SP_UNIT_NOT_FOUND;
	}

	public ushort RNBOsproExtendedRead(ushort address, ref ushort data, ref byte accessCode)
	{
		return SP_UNIT_NOT_FOUND;
	}

	public ushort RNBOsproWrite(ushort writePassword, ushort address, ref ushort data, ref byte accessCode)
	{
		return SP_UNIT_NOT_FOUND;
	}

	public ushort RNBOsproOverwrite(ushort writePassword, ushort overwritePassword1, ushort overwritePassword2, ushort address, ref ushort data, ref byte accessCode)
	{
		return SP_UNIT_NOT_FOUND;
	}

	public ushort RNBOsproReleaseLicense(ushort licenseSize, ref ushort status)
	{
		status = SP_SUCCESS;
		return SP_SUCCESS;
	}

	public void Dispose()
	{
		formatted = false;
		initialized = false;
	}
}
