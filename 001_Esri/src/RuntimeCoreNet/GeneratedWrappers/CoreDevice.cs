using System;
using System.Runtime.InteropServices;

namespace RuntimeCoreNet.GeneratedWrappers
{
  /// <summary>
  /// Owns a native device handle; Dispose unregisters callbacks, destroys the handle and reads and
  /// frees any error that the destroy gave.
  /// </summary>
  internal class CoreDevice : IDisposable
  {
    internal IntPtr Handle { get; private set; }

    internal bool IsDisposed { get; private set; }

    internal CoreDevice(IntPtr handle)
    {
      Handle = handle;
    }

    protected void SetHandle(IntPtr handle)
    {
      Handle = handle;
    }

    protected virtual void PrivateDestroyHandle(out IntPtr errorInfoHandle)
    {
      errorInfoHandle = IntPtr.Zero;
      if (Handle != IntPtr.Zero)
        CoreRT_Device_destroy(Handle, out errorInfoHandle);
      Handle = IntPtr.Zero;
    }

    protected virtual void DisposeCallbacks()
    {
    }

    public void Dispose()
    {
      if (IsDisposed)
        return;
      DisposeCallbacks();
      PrivateDestroyHandle(out IntPtr errorInfoHandle);
      IsDisposed = true;
      CoreDxDevice.DxCheckError(errorInfoHandle, false);
    }

    [DllImport(Interop.NativeDll)]
    private static extern void CoreRT_Device_destroy(IntPtr device, out IntPtr outErrorInfo);
  }
}
