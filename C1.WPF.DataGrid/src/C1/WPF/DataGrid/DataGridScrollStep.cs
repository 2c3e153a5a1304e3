using System.ComponentModel;
using System.Globalization;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Describes how the grid will move after the scroll buttons are clicked or the mouse wheel is spun.
    /// </summary>
    [TypeConverter(typeof(DataGridScrollStepConverter))]
    public struct DataGridScrollStep
    {
        /// <summary>
        /// Meaningful only for Pixel steps; a Discrete step always reports 1 through Value,
        /// whatever is stored here.
        /// </summary>
        private double _value;
        private DataGridScrollStepUnitType _stepUnitType;
        /// <summary>
        /// Shared instance returned by Discrete, so callers don't build a new Discrete step each
        /// time.
        /// </summary>
        private static DataGridScrollStep _discreteInstance;

        static DataGridScrollStep()
        {
            _discreteInstance = new DataGridScrollStep(1, DataGridScrollStepUnitType.Discrete);
        }

        /// <summary>
        /// When using this constructor it will create the DataGridScrollStep with the Pixel value.
        /// </summary>
        /// <param name="value">The value of the step.</param>
        public DataGridScrollStep(double value)
            : this(value, DataGridScrollStepUnitType.Pixel)
        {
        }

        /// <summary>
        /// This constructor allows specifying the scroll step and the unit type.
        /// </summary>
        /// <param name="value">Scroll step value.</param>
        /// <param name="type">Scroll step unit type.</param>
        public DataGridScrollStep(double value, DataGridScrollStepUnitType type)
        {
            // NaN, infinity and negatives are rejected for every unit type, including Discrete,
            // before the value is replaced by 1.
            if (double.IsNaN(value) || double.IsInfinity(value) || value < 0)
            {
                throw new System.IndexOutOfRangeException();
            }
            // A Discrete step always stores 1, so new DataGridScrollStep(7, Discrete) and Discrete
            // hold the same value.
            _value = type == DataGridScrollStepUnitType.Discrete ? 1 : value;
            _stepUnitType = type;
        }

        /// <summary>
        /// Gets a value indicating whether specified scroll step is discrete.
        /// </summary>
        public bool IsDiscrete
        {
            get { return _stepUnitType == DataGridScrollStepUnitType.Discrete; }
        }

        /// <summary>
        /// Gets a value indicating whether specified scroll step is absolute.
        /// </summary>
        public bool IsAbsolute
        {
            get { return _stepUnitType == DataGridScrollStepUnitType.Pixel; }
        }

        /// <summary>
        /// Gets the scroll step value.
        /// </summary>
        public double Value
        {
            // Returns 1 for Discrete even for a default-constructed struct, whose field would
            // otherwise read 0.
            get { return _stepUnitType == DataGridScrollStepUnitType.Discrete ? 1 : _value; }
        }

        /// <summary>
        /// Gets the <see cref="DataGridScrollStepUnitType.Discrete"/> scroll step.
        /// </summary>
        public static DataGridScrollStep Discrete
        {
            get { return _discreteInstance; }
        }

        /// <summary>
        /// Gets the scroll step type.
        /// </summary>
        public DataGridScrollStepUnitType StepUnitType
        {
            get { return _stepUnitType; }
        }

        /// <summary>
        /// Returns a string that represents the current <see cref="DataGridScrollStep"/> object.
        /// </summary>
        /// <returns>
        /// A string that represents the current <see cref="DataGridScrollStep"/> object.
        /// </returns>
        public override string ToString()
        {
            // The text "Discrete" matches what ConvertFrom accepts, so a Discrete step survives a
            // round trip through text.
            switch (_stepUnitType)
            {
                case DataGridScrollStepUnitType.Discrete:
                    return "Discrete";
                default:
                    // Formats with the current culture, while ConvertFrom parses with its culture
                    // argument; a "1,5" written in one culture may not parse back elsewhere.
                    return _value.ToString();
            }
        }
    }

    /// <summary>
    /// Converts <see cref="DataGridScrollStep"/> values to and from string values.
    /// </summary>
    public class DataGridScrollStepConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether the converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="sourceType">A <see cref="T:System.Type"/> that represents the type you want to convert from.</param>
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            // The check is on the short type name only, so any type named String in another
            // namespace also passes.
            if (sourceType.Name == "String")
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts the given object to the type of this converter, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="culture">The <see cref="T:System.Globalization.CultureInfo"/> to use as the current culture.</param>
        /// <param name="value">The <see cref="T:System.Object"/> to convert.</param>
        /// <returns>
        /// An <see cref="T:System.Object"/> that represents the converted value.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                var s = value as string;
                // The match is exact and case-sensitive; "discrete" falls through to number
                // parsing and then to the base converter.
                if (s == "Discrete")
                {
                    return DataGridScrollStep.Discrete;
                }
                double d;
                // A negative or non-finite parse result reaches the constructor and throws
                // IndexOutOfRangeException instead of a conversion failure.
                if (double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, culture, out d))
                {
                    return new DataGridScrollStep(d);
                }
            }
            // Non-string input and unparseable text go to the base converter, which throws
            // NotSupportedException.
            return base.ConvertFrom(context, culture, value);
        }
    }
}
