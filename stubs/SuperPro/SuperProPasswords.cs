// Stand-in for the SuperPro dongle's access passwords (the developer ID and the write/overwrite
// passwords of the maker's keys), which belong to the device and cannot be had here. The
// passwords are all 0: they open no key, and the stand-in driver (Superpro.cs) finds none.
public class SuperProPasswords
{
	public ushort DeveloperID { get; protected set; }
	public ushort WritePassword { get; protected set; }
	public ushort OverwritePassword1 { get; protected set; }
	public ushort OverwritePassword2 { get; protected set; }
}

// The maker's key set that 011 License asks for; without the device its passwords are unknown.
public class SuperProPasswordsSGS01405 : SuperProPasswords
{
}
