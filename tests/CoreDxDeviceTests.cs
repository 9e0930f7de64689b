/*
 * Drives CoreDxDevice against a map view through the native library, checking callback order,
 * device state, rendering mode and the surface handle before and after Dispose. It also covers the
 * native error path. A disposed device and a disposed view both surface native failures as
 * ArcGISDirectXException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Esri.ArcGISRuntime;
using RuntimeCoreNet;
using RuntimeCoreNet.GeneratedWrappers;
using Xunit;

// Runs on the native stand-in built from stubs/ (rendering modes: 1 hardware, 2 software).
public class CoreDxDeviceTests
{
  private class Listener : ICoreCallback_GeoView_LockSurface, ICoreCallback_GeoView_PauseCompleted
  {
    internal readonly List<string> Calls = new List<string>();

    public void LockSurfaceRequested(bool wasResized) => Calls.Add($"lock {wasResized}");

    public void UnlockSurfaceRequested(bool wasResized) => Calls.Add($"unlock {wasResized}");

    public void PauseCompleted() => Calls.Add("pause completed");
  }

  [Fact]
  public void DeviceRunsForAMapView()
  {
    using var view = new CoreMapView();
    var listener = new Listener();
    var device = new CoreDxDevice(view);
    device.SetPauseCompletedCallback(listener);
    device.SetLockSurfaceCallbacks(listener);
    // Pausing reports completion before any surface request.
    device.Pause(new CoreGraphicsHardwareResources());
    IntPtr buffer = Marshal.AllocHGlobal(16);
    // Each call brackets its work with a lock and an unlock request; the first call reports
    // wasResized true, and the repeat with the same buffer reports false.
    device.SetSoftwarePixelBuffer(buffer);
    device.SetSoftwarePixelBuffer(buffer);
    Marshal.FreeHGlobal(buffer);
    Assert.Equal(new[] { "pause completed", "lock True", "unlock True", "lock False", "unlock False" }, listener.Calls);
    Assert.True(device.CheckDeviceState());
    Assert.Equal(1, CoreDxDevice.GetDxRenderingMode(device));
    // Passing null yields mode 1, the same mode as the hardware device.
    Assert.Equal(1, CoreDxDevice.GetDxRenderingMode(null));
    Assert.NotEqual(IntPtr.Zero, device.GetD3DSurfaceHandle());
    device.Dispose();
    // Once the device is disposed, the state check throws rather than returning a result.
    Assert.Throws<ArcGISDirectXException>(() => device.CheckDeviceState());

    // Forcing software rendering gives mode 2 and no Direct3D surface handle.
    using var software = new CoreDxDevice(view, forceSoftwareRendering: true);
    Assert.Equal(2, CoreDxDevice.GetDxRenderingMode(software));
    Assert.Equal(IntPtr.Zero, software.GetD3DSurfaceHandle());
  }

  /// <summary>
  /// Imports the native pause entry point so the test can call it with a zero state and get an
  /// error handle back.
  /// </summary>
  [DllImport("RuntimeCoreNet100_11.WPF.dll")]
  private static extern void CoreRT_DxState_pause(IntPtr dxState, CoreGraphicsHardwareResources resources, out IntPtr outErrorInfo);

  [Fact]
  public void ErrorCheckedWithoutThrowOnFailureIsOnlyFreed()
  {
    CoreRT_DxState_pause(IntPtr.Zero, default, out IntPtr errorInfoHandle);
    Assert.NotEqual(IntPtr.Zero, errorInfoHandle);
    // With false as the second argument the error is only freed, so this call must return without
    // throwing.
    CoreDxDevice.DxCheckError(errorInfoHandle, false);
  }

  [Fact]
  public void CreateOnADisposedViewRaisesTheNativeError()
  {
    var view = new CoreMapView();
    view.Dispose();
    var error = Assert.Throws<ArcGISDirectXException>(() => new CoreDxDevice(view));
    // The message carries the native function name and the reason.
    Assert.Equal("CoreRT_DxDevice_create: the geo view is null", error.Message);
  }
}
