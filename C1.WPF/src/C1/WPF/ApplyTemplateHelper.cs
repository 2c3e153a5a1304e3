using System.Globalization;

namespace C1.WPF
{
    /// <summary>
	/// Helper class for checking the type of the Element.
	/// </summary>
    internal static class ApplyTemplateHelper
	{
		/// <summary>
        /// Verifies the specific type of the element.
		/// </summary>
		/// <param name="type">The type expected.</param>
		/// <param name="childType">The child type.</param>
		/// <param name="childName">The child name.</param>
		/// <param name="child">The child element</param>
		/// <param name="required">if set to <c>true</c> [required].</param>
		/// <param name="errors">The errors.</param>
        internal static void VerifyTemplateChild(System.Type type, string childType
            , string childName, object child, bool required, ref string errors)
        {
            // A missing optional part adds no error. A missing required part adds a line that
            // starts with a newline, but a type mismatch adds none.
            if (child == null)
            {
                if (required)
                {
                    errors +=
                        string.Format(CultureInfo.InvariantCulture, "\nThe {0} {1} is null!", childType, childName);
                }
                return;
            }
            if (!type.IsInstanceOfType(child))
            {
                errors +=
                    string.Format(CultureInfo.InvariantCulture, "The {0} {1} isn't an instance of {2}!", childType,
                                  childName, type.Name);
            }
        }
	}
}
