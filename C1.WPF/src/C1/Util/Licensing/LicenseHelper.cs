using System;
using System.ComponentModel;

using GrapeCity.Common.Resources;

namespace C1.Util.Licensing
{
    /// <summary>
    /// The license check that the controls run when they are created.
    /// </summary>
    internal static class LicenseHelper
    {
        /// <summary>
        /// Checks the license for <paramref name="type"/>; when none is found the license notice
        /// is shown, once per product and process.
        /// </summary>
        public static void License(Type type, object instance)
        {
            ProviderInfoWPF.Validate(type, instance, true, true);
        }
    }

    /// <summary>
    /// License provider for <see cref="LicenseManager"/> checks of T: it grants a license only when
    /// the license check passes, which needs a key this program does not have.
    /// </summary>
    internal class FlexibleProductLicenseProvider<T> : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (ProviderInfoWPF.Validate(typeof(T), instance, false, true))
                return new ProductLicense(ProviderInfoWPF.GetSavedKey(typeof(T)));
            if (allowExceptions)
                throw new LicenseException(type, instance, LicenseResource.ResourceManager.GetString("Exception_LicenseNotExist", LicenseResource.Culture));
            return null;
        }

        private sealed class ProductLicense : License
        {
            private readonly string _key;

            public ProductLicense(string key)
            {
                _key = key;
            }

            public override string LicenseKey
            {
                get { return _key; }
            }

            public override void Dispose()
            {
            }
        }
    }
}
