/*
 * Wraps a native map view: the constructor creates it through the native library and Dispose
 * destroys it.
 */
using System;
using System.Runtime.InteropServices;

namespace RuntimeCoreNet.GeneratedWrappers
{
  /// <summary>A map view: makes its native view and frees it on Dispose.</summary>
  internal class CoreMapView : CoreGeoView, IDisposable
  {
    internal CoreMapView()
    {
      Handle = CoreRT_MapView_create();
    }

    public void Dispose()
    {
      if (Handle != IntPtr.Zero)
        CoreRT_GeoView_destroy(Handle);
      // Zeroing the handle makes a second Dispose skip the native destroy, so the view is freed at
      // most once.
      Handle = IntPtr.Zero;
    }

    [DllImport(Interop.NativeDll)]
    private static extern IntPtr CoreRT_MapView_create();

    [DllImport(Interop.NativeDll)]
    private static extern void CoreRT_GeoView_destroy(IntPtr geoView);
  }
}
