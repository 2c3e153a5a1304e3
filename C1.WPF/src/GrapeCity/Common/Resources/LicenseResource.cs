/*
 * Supplies the localized strings and icon streams for the license dialog and message box, all read
 * through one lazily created ResourceManager and an optional culture. Callers pass a license
 * status and whether the product is licensed. The unlicensed branch picks keys prefixed Design and
 * the licensed branch keys prefixed Run. The chosen key's format string is filled with the product
 * name, line breaks or remaining days. GetBodyText also reports, through an out parameter, which
 * web link should go with its text, and GetWebLinkText turns that kind into link text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security;
using System.Text;

namespace GrapeCity.Common.Resources
{
	internal static class LicenseResource
	{
		/// <summary>
		/// Culture passed to every resource lookup. While it is null, ResourceManager falls back to
		/// the current UI culture.
		/// </summary>
		private static CultureInfo culture;
		/// <summary>
		/// Created on the first read of ResourceManager, unless the setter has already supplied an
		/// instance.
		/// </summary>
		private static ResourceManager resourceManager;

		/// <summary>
		/// Resource keys. Header and body keys prefixed Design serve the unlicensed branches and
		/// those prefixed Run the licensed ones. The RunBodyDetail keys feed GetBodyDetail whatever
		/// the status.
		/// </summary>
		private const string DialogTextKey = "DialogText";
		private const string OkButtonTextKey = "OKButtonText";
		private const string AboutButtonTextKey = "AboutButtonText";
		private const string DesignNotExistHeaderKey = "DesignNotExistHeader";
		private const string DesignNotExistBodyKey = "DesignNotExistBody";
		private const string DesignInvalidHeaderKey = "DesignInvalidHeader";
		private const string DesignInvalidBodyKey = "DesignInvalidBody";
		private const string DesignTrialNotExpiredHeaderKey = "DesignTrialNotExpiredHeader";
		private const string DesignTrialNotExpiredBodyFaqKey = "DesignTrialNotExpiredBodyFAQ";
		private const string DesignTrialNotExpiredBodyActivationKey = "DesignTrialNotExpiredBodyActivation";
		private const string DesignTrialNotExpiredBodyShopKey = "DesignTrialNotExpiredBodyShop";
		private const string DesignTrialExpiredHeaderKey = "DesignTrialExpiredHeader";
		private const string DesignTrialExpiredBodyKey = "DesignTrialExpiredBody";
		private const string DesignProductExpiredHeaderKey = "DesignProductExpiredHeader";
		private const string DesignProductExpiredBodyKey = "DesignProductExpiredBody";
		private const string DesignProductActivatedHeaderKey = "DesignProductActivatedHeader";
		private const string DesignProductActivatedBodyKey = "DesignProductActivatedBody";
		private const string DesignLinkRunActivateToolKey = "DesignLinkRunActivateTool";
		private const string DesignLinkFaqKey = "DesignLinkFAQ";
		private const string DesignLinkActivationKey = "DesignLinkActivation";
		private const string DesignLinkShopKey = "DesignLinkShop";
		private const string DesignLinkHowToActivateKey = "DesignLinkHowToActivate";
		private const string DesignLinkLicenseRenewalKey = "DesignLinkLicenseRenewal";
		private const string RunNotExistHeaderKey = "RunNotExistHeader";
		private const string RunNotExistBodyKey = "RunNotExistBody";
		private const string RunInvalidHeaderKey = "RunInvalidHeader";
		private const string RunInvalidBodyKey = "RunInvalidBody";
		private const string RunTrialNotExpiredHeaderKey = "RunTrialNotExpiredHeader";
		private const string RunTrialNotExpiredBodyKey = "RunTrialNotExpiredBody";
		private const string RunTrialExpiredHeaderKey = "RunTrialExpiredHeader";
		private const string RunTrialExpiredBodyKey = "RunTrialExpiredBody";
		private const string RunProductExpiredHeaderKey = "RunProductExpiredHeader";
		private const string RunProductExpiredBodyKey = "RunProductExpiredBody";
		private const string RunProductActivatedHeaderKey = "RunProductActivatedHeader";
		private const string RunProductActivatedBodyKey = "RunProductActivatedBody";
		private const string RunBodyDetailHeaderKey = "RunBodyDetailHeader";
		private const string RunBodyDetailAssemblyKey = "RunBodyDetailAssembly";
		private const string RunBodyDetailAssemblyVersionKey = "RunBodyDetailAssemblyVersion";
		private const string RunBodyDetailBuildDateKey = "RunBodyDetailBuildDate";
		private const string RunBodyDetailBuildMachineKey = "RunBodyDetailBuildMachine";
		private const string RunBodyDetailProductKeyKey = "RunBodyDetailProductKey";
		private const string ErrorCodeMessageKey = "ErrorCodeMessage";
		private const string ExceptionNoLicenseKey = "Exception_NoLicense";
		private const string ExceptionLicenseNotExistKey = "Exception_LicenseNotExist";
		private const string ExceptionLicenseInvalidKey = "Exception_LicenseInvalid";
		private const string ExceptionLicenseExpiredKey = "Exception_LicenseExpired";

		internal static ResourceManager ResourceManager
		{
			get
			{
				// The Type-based constructor takes its base name from this type's full name, so
				// the resources must be embedded under that name in this assembly.
				if (resourceManager == null)
				{
					resourceManager = new ResourceManager(typeof(LicenseResource));
				}
				return resourceManager;
			}
			set
			{
				// Replacement happens only when no manager exists yet or the new base name
				// differs, compared case-insensitively. Assigning a manager with the same base
				// name keeps the existing instance.
				if (resourceManager == null || string.Compare(resourceManager.BaseName, value.BaseName, true) != 0)
				{
					resourceManager = value;
				}
			}
		}

		internal static CultureInfo Culture
		{
			get { return culture; }
			set { culture = value; }
		}

		internal static Stream ErrorIcon
		{
			// Icon resources are fetched as objects and cast to Stream. WpfLicenseDialog decodes
			// these streams into bitmaps.
			get { return (Stream)ResourceManager.GetObject("error", culture); }
		}

		internal static Stream InfoIcon
		{
			get { return (Stream)ResourceManager.GetObject("info", culture); }
		}

		internal static Stream WarningIcon
		{
			get { return (Stream)ResourceManager.GetObject("warning", culture); }
		}

		internal static Stream LogomarkIcon
		{
			get { return (Stream)ResourceManager.GetObject("C1_Logomark", culture); }
		}

		private static string GetString(string key)
		{
			return ResourceManager.GetString(key, Culture);
		}

		/// <summary>
		/// The key is looked up in Culture, but the placeholders are formatted with CurrentCulture,
		/// so numbers such as remaining days follow the thread's culture.
		/// </summary>
		private static string GetString(string key, params object[] args)
		{
			var format = ResourceManager.GetString(key, Culture);
			return string.Format(CultureInfo.CurrentCulture, format, args);
		}

		/// <summary>
		/// Maps a status to a severity. An activated product or a running trial is Info, and either
		/// expiry is Warning. Every other status, including NotExist and Valid, is Error.
		/// </summary>
		public static NotificationLevel GetNotificationLevel(LicenseStatus status)
		{
			switch (status)
			{
				case LicenseStatus.ProductActivated:
				case LicenseStatus.TrialNotExpired:
					return NotificationLevel.Info;
				case LicenseStatus.ProductExpired:
				case LicenseStatus.TrialExpired:
					return NotificationLevel.Warning;
				default:
					return NotificationLevel.Error;
			}
		}

		public static string GetDialogTitle()
		{
			return GetString(DialogTextKey);
		}

		public static string GetOkButtonText()
		{
			return GetString(OkButtonTextKey);
		}

		public static string GetAboutButtonText()
		{
			// '&' is the default access-key marker. WpfLicenseDialog passes '_' instead, because
			// WPF AccessText marks its access key with an underscore.
			return GetAboutButtonText('&');
		}

		public static string GetAboutButtonText(char accessKey)
		{
			return GetString(AboutButtonTextKey, accessKey);
		}

		public static string GetBodyDetailHeader()
		{
			return GetString(RunBodyDetailHeaderKey);
		}

		public static string GetHeaderText(LicensedProduct product, bool isLicensed, LicenseStatus status, int remainingDays)
		{
			// Uses Environment.NewLine for every line-break argument.
			return GetHeaderText(product, isLicensed, status, remainingDays, Environment.NewLine);
		}

		public static string GetHeaderText(LicensedProduct product, bool isLicensed, LicenseStatus status, int remainingDays, string newLine)
		{
			// Unlicensed branch, using Design keys. The argument list differs per key, so each
			// resource string must use exactly the placeholders passed here. For example, the
			// trial-not-expired header gets the product name as {0}, newLine as {1} and remaining
			// days as {2}.
			if (!isLicensed)
			{
				switch (status)
				{
					case LicenseStatus.NotExist:
						return GetString(DesignNotExistHeaderKey, product.ProductName, newLine);
					case LicenseStatus.TrialExpired:
						return GetString(DesignTrialExpiredHeaderKey, product.ProductName, newLine);
					case LicenseStatus.TrialNotExpired:
						return GetString(DesignTrialNotExpiredHeaderKey, product.ProductName, newLine, remainingDays);
					case LicenseStatus.ProductExpired:
						return GetString(DesignProductExpiredHeaderKey, product.ProductName);
					case LicenseStatus.ProductActivated:
						return GetString(DesignProductActivatedHeaderKey, product.ProductName);
					default:
						return GetString(DesignInvalidHeaderKey, product.ProductName, newLine);
				}
			}

			// Licensed branch, using Run keys. The two trial headers omit the product name, so
			// newLine is {0} in those strings.
			switch (status)
			{
				case LicenseStatus.NotExist:
					return GetString(RunNotExistHeaderKey, product.ProductName, newLine);
				case LicenseStatus.TrialExpired:
					return GetString(RunTrialExpiredHeaderKey, newLine);
				case LicenseStatus.TrialNotExpired:
					return GetString(RunTrialNotExpiredHeaderKey, newLine, remainingDays);
				case LicenseStatus.ProductExpired:
					return GetString(RunProductExpiredHeaderKey, product.ProductName);
				case LicenseStatus.ProductActivated:
					return GetString(RunProductActivatedHeaderKey, product.ProductName);
				default:
					return GetString(RunInvalidHeaderKey, product.ProductName, newLine);
			}
		}

		public static string GetBodyText(LicensedProduct product, bool isLicensed, LicenseStatus status, int remainingDays, out HelpLinkKind link)
		{
			return GetBodyText(product, isLicensed, status, remainingDays, Environment.NewLine, out link);
		}

		public static string GetBodyText(LicensedProduct product, bool isLicensed, LicenseStatus status, int remainingDays, string newLine, out HelpLinkKind link)
		{
			// Starts as None, so any case that sets no link reports None.
			link = HelpLinkKind.None;
			if (!isLicensed)
			{
				switch (status)
				{
					case LicenseStatus.NotExist:
						return GetString(DesignNotExistBodyKey);
					case LicenseStatus.TrialExpired:
						link = HelpLinkKind.Shop;
						// Three newLine arguments fill the line breaks in the expired-trial body.
						return GetString(DesignTrialExpiredBodyKey, newLine, newLine, newLine);
					case LicenseStatus.TrialNotExpired:
						// With more than three days left, the FAQ or activation text is picked at
						// random. At three or fewer days the shop text is always used; for
						// example, remainingDays 3 goes straight to the shop branch.
						if (remainingDays > 3)
						{
							// The generator is seeded from the current second, and Next(0, 2)
							// returns 0 or 1, so 0 selects FAQ and 1 selects activation.
							switch (new Random(DateTime.Now.Second).Next(0, 2))
							{
								case 0:
									link = HelpLinkKind.Faq;
									return GetString(DesignTrialNotExpiredBodyFaqKey);
								default:
									link = HelpLinkKind.Activation;
									return GetString(DesignTrialNotExpiredBodyActivationKey);
							}
						}
						link = HelpLinkKind.Shop;
						return GetString(DesignTrialNotExpiredBodyShopKey);
					case LicenseStatus.ProductExpired:
						link = HelpLinkKind.Activation;
						return GetString(DesignProductExpiredBodyKey);
					case LicenseStatus.ProductActivated:
						return GetString(DesignProductActivatedBodyKey, product.ProductName);
					default:
						return GetString(DesignInvalidBodyKey);
				}
			}

			// The licensed branch never sets a link, so link stays None.
			switch (status)
			{
				case LicenseStatus.NotExist:
					return GetString(RunNotExistBodyKey, product.ProductName);
				case LicenseStatus.TrialExpired:
					return GetString(RunTrialExpiredBodyKey, product.ProductName);
				case LicenseStatus.TrialNotExpired:
					return GetString(RunTrialNotExpiredBodyKey, product.ProductName);
				case LicenseStatus.ProductExpired:
					return GetString(RunProductExpiredBodyKey);
				case LicenseStatus.ProductActivated:
					return GetString(RunProductActivatedBodyKey, product.ProductName);
				default:
					return GetString(RunInvalidBodyKey, product.ProductName);
			}
		}

		public static string GetActivateLinkText()
		{
			return GetString(DesignLinkRunActivateToolKey);
		}

		/// <summary>
		/// Precondition: link must be Faq, Activation or Shop. None throws
		/// InvalidOperationException, so callers check for None first.
		/// </summary>
		public static string GetWebLinkText(HelpLinkKind link)
		{
			switch (link)
			{
				case HelpLinkKind.Faq:
					return GetString(DesignLinkFaqKey);
				case HelpLinkKind.Activation:
					return GetString(DesignLinkActivationKey);
				case HelpLinkKind.Shop:
					return GetString(DesignLinkShopKey);
				default:
					throw new InvalidOperationException();
			}
		}

		public static string GetBodyDetail(LicensedProduct product, bool isLicensed, LicenseStatus status, DateTime? buildDate, string buildMachine, string productKey)
		{
			return GetBodyDetail(product, isLicensed, status, buildDate, buildMachine, productKey, Environment.NewLine);
		}

		/// <summary>
		/// Builds a multi-line detail block. The assembly name and version always appear, each
		/// followed by newLine.
		/// </summary>
		public static string GetBodyDetail(LicensedProduct product, bool isLicensed, LicenseStatus status, DateTime? buildDate, string buildMachine, string productKey, string newLine)
		{
			var builder = new StringBuilder();
			builder.Append(GetString(RunBodyDetailAssemblyKey, GetAssemblyName(product.GetType().Assembly)));
			builder.Append(newLine);
			builder.Append(GetString(RunBodyDetailAssemblyVersionKey, product.AssemblyVersion));
			builder.Append(newLine);
			// Build machine, build date and product key lines are added only when the status is
			// neither NotExist nor Valid.
			if (status != LicenseStatus.NotExist && status != LicenseStatus.Valid)
			{
				if (!string.IsNullOrEmpty(buildMachine))
				{
					builder.Append(GetString(RunBodyDetailBuildMachineKey, buildMachine));
					builder.Append(newLine);
				}
				// A DateTime.MinValue date is treated like a missing date. A present date is
				// written with the fixed yyyy-MM-dd pattern in the invariant culture, regardless
				// of Culture.
				if (buildDate.HasValue && buildDate.Value != DateTime.MinValue)
				{
					builder.Append(GetString(RunBodyDetailBuildDateKey, buildDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
					builder.Append(newLine);
				}
				// The product key line appears only for the two trial statuses and
				// ProductActivated, grouped by FormatProductKey. It is the one line written
				// without a trailing newLine.
				if (status == LicenseStatus.TrialNotExpired || status == LicenseStatus.TrialExpired || status == LicenseStatus.ProductActivated)
				{
					if (!string.IsNullOrEmpty(productKey))
					{
						builder.Append(GetString(RunBodyDetailProductKeyKey, FormatProductKey(productKey)));
					}
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Prefers the AssemblyFileVersion attribute and otherwise falls back to the assembly
		/// name's version. Returns an empty string for a null assembly or when a SecurityException
		/// is caught.
		/// </summary>
		internal static string GetAssemblyVersion(Assembly assembly)
		{
			if (assembly != null)
			{
				var attributes = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);
				if (attributes.Length != 0)
				{
					var attribute = attributes[0] as AssemblyFileVersionAttribute;
					if (attribute != null)
					{
						return attribute.Version;
					}
				}
				try
				{
					return assembly.GetName().Version.ToString();
				}
				catch (SecurityException)
				{
				}
			}
			return string.Empty;
		}

		internal static string GetAssemblyName(Assembly assembly)
		{
			// Keeps the text before the first comma of the full name; for example, "Sample.Lib,
			// Culture=neutral" gives "Sample.Lib".
			return assembly.FullName.Split(',')[0];
		}

		/// <summary>
		/// Splits the key into groups of four characters joined by hyphens, with a shorter final
		/// group; for example, "ABCDEFGHIJ" becomes "ABCD-EFGH-IJ". Null or empty input yields an
		/// empty string.
		/// </summary>
		internal static string FormatProductKey(string productKey)
		{
			if (string.IsNullOrEmpty(productKey))
			{
				return string.Empty;
			}
			var groups = new List<string>();
			for (int index = 0; index < productKey.Length; index += 4)
			{
				groups.Add(productKey.Substring(index, Math.Min(4, productKey.Length - index)));
			}
			return string.Join("-", groups);
		}

		public static string GetErrorCodeMessage(int errorCode)
		{
			// The code is "01-" followed by errorCode padded to at least three digits. For
			// example, 7 gives "01-007", and 1234 gives "01-1234" because D3 sets only a minimum
			// width.
			return GetString(ErrorCodeMessageKey, string.Format(CultureInfo.InvariantCulture, "{0:D2}-{1:D3}", 1, errorCode));
		}
	}
}
