/*
 * For each command-line argument, prints it quoted and then passes it through three converters.
 * Show turns the text into a collection, prints each item quoted along with the text that
 * converting back gives, and reports a null result or any exception message instead of stopping.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using Esri.ArcGISRuntime.UI;

// Shows what each public converter makes of each comma text argument, and the text it gives back.
foreach (var text in args)
{
  Console.WriteLine($"\"{text}\"");
  Show("int[]", new StringToInt32ArrayConverter(), text);
  Show("ObservableCollection<int>", new IntObservableCollectionConverter(), text);
  Show("string[]", new StringToStringArrayConverter(), text);
}

static void Show(string name, TypeConverter converter, string text)
{
  try
  {
    // The cast lets one printer serve every collection type, and a result that is not enumerable
    // lands in the catch.
    var value = (IEnumerable)converter.ConvertFrom(text);
    if (value == null)
    {
      Console.WriteLine($"  {name}: null");
      return;
    }
    var items = string.Join(", ", value.Cast<object>().Select(item => $"\"{item}\""));
    Console.WriteLine($"  {name}: [{items}] -> \"{converter.ConvertTo(value, typeof(string))}\"");
  }
  catch (Exception error)
  {
    Console.WriteLine($"  {name}: error: {error.Message}");
  }
}
