using System;

namespace RuntimeCoreNet.GeneratedWrappers
{
  /// <summary>A view that a device draws; Handle is its native view.</summary>
  internal class CoreGeoView
  {
    internal IntPtr Handle { get; private protected set; }
  }
}
