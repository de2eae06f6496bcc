// Stand-in for the maker's Support library: display labels on enum members and the type converter
// that shows and parses them.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Support
{
    [AttributeUsage(AttributeTargets.Field)]
    public class DisplayLabelAttribute : Attribute
    {
        public DisplayLabelAttribute(string label) => Label = label;

        public string Label { get; }
    }

    public class EnumDescriptionConverter : EnumConverter
    {
        public EnumDescriptionConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var label = value == null ? null : EnumType.GetField(value.ToString())?.GetCustomAttribute<DisplayLabelAttribute>();
            return destinationType == typeof(string) && label != null ? label.Label : base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var member = EnumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.GetCustomAttribute<DisplayLabelAttribute>()?.Label == value as string);
            return member != null ? member.GetValue(null) : base.ConvertFrom(context, culture, value);
        }
    }
}
