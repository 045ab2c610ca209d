/*
 * Converts between enum values and strings, using a member's DescriptionAttribute text when it has
 * one and its name when it does not. Subclasses such as LocalizedDescriptionAttribute match the
 * DescriptionAttribute lookup too, so their Description is what appears.
 */
using System;
using System.ComponentModel;

namespace CyleRix.Utility.EnumExtension {
    public class EnumDescriptionTypeConverter : EnumConverter {
        public EnumDescriptionTypeConverter(Type type)
          : base(type) {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return sourceType == typeof(string) || TypeDescriptor.GetConverter(typeof(Enum)).CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
            if (value is string str)
                return GetEnumValue(this.EnumType, str);

            // A string becomes an enum member through GetEnumValue. An Enum passed in comes back
            // as its description string rather than as a value.
            return (value is Enum Enum) ? GetEnumDescription(Enum) : base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
            if (value is Enum enumValue && destinationType == typeof(string))
                return GetEnumDescription(enumValue);

            return (value is string name && destinationType == typeof(string)) ? GetEnumDescription(this.EnumType, name) : base.ConvertTo(context, culture, value, destinationType);
        }

        public static string GetEnumDescription(Enum value) {
            // Reads the attribute from the field named by value.ToString(). For a member Red
            // marked [Description("Crimson")] this gives "Crimson"; with no attribute it gives
            // "Red".
            var descriptionAttributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return descriptionAttributes.Length == 0 ? value.ToString() : descriptionAttributes[0].Description;
        }

        public static string GetEnumDescription(Type value, string name) {
            var descriptionAttributes = (DescriptionAttribute[])value.GetField(name.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return descriptionAttributes.Length == 0 ? name : descriptionAttributes[0].Description;
        }

        /// <summary>
        /// Walks the enum's fields in order, and for each field checks the description before the
        /// name. For Red marked [Description("Crimson")], both "Crimson" and "Red" give Red. If
        /// nothing matches, the input string itself is returned rather than an enum value.
        /// </summary>
        public static object GetEnumValue(Type value, string description) {
            foreach (var info in value.GetFields()) {
                var descriptionAttributes = (DescriptionAttribute[])info.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (descriptionAttributes.Length != 0 && descriptionAttributes[0].Description == description)
                    return info.GetValue(info.Name);

                if (info.Name == description)
                    return info.GetValue(info.Name);
            }
            return description;
        }
    }
}
