using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using Esri.ArcGISRuntime.Properties;

namespace Esri.ArcGISRuntime.UI
{
  /// <summary>Type converter to convert strings with comma separated integers to/from an ObservableCollection of ints. </summary>
  /// <remarks>
  /// Has been added as a workaround to get around the fact that WPF designer doesn't properly support IsLabelDominantWord option for ints. 
  /// Has been made public only because WPF designer is constructed on partial trust and <see cref="EditorBrowsableAttribute"/> is the only thing that works.
  /// </remarks>
  [EditorBrowsable(EditorBrowsableState.Never)] // this means customers won't see it in intellisense
  public class IntObservableCollectionConverter : TypeConverter
  {
    /// <summary> Initializes an instance of the IntObservableCollectionConverter class.</summary>
    public IntObservableCollectionConverter()
    {
    }

    /// <inheritdoc />
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      // Accepts ObservableCollection<string>; ConvertFrom reads its items as comma text.
      return sourceType == typeof(string) || sourceType == typeof(ObservableCollection<string>);
    }

    /// <inheritdoc />
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return destinationType == typeof(string) || destinationType == typeof(ObservableCollection<int>) || base.CanConvertTo(context, destinationType);
    }

    /// <inheritdoc />
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // A collection of strings is read as its items joined by commas; any other non-string value
      // becomes null here and gives null rather than an exception.
      if (value is ObservableCollection<string> strings)
        value = string.Join(",", strings);
      return ConvertFromStringInternal(value as string);
    }

    /// <inheritdoc />
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == null)
      {
        throw new ArgumentNullException("destinationType", Resources.GetString("Generic_RequiredParameterIsNullOrEmpty"));
      }

      if (destinationType == typeof(string) && value is ObservableCollection<int>)
        return ConvertToStringInternal(value);

      return base.ConvertTo(context, culture, value, destinationType);
    }

    /// <summary>Converts from a comma separated string to an ObservableCollection.</summary>
    private object ConvertFromStringInternal(string text)
    {
      if (text == null)
        return null;

      // Parse the string stream into an object collection.
      var tokens = text.Split(',');

      var list = new ObservableCollection<int>();
      foreach (var token in tokens)
      {
        // Tokens that don't parse are dropped without error, e.g. "1,x,,3" gives [1,3]. Parsing
        // uses the current culture.
        if (int.TryParse(token, out int value))
          list.Add(value);
      }

      // Empty or fully invalid text gives an empty collection, not null.
      return list;
    }

    private string ConvertToStringInternal(object value)
    {
      if (value is ObservableCollection<int>)
      {
        // Write the collection out as a comma separated string.
        return string.Join(",", (ObservableCollection<int>)value);
      }

      throw new NotSupportedException();
    }
  }
}
