using System;
using System.Runtime.InteropServices;

namespace RuntimeCoreNet.GeneratedWrappers
{
  /// <summary>The graphics hardware that a paused device hands over, passed by value.</summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct CoreGraphicsHardwareResources
  {
    internal IntPtr Device;
  }
}
