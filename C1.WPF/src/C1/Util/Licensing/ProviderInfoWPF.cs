using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

using GrapeCity.Common.Resources;

namespace C1.Util.Licensing
{
    /// <summary>
    /// The license check of the controls. It looks for the license key saved for the control type
    /// in the application (the compiled licenses resource of the entry assembly). This program
    /// ships no key and no key verifier, so no check passes: the check then shows the license
    /// notice once per product assembly and process, and the control goes on working.
    /// </summary>
    internal static class ProviderInfoWPF
    {
        private static readonly Dictionary<Assembly, RuntimeLicense> _licenses = new Dictionary<Assembly, RuntimeLicense>();

        /// <summary>
        /// Checks the license for <paramref name="type"/> and returns whether it is licensed.
        /// </summary>
        /// <param name="type">The control type being checked.</param>
        /// <param name="instance">The control instance, the owner of a notice.</param>
        /// <param name="showNotice">Whether an unlicensed check shows the license notice.</param>
        /// <param name="oncePerProcess">Whether the result for the type's assembly is kept for the
        /// rest of the process (and the notice shown only once); otherwise the check runs anew.</param>
        public static bool Validate(Type type, object instance, bool showNotice, bool oncePerProcess)
        {
            if (type == null) throw new ArgumentNullException("type");
            RuntimeLicense license;
            lock (_licenses)
            {
                if (!oncePerProcess || !_licenses.TryGetValue(type.Assembly, out license))
                {
                    license = RuntimeLicense.Find(type);
                    if (oncePerProcess)
                        _licenses[type.Assembly] = license;
                }
            }
            if (!license.IsLicensed && showNotice)
                new LicenseNotice().Show(license, instance);
            return license.IsLicensed;
        }

        /// <summary>
        /// Returns the license key saved for <paramref name="type"/> in the running application,
        /// or null when there is none.
        /// </summary>
        internal static string GetSavedKey(Type type)
        {
            try
            {
                var context = LicenseManager.CurrentContext;
                return context != null ? context.GetSavedLicenseKey(type, null) : null;
            }
            catch (Exception)
            {
                // A missing or unreadable licenses resource means no key.
                return null;
            }
        }
    }

    /// <summary>
    /// The result of one license check.
    /// </summary>
    internal sealed class RuntimeLicense : ILicense<LicensedProduct>
    {
        private readonly LicensedProduct _product = new LicensedProduct();
        private readonly Assembly _assembly;
        private readonly LicenseStatus _status;

        private RuntimeLicense(Assembly assembly, LicenseStatus status)
        {
            _assembly = assembly;
            _product.LicensedAssembly = assembly;
            _status = status;
        }

        /// <summary>
        /// Checks <paramref name="type"/>: without a saved key the status is NotExist; a saved
        /// key cannot be verified here (no verifier ships), so it counts as an invalid license.
        /// </summary>
        public static RuntimeLicense Find(Type type)
        {
            var key = ProviderInfoWPF.GetSavedKey(type);
            return new RuntimeLicense(type.Assembly, string.IsNullOrEmpty(key) ? LicenseStatus.NotExist : LicenseStatus.Valid);
        }

        public LicensedProduct Product { get { return _product; } }
        public LicenseStatus Status { get { return _status; } }
        public string ProductCode { get { return null; } }
        public bool IsTrial { get { return false; } }
        public string AssemblyName { get { return LicenseResource.GetAssemblyName(_assembly); } }
        public string AssemblyFileVersion { get { return LicenseResource.GetAssemblyVersion(_assembly); } }
        public string ActivationCode { get { return null; } }
        public string ProductKey { get { return null; } }
        public string BuildMachine { get { return null; } }

        /// <summary>
        /// No key is verified, so no check is licensed.
        /// </summary>
        public bool IsLicensed { get { return false; } }
        public bool SkipDialog { get; set; }
        public bool IsValid { get { return IsLicensed; } }
        public DateTime BaseDate { get { return DateTime.MinValue; } }

        public int GetRemainingDays()
        {
            return 0;
        }

        public void GetStatus(out LicenseStatus status, out string message)
        {
            status = _status;
            message = LicenseResource.GetHeaderText(_product, IsLicensed, _status, GetRemainingDays());
        }
    }

    /// <summary>
    /// The license notice of the controls. This program has no About box for them.
    /// </summary>
    internal sealed class LicenseNotice : LicenseDialogHost<LicensedProduct>
    {
        protected override bool ShouldShowAboutBox()
        {
            return false;
        }

        protected override void ShowAboutBox()
        {
            // Not offered: ShouldShowAboutBox is false, so the notice shows no About button.
        }
    }
}
