using System.ComponentModel;

namespace C1.WPF.Extended
{
    /// <summary>
    /// Represents an editor for a property.
    /// </summary>
    public interface ITypeEditorControl
    {
        /// <summary>
        /// Decides from the property's type whether this editor can show that property.
        /// </summary>
        bool Supports(PropertyAttribute Property);

        void Attach(PropertyAttribute property);

        void Detach(PropertyAttribute property);

        /// <summary>
        /// Returns a fresh instance, so each property gets its own editor and binding.
        /// </summary>
        ITypeEditorControl Create();

        event PropertyChangedEventHandler ValueChanged;
    }

    /// <summary>
    /// Represents an editor that can edit a group of properties.
    /// </summary>
    public interface ITypeMutipleEditorControl : ITypeEditorControl
    {
        /// <summary>
        /// Binds one editor to every property in the group so they are edited together.
        /// </summary>
        void Attach(PropertyGroup group);

        /// <summary>
        /// Called to show a neutral value when grouped properties do not share one.
        /// </summary>
        void SetDefaultValue();
    }
}
