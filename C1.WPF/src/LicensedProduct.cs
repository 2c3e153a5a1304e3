using System;
using System.Reflection;

using GrapeCity.Common.Resources;


#region class LicensedProduct
/// <summary>
/// The product a license is for: the licensed assembly, by default the one that declares the
/// product class. Its name comes from the assembly's product attribute, else the assembly name;
/// its version from the file version, else the assembly version.
/// </summary>
internal class LicensedProduct
{
	private Assembly _assembly;

	internal Assembly LicensedAssembly
	{
		get { return _assembly ?? GetType().Assembly; }
		set { _assembly = value; }
	}

	public virtual string ProductName
	{
		get
		{
			var assembly = LicensedAssembly;
			var attribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
			if (attribute != null && !string.IsNullOrEmpty(attribute.Product))
				return attribute.Product;
			return LicenseResource.GetAssemblyName(assembly);
		}
	}

	public virtual string AssemblyVersion
	{
		get { return LicenseResource.GetAssemblyVersion(LicensedAssembly); }
	}
}
#endregion
