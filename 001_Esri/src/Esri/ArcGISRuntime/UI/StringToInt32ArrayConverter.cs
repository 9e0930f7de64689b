using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using Esri.ArcGISRuntime.Properties;

namespace Esri.ArcGISRuntime.UI
{
  /// <summary>Type converter to convert strings with comma separated integers to/from an array of int.</summary>
  /// <remarks>Has been added as a workaround to get around the fact that WPF designer doesn't properly support IsLabelDominantWord option for ints.
  /// Has been made public only because WPF designer is constructed on partial trust and <see cref="EditorBrowsableAttribute"/> is the only thing that works.</remarks>
  [EditorBrowsable( EditorBrowsableState.Never )]
  public sealed class StringToInt32ArrayConverter : TypeConverter
  {
    /// <summary>Initializes an instance of the StringToInt32ArrayConverter class.</summary>
    public StringToInt32ArrayConverter()
    {
    }

    /// <inheritdoc />
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return destinationType == typeof(int[]) || destinationType == typeof(string);
    }

    /// <inheritdoc />
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return sourceType == typeof(string) || sourceType == typeof(int[]);
    }

    /// <inheritdoc />
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // Null in gives null out in both directions.
      if (value == null)
        return null;

      if (value is string text)
      {
        // Parse the string stream into an object collection.
        var tokens = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        var list = new List<int>();
        foreach (var token in tokens)
          list.Add(int.Parse(token));
        // Text with no numbers, such as "" or ",,", gives null, not an empty array.
        if (list.Count == 0)
          return null;
        return list.ToArray();
      }
      if (value is int[])
      {
        // ConvertFrom also accepts an int array and returns its string form.
        return ConvertTo(context, culture, value, typeof(string));
      }

      throw new NotSupportedException(string.Format(Resources.GetString("StringToArrayConverter_TypeNotSupported"), typeof(int[])));
    }

    /// <inheritdoc />
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (value == null)
        return null;

      if (value is int[] && destinationType == typeof(string))
      {
        var builder = new StringBuilder();
        // An empty array gives an empty string, which converts back to null.
        foreach (var number in (int[])value)
        {
          if (builder.Length > 0)
            builder.Append(',');
          builder.Append(number);
        }
        return builder.ToString();
      }

      if (value is string && destinationType == typeof(int[]))
      {
        return ConvertFrom(context, culture, value);
      }

      throw new NotSupportedException(Resources.GetString("Converter_TypeToStringNotSupported"));
    }
  }
}
