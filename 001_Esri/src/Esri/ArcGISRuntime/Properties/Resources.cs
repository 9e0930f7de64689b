using System.Globalization;
using System.Resources;

namespace Esri.ArcGISRuntime.Properties
{
  // Reads the messages in Resources.resx beside this file.
  internal static class Resources
  {
    private static readonly ResourceManager _resourceManager = new ResourceManager(typeof(Resources));

    internal static string GetString(string name)
    {
      return _resourceManager.GetString(name, CultureInfo.CurrentUICulture);
    }
  }
}
