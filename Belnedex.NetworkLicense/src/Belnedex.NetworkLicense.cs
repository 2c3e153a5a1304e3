/*
 * Holds the settings a license client needs to reach an activation server: server root, product
 * key, app number, version, department and person names, install and activate codes, and proxy
 * options. The constructor sets the root so it always ends in a slash, or uses a built-in default
 * root when an empty one is given. Each Url method then adds a fixed script name to that root.
 * Proxy settings live in a nested options object whose values all start false or empty.
 */
using System.Runtime.CompilerServices;
using Belnedex.NetworkLicense;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;
using Microsoft.VisualBasic;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.MyServices;
namespace Belnedex.NetworkLicense
{
	public class ProductManageArgs
	{
		private const string registerCgi = "Registration.cgi";

		private const string activateCgi = "Activation.cgi";

		private const string testCgi = "ConnCheck.cgi";

		private const string cashCgi = "GetNotValue.cgi";

		private const string trialProductCgi = "TrialProduct.cgi";

		/// <summary>
		/// Root used when the constructor gets an empty serverRootDir; the constructor writes the
		/// same text directly instead of reading this constant.
		/// </summary>
		private const string defaultUriRoot = "https://www.license-vendor.example/activation/type3/";

		protected string _productKey;

		protected string _serverRootDir;

		private int _AppNumber;

		private string _Version;

		private string _DepartmentName;

		private string _PersonName;

		private string _InstallCode;

		private string _ActivateCode;

		private ProductManageArgs.ProxyOptionAgrs _ProxyOption;

		public string ServerRootDir
		{
			get
			{
				return _serverRootDir;
			}
		}

		public string ProductKey
		{
			get
			{
				return _productKey;
			}
		}

		public int AppNumber
		{
			get
			{
				return _AppNumber;
			}
			set
			{
				_AppNumber = value;
			}
		}

		public string Version
		{
			get
			{
				return _Version;
			}
			set
			{
				_Version = value;
			}
		}

		public string DepartmentName
		{
			get
			{
				return _DepartmentName;
			}
			set
			{
				_DepartmentName = value;
			}
		}

		public string PersonName
		{
			get
			{
				return _PersonName;
			}
			set
			{
				_PersonName = value;
			}
		}

		public string InstallCode
		{
			get
			{
				return _InstallCode;
			}
			set
			{
				_InstallCode = value;
			}
		}

		public string ActivateCode
		{
			get
			{
				return _ActivateCode;
			}
			set
			{
				_ActivateCode = value;
			}
		}

		public ProductManageArgs.ProxyOptionAgrs ProxyOption
		{
			get
			{
				return _ProxyOption;
			}
			set
			{
				_ProxyOption = value;
			}
		}

		/// <summary>
		/// serverRootDir and version must not be null, since the code reads serverRootDir.Length
		/// and calls version.ToString(). A null install or activate code is stored as an empty
		/// string.
		/// </summary>
		public ProductManageArgs(string serverRootDir, string productKey, int appNumber, System.Version version, string department, string person, string installCode = "", string activateCode = "")
		{
			_productKey = "";
			_serverRootDir = "";
			AppNumber = 0;
			Version = null;
			DepartmentName = "";
			PersonName = "";
			InstallCode = "";
			ActivateCode = "";
			ProxyOption = new ProductManageArgs.ProxyOptionAgrs();
			if (serverRootDir.Length > 0)
			{
				// Binary comparison of the last character, so "srv/lic" becomes "srv/lic/" while
				// "srv/lic/" is left unchanged. Every Url method can then append a script name
				// without a doubled or missing separator.
				if (Operators.CompareString(Strings.Right(serverRootDir, 1), "/", false) != 0)
				{
					serverRootDir += "/";
				}
			}
			else
			{
				// An empty root falls back to the default root.
				serverRootDir = "https://www.license-vendor.example/activation/type3/";
			}
			_serverRootDir = serverRootDir;
			_productKey = productKey;
			AppNumber = appNumber;
			// Only the string form of the version is kept.
			Version = version.ToString();
			DepartmentName = department;
			PersonName = person;
			// The ?? only matters when a caller passes null explicitly, because the parameter
			// defaults are already empty strings.
			InstallCode = installCode ?? "";
			ActivateCode = activateCode ?? "";
		}

		/// <summary>
		/// ServerRootDir has no setter, so every endpoint built from it is fixed once the object is
		/// constructed.
		/// </summary>
		public string RegisterUrl()
		{
			return ServerRootDir + "Registration.cgi";
		}

		public string ActivateUrl()
		{
			return ServerRootDir + "Activation.cgi";
		}

		public string TestUrl()
		{
			return ServerRootDir + "ConnCheck.cgi";
		}

		public string CashUrl()
		{
			return ServerRootDir + "GetNotValue.cgi";
		}

		public string TrialProductUrl()
		{
			return ServerRootDir + "TrialProduct.cgi";
		}

		/// <summary>
		/// Proxy settings carried with the args. A new ProductManageArgs always starts with a fresh
		/// instance of this class.
		/// </summary>
		public class ProxyOptionAgrs
		{
			private bool _ProxyUse;

			private bool _ProxyFromSystemProperty;

			private string _ProxyAddress;

			private string _ProxyUserID;

			private string _ProxyUserPassWord;

			private bool _ExpectContinueFalse;

			public bool ProxyUse
			{
				get
				{
					return _ProxyUse;
				}
				set
				{
					_ProxyUse = value;
				}
			}

			public bool ProxyFromSystemProperty
			{
				get
				{
					return _ProxyFromSystemProperty;
				}
				set
				{
					_ProxyFromSystemProperty = value;
				}
			}

			public string ProxyAddress
			{
				get
				{
					return _ProxyAddress;
				}
				set
				{
					_ProxyAddress = value;
				}
			}

			public string ProxyUserID
			{
				get
				{
					return _ProxyUserID;
				}
				set
				{
					_ProxyUserID = value;
				}
			}

			public string ProxyUserPassWord
			{
				get
				{
					return _ProxyUserPassWord;
				}
				set
				{
					_ProxyUserPassWord = value;
				}
			}

			public bool ExpectContinueFalse
			{
				get
				{
					return _ExpectContinueFalse;
				}
				set
				{
					_ExpectContinueFalse = value;
				}
			}

			/// <summary>
			/// Every value starts as false or an empty string, so a caller must set ProxyUse and
			/// the related fields before proxy details are present.
			/// </summary>
			public ProxyOptionAgrs()
			{
				ProxyUse = false;
				ProxyFromSystemProperty = false;
				ProxyAddress = "";
				ProxyUserID = "";
				ProxyUserPassWord = "";
				ExpectContinueFalse = false;
			}
		}
	}
}
