/*
 * Exercises the three collection converters in both directions: parsing comma text, writing text
 * back, and the exceptions raised for unsupported types or a missing destination type. The
 * expected messages are compared as exact strings, so changing the message texts breaks these
 * tests.
 */
using System;
using System.Collections.ObjectModel;
using Esri.ArcGISRuntime.UI;
using Xunit;

public class ConverterTests
{
  [Fact]
  public void Int32ArrayConvertsBothWays()
  {
    var converter = new StringToInt32ArrayConverter();
    // The empty item between the commas is skipped, so three numbers come back and the text
    // written back has no empty slot.
    var numbers = (int[])converter.ConvertFrom("1,2,,3");
    Assert.Equal(new[] { 1, 2, 3 }, numbers);
    Assert.Equal("1,2,3", converter.ConvertTo(numbers, typeof(string)));
  }

  [Fact]
  public void Int32ArrayRefusesAnotherTypeWithTheResourceMessage()
  {
    var converter = new StringToInt32ArrayConverter();
    var fromError = Assert.Throws<NotSupportedException>(() => converter.ConvertFrom(1.5));
    Assert.Equal("Only comma separated text or System.Int32[] can be converted.", fromError.Message);
    var toError = Assert.Throws<NotSupportedException>(() => converter.ConvertTo(new[] { 1 }, typeof(double)));
    Assert.Equal("This value cannot be converted to the requested type.", toError.Message);
  }

  [Fact]
  public void ObservableCollectionConvertsBothWays()
  {
    var converter = new IntObservableCollectionConverter();
    // Both the non-number x and the empty item are dropped, which leaves 1 and 3.
    var numbers = (ObservableCollection<int>)converter.ConvertFrom("1,x,,3");
    Assert.Equal(new[] { 1, 3 }, numbers);
    Assert.Equal("1,3", converter.ConvertTo(numbers, typeof(string)));
    Assert.True(converter.CanConvertFrom(typeof(ObservableCollection<string>)));
    // A collection of strings is also accepted as a source and gives the same numbers.
    Assert.Equal(new[] { 1, 3 }, converter.ConvertFrom(new ObservableCollection<string> { "1", "3" }));
  }

  [Fact]
  public void ObservableCollectionNeedsADestinationType()
  {
    var converter = new IntObservableCollectionConverter();
    // Calls the four-argument overload directly with a null destination type, and the exception
    // names that parameter.
    var error = Assert.Throws<ArgumentNullException>(() => converter.ConvertTo(null, null, new ObservableCollection<int>(), null));
    Assert.Equal("destinationType", error.ParamName);
    Assert.StartsWith("A required parameter is null or empty.", error.Message);
  }

  [Fact]
  public void StringArrayKeepsAWordsCommaThroughARoundTrip()
  {
    var converter = new StringToStringArrayConverter();
    var text = (string)converter.ConvertTo(new[] { "a,b", "c" }, typeof(string));
    // The comma inside a word is written as the numeric entity &#44; so it is not read as a
    // separator, and reading the text restores it.
    Assert.Equal("a&#44;b,c", text);
    Assert.Equal(new[] { "a,b", "c" }, converter.ConvertFrom(text));
  }
}
