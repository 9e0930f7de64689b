using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace Esri.ArcGISRuntime.UI
{
  /// <summary>Type converter to convert strings with comma separated words to/from an array of strings.</summary>
  /// <remarks>Has been added as a workaround to get around the fact that WPF designer doesn't properly support IsLabelDominantWord option for strings.
  /// Has been made public only because WPF designer is constructed on partial trust and <see cref="EditorBrowsableAttribute"/> is the only thing that works.</remarks>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class StringToStringArrayConverter : TypeConverter
  {
    /// <summary>Initializes an instance of the StringToStringArrayConverter class.</summary>
    public StringToStringArrayConverter()
    {
    }

    /// <inheritdoc />
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return destinationType == typeof(string[]) || destinationType == typeof(string);
    }

    /// <inheritdoc />
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return sourceType == typeof(string) || sourceType == typeof(string[]);
    }

    /// <inheritdoc />
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value == null)
        return null;

      if (value is string text)
      {
        // Parse the string stream into an object collection.
        var tokens = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        var list = new List<string>();
        foreach (var token in tokens)
          list.Add(token.Trim().Replace("&#44;", ","));

        // Input holding only commas gives null, not an empty array.
        if (list.Count == 0)
          return null;
        return list.ToArray();
      }

      if (value is string[])
      {
        return ConvertTo(context, culture, value, typeof(string));
      }

      throw new NotSupportedException();
    }

    /// <inheritdoc />
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (value == null)
        return null;

      if (value is string[] && destinationType == typeof(string))
      {
        var builder = new StringBuilder();
        foreach (var word in (string[])value)
        {
          if (builder.Length > 0)
            builder.Append(',');
          // A word's comma is written as "&#44;", which ConvertFrom reads back as a comma.
          builder.Append(word?.Replace(",", "&#44;"));
        }
        return builder.ToString();
      }

      if (value is string && destinationType == typeof(string[]))
      {
        return ConvertFrom(context, culture, value);
      }

      throw new NotSupportedException();
    }
  }
}
