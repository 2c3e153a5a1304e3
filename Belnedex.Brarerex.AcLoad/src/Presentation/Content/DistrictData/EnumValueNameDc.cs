/*
 * Pairs a value with a display name taken from the DisplayAttribute on its enum field, falling
 * back to the value's ToString text.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.DistrictData
{
    public class EnumValueNameDc<T>
    {
        string name;
        public T Value { get; set; }
        public string Name
        {
            get
            {
                // The name is cached after the first non-empty result, so a later change to Value
                // does not refresh Name.
                if (string.IsNullOrEmpty(name))
                {

                    var str = this.Value.ToString();
                    var field = this.Value.GetType().GetField(str);
                    var f = field?.GetCustomAttribute<DisplayAttribute>();
                    name = f?.Name ?? str;
                }
                return name;
            }
        }
    }
}
