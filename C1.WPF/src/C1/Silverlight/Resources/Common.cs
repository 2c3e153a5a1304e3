/*
 * Resource lookups for class R go through a stateless accessor that forwards each request to
 * C1Localizer, using R's name and assembly.
 */
using System.Globalization;
using System.Reflection;
using C1.WPF.Localization;

#nullable disable


namespace C1.Silverlight.Resources
{
	public class Common<R> where R : Common<R>, new()
	{
		public static ResourceAccessor ResourceManager { get { return default(ResourceAccessor); } }
		public struct ResourceAccessor
		{
			public string GetString(string name, CultureInfo culture)
			{
				var asm = typeof(R).Assembly;
				// Underscores in R's name become dots, so a class named A_B looks up strings under
				// "A.B".
				return C1Localizer.GetString(typeof(R).Name.Replace('_', '.'), name, string.Empty, culture, asm);
			}
		}
	}
}
