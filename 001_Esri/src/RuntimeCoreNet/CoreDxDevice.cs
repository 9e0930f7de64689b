/*
 * Wraps a native DirectX device and its separate drawing-state handle for a geo view, creating
 * both in the constructor and destroying both in PrivateDestroyHandle. Every native call hands
 * back an error-info handle that DxCheckError reads and frees, throwing ArcGISDirectXException
 * through the static handler when asked to. The callback setters give native code delegates bound
 * to this instance, and those delegates forward to weakly held listener interfaces. Setting again
 * or passing null first unregisters the previous callbacks, and DisposeCallbacks clears both kinds
 * during teardown.
 */
using System.Runtime.InteropServices;
using System;
using System.Security;
using RuntimeCoreNet.GeneratedWrappers;

namespace RuntimeCoreNet
{
  internal class CoreDxDevice : RuntimeCoreNet.GeneratedWrappers.CoreDevice
  {
    #region DirectX Error handling

    //Delegate to receive the native callback for handling errors in DirectX device
    private static System.Action<string> _dxErrorHandler = new System.Action<string>(Esri.ArcGISRuntime.ArcGISDirectXException.HandleDxError);

    /// <summary>
    /// A zero handle means the call succeeded and nothing is read. Any other handle is turned into
    /// a message by the native call, and a null message becomes "Unknown DirectX Error" before it
    /// reaches the handler.
    /// </summary>
    internal static void DxCheckError(System.IntPtr errorInfoHandle, Boolean throwOnFailure = true)
    {
      if (errorInfoHandle == System.IntPtr.Zero)
        return;

      RuntimeCoreNet.GeneratedWrappers.CoreInteropString errorInfo;
      DxCheckErrorNativeCall(errorInfoHandle, out errorInfo);
      // Only this method's by-value copy is cleared, so the caller's variable still holds the old
      // handle value.
      errorInfoHandle = System.IntPtr.Zero;
      string message = RuntimeCoreNet.GeneratedWrappers.Interop.ConvertString(errorInfo);
      // The handler always throws, so callers passing throwOnFailure false only read and free
      // the error.
      if (throwOnFailure && _dxErrorHandler != null)
        _dxErrorHandler(message ?? "Unknown DirectX Error");
    }
    #endregion

    /// <summary>
    /// The delegate fields keep the delegates passed to native code reachable, so the garbage
    /// collector cannot reclaim them while native code may still call them. The listener interfaces
    /// are held only weakly, so this device does not keep a listener alive.
    /// </summary>
    private PrivateCoreGeoView_LockSurfaceRequested _delegateToReceiveNativeCallForLockSurfaceRequestedCallback;
    private PrivateCoreGeoView_UnlockSurfaceRequested _delegateToReceiveNativeCallForUnlockSurfaceRequestedCallback;
    private WeakReference<ICoreCallback_GeoView_LockSurface> _weakRefToInterfaceFromSetLockSurfaceRequestCallback;
    private PrivateCoreGeoView_PauseCompleted _delegateToReceiveNativeCallForPauseCompletedCallback;
    private WeakReference<ICoreCallback_GeoView_PauseCompleted> _weakRefToInterfaceFromPauseCompletedCallback;

    /// <summary>
    /// This is a second native handle, separate from the base device handle. Most methods below
    /// pass it to native code, and it is reset to zero once destroyed.
    /// </summary>
    internal System.IntPtr DxStateHandle { get; private set; }

    public CoreDxDevice(CoreGeoView coreGeoView, bool forceSoftwareRendering = false) : base(System.IntPtr.Zero)
    {
      System.IntPtr dx_state;
      System.IntPtr device;
      // A depth buffer is requested for every view except a CoreMapView. For example, a map view
      // gets false here and any other geo view gets true.
      bool createWithDepthBuffer = !(coreGeoView is CoreMapView);
      DxCreateNativeCall(out device, out dx_state, coreGeoView.Handle, createWithDepthBuffer, forceSoftwareRendering, out System.IntPtr errorInfoHandle);
      // DxCheckError throws before SetHandle runs, so a failed creation leaves the base handle at
      // zero and DxStateHandle unset.
      DxCheckError(errorInfoHandle, true);
      SetHandle(device);
      DxStateHandle = dx_state;
    }
    /// <summary>
    /// The base handle is destroyed first, then the drawing state; if both fail, the device's error
    /// is handed out in errorInfoHandle and the state's is read and freed.
    /// </summary>
    protected override void PrivateDestroyHandle(out System.IntPtr errorInfoHandle)
    {
      // The base device handle is destroyed first, and its error, if any, is written straight into
      // the out parameter.
      base.PrivateDestroyHandle(out errorInfoHandle);
      if (DxStateHandle != System.IntPtr.Zero)
      {
        DxDestroyNativeCall(DxStateHandle, out System.IntPtr stateErrorInfoHandle);
        // When the device was destroyed without error, the state's result is returned instead, and
        // that result may itself be zero.
        if (errorInfoHandle == System.IntPtr.Zero)
          errorInfoHandle = stateErrorInfoHandle;
        else
          DxCheckError(stateErrorInfoHandle, false);
      }
      // The handle is cleared even when destruction reported an error, so a repeated call skips
      // DxDestroyNativeCall.
      DxStateHandle = System.IntPtr.Zero;
    }

    /// <summary>
    /// Passing null unregisters the native callbacks and drops the stored delegates and weak
    /// references.
    /// </summary>
    protected override void DisposeCallbacks()
    {
      base.DisposeCallbacks();
      // Both setters return at once when IsDisposed is true, so this reaches native code only
      // while the device is not yet flagged as disposed.
      SetPauseCompletedCallback(null);
      SetLockSurfaceCallbacks(null);
    }

    #region Native call definitions

    /// <summary>
    /// Every import in this class loads its entry point from this one library.
    /// </summary>
    private const string UIInteropDll = "RuntimeCoreNet100_11.WPF.dll";

    #region - Create/Destroy -

    [System.Security.SuppressUnmanagedCodeSecurity]
    [DllImport(UIInteropDll, EntryPoint = "CoreRT_DxDevice_create")]
    private static extern void DxCreateNativeCall(
      out System.IntPtr device,
      out System.IntPtr dx_state,
      System.IntPtr geoViewHandle,
      Boolean createWithDepthBuffer,
      Boolean forceSoftwareRendering,
      out System.IntPtr outErrorInfo);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [DllImport(UIInteropDll, EntryPoint = "CoreRT_DxDevice_destroy")]
    private static extern void DxDestroyNativeCall(
      System.IntPtr dx_state,
      out System.IntPtr outErrorInfo);

    #endregion - Create/Destroy -
    #region - DxState Methods -
    [SuppressUnmanagedCodeSecurity]
    [DllImport(UIInteropDll, EntryPoint = nameof(CoreRT_DxState_pause))]
    private static extern void CoreRT_DxState_pause(
     System.IntPtr dx_state,
     RuntimeCoreNet.GeneratedWrappers.CoreGraphicsHardwareResources resources,
     out System.IntPtr outErrorInfo);
    #endregion //DxState Methods
    #region - PauseCompleted -
    [SuppressUnmanagedCodeSecurity]
    [DllImport(UIInteropDll, EntryPoint = nameof(CoreRT_DxState_setPauseCompletedCallback))]
    private static extern void CoreRT_DxState_setPauseCompletedCallback(
       System.IntPtr dx_state,
       PrivateCoreGeoView_PauseCompleted pauseCompleted,
       out System.IntPtr outErrorInfo);
    #endregion //PauseCompleted
    #region - DxState Methods -
    [SuppressUnmanagedCodeSecurity]
    [DllImport(UIInteropDll, EntryPoint = nameof(CoreRT_DxState_checkDeviceState))]
    private static extern void CoreRT_DxState_checkDeviceState(
     System.IntPtr dx_state,
     [MarshalAs(UnmanagedType.I1)] out Boolean isDeviceOk,
     out System.IntPtr outErrorInfo);
    #endregion //DxState Methods
    #region - DxState Methods -
    [SuppressUnmanagedCodeSecurity]
    [DllImport(UIInteropDll, EntryPoint = nameof(CoreRT_DxState_getDxRenderingMode))]
    private static extern void CoreRT_DxState_getDxRenderingMode(
     System.IntPtr dx_state,
     out int dxRenderingMode,
     out System.IntPtr outErrorInfo);
    #endregion //DxState Methods
    #region - DxState Methods -
    [SuppressUnmanagedCodeSecurity]
    [DllImport(UIInteropDll, EntryPoint = nameof(CoreRT_DxState_setSoftwarePixelBuffer))]
    private static extern void CoreRT_DxState_setSoftwarePixelBuffer(
     System.IntPtr dx_state,
     System.IntPtr pixel_buffer,
     out System.IntPtr outErrorInfo);
    #endregion //DxState Methods
    #region - DxState Methods -
    [SuppressUnmanagedCodeSecurity]
    [DllImport(UIInteropDll, EntryPoint = nameof(CoreRT_DxState_getD3DSurface))]
    private static extern void CoreRT_DxState_getD3DSurface(
      System.IntPtr dx_state,
      out System.IntPtr outSurfaceInfo,
      out System.IntPtr outErrorInfo);
    #endregion //DxState Methods
    #region - DxState Methods -
    [SuppressUnmanagedCodeSecurity]
    [DllImport(UIInteropDll, EntryPoint = nameof(CoreRT_DxState_setLockRequestedCallback))]
    private static extern void CoreRT_DxState_setLockRequestedCallback(
     System.IntPtr dx_state,
     PrivateCoreGeoView_LockSurfaceRequested lockRequested,
     out System.IntPtr outErrorInfo);
    #endregion //DxState Methods
    #region - DxState Methods -
    [SuppressUnmanagedCodeSecurity]
    [DllImport(UIInteropDll, EntryPoint = nameof(CoreRT_DxState_setUnlockRequestedCallback))]
    private static extern void CoreRT_DxState_setUnlockRequestedCallback(
     System.IntPtr dx_state,
     PrivateCoreGeoView_UnlockSurfaceRequested unlockRequested,
     out System.IntPtr outErrorInfo);
    #endregion //DxState Methods

    [System.Security.SuppressUnmanagedCodeSecurity]
    [DllImport(UIInteropDll, EntryPoint = "CoreRT_DxErrorInfo_getInfoAndDestroy")]
    private static extern void DxCheckErrorNativeCall(
      System.IntPtr dx_error_info,
      out RuntimeCoreNet.GeneratedWrappers.CoreInteropString info);

    #endregion Native call definitions

    #region ManualCode
    /// <summary>
    /// The resources argument is passed through to native code unchanged, and any reported error is
    /// thrown.
    /// </summary>
    public void Pause(RuntimeCoreNet.GeneratedWrappers.CoreGraphicsHardwareResources resources)
    {
      CoreRT_DxState_pause(DxStateHandle, resources, out System.IntPtr errorInfoHandle);
      DxCheckError(errorInfoHandle, true);
    }
    public void SetPauseCompletedCallback(ICoreCallback_GeoView_PauseCompleted pauseCompleted)
    {
      if (IsDisposed)
        return;

      System.IntPtr errorInfoHandle;

      // An earlier registration is removed first, and errors from that removal are read and freed
      // without throwing.
      if (_weakRefToInterfaceFromPauseCompletedCallback != null)
      {
        CoreRT_DxState_setPauseCompletedCallback(DxStateHandle, null, out errorInfoHandle);
        DxCheckError(errorInfoHandle, false);
        _weakRefToInterfaceFromPauseCompletedCallback = null;
        _delegateToReceiveNativeCallForPauseCompletedCallback = null;
      }

      // A null argument therefore only unregisters the callback.
      if (pauseCompleted == null)
        return;

      //keep a strong ref as long as native side is holding the callback
      //SetPauseCompletedCallback(null) should be called when interface is no longer needed to prevent memory leaks
      _weakRefToInterfaceFromPauseCompletedCallback = new WeakReference<ICoreCallback_GeoView_PauseCompleted>(pauseCompleted);
      // The method group creates a new delegate, and this field is what keeps that delegate alive
      // after it is handed to native code.
      _delegateToReceiveNativeCallForPauseCompletedCallback = OnPrivateCoreGeoView_PauseCompleted;

      CoreRT_DxState_setPauseCompletedCallback(DxStateHandle, _delegateToReceiveNativeCallForPauseCompletedCallback, out errorInfoHandle);
      DxCheckError(errorInfoHandle, true);
    }
    //callback receiver
    private void OnPrivateCoreGeoView_PauseCompleted()
    {
      ICoreCallback_GeoView_PauseCompleted callbackInterface;
      // When nothing is registered or the listener has been collected, the native callback does
      // nothing.
      if (_weakRefToInterfaceFromPauseCompletedCallback == null || !_weakRefToInterfaceFromPauseCompletedCallback.TryGetTarget(out callbackInterface))
        return;
      callbackInterface.PauseCompleted();
    }
    public Boolean CheckDeviceState()
    {
      CoreRT_DxState_checkDeviceState(DxStateHandle, out Boolean isDeviceOk, out System.IntPtr errorInfoHandle);
      DxCheckError(errorInfoHandle, true);
      return isDeviceOk;
    }
    /// <summary>
    /// A null device is not rejected here; a zero state handle is passed on, and any error the
    /// native side reports is thrown by DxCheckError.
    /// </summary>
    internal static int GetDxRenderingMode(CoreDxDevice device)
    {
      System.IntPtr deviceHandle = device != null ? device.DxStateHandle : System.IntPtr.Zero;
      CoreRT_DxState_getDxRenderingMode(deviceHandle, out int result, out System.IntPtr errorInfoHandle);
      DxCheckError(errorInfoHandle, true);
      return result;
    }
    public void SetSoftwarePixelBuffer(System.IntPtr pixelBuffer)
    {
      // The pixel buffer pointer is handed to native code as is.
      CoreRT_DxState_setSoftwarePixelBuffer(DxStateHandle, pixelBuffer, out System.IntPtr errorInfoHandle);
      DxCheckError(errorInfoHandle, true);
    }
    public System.IntPtr GetD3DSurfaceHandle()
    {
      // The returned pointer comes straight from native code and is not released by this class.
      CoreRT_DxState_getD3DSurface(DxStateHandle, out System.IntPtr surfaceInfo, out System.IntPtr errorInfoHandle);
      DxCheckError(errorInfoHandle, true);
      return surfaceInfo;
    }
    public void SetLockSurfaceCallbacks(ICoreCallback_GeoView_LockSurface lockSurfaceRequested)
    {
      if (IsDisposed)
        return;

      System.IntPtr errorInfoHandle;

      // One listener backs both the lock and unlock callbacks, so both are unregistered together
      // before anything new is stored.
      if (_weakRefToInterfaceFromSetLockSurfaceRequestCallback != null)
      {
        // Unregister errors are checked with throwOnFailure false, so they are read and freed
        // without throwing.
        CoreRT_DxState_setLockRequestedCallback(DxStateHandle, null, out errorInfoHandle);
        DxCheckError(errorInfoHandle, false);
        CoreRT_DxState_setUnlockRequestedCallback(DxStateHandle, null, out errorInfoHandle);
        DxCheckError(errorInfoHandle, false);
        _weakRefToInterfaceFromSetLockSurfaceRequestCallback = null;
        _delegateToReceiveNativeCallForLockSurfaceRequestedCallback = null;
        _delegateToReceiveNativeCallForUnlockSurfaceRequestedCallback = null;
      }

      // A null listener leaves both callbacks unregistered.
      if (lockSurfaceRequested == null)
        return;

      //keep a strong ref as long as native side is holding the callback
      //SetLockSurfaceCallbacks(null) should be called when interface is no longer needed to prevent memory leaks
      _weakRefToInterfaceFromSetLockSurfaceRequestCallback = new WeakReference<ICoreCallback_GeoView_LockSurface>(lockSurfaceRequested);
      // Both receivers read the same weak reference, so they always forward to the same listener.
      _delegateToReceiveNativeCallForLockSurfaceRequestedCallback = OnPrivateCoreGeoView_LockSurfaceRequested;     
      _delegateToReceiveNativeCallForUnlockSurfaceRequestedCallback = OnPrivateCoreGeoView_UnlockSurfaceRequested;      

      // The lock callback is registered before the unlock callback, and a failure on either one
      // throws.
      CoreRT_DxState_setLockRequestedCallback(DxStateHandle, _delegateToReceiveNativeCallForLockSurfaceRequestedCallback, out errorInfoHandle);
      DxCheckError(errorInfoHandle, true);
      CoreRT_DxState_setUnlockRequestedCallback(DxStateHandle, _delegateToReceiveNativeCallForUnlockSurfaceRequestedCallback, out errorInfoHandle);
      DxCheckError(errorInfoHandle, true);
    }
    //callback receiver
    private void OnPrivateCoreGeoView_LockSurfaceRequested(bool wasResized)
    {
      // The receiver returns without forwarding when the listener was cleared or has been
      // collected.
      ICoreCallback_GeoView_LockSurface callbackInterface;
      if (_weakRefToInterfaceFromSetLockSurfaceRequestCallback == null || !_weakRefToInterfaceFromSetLockSurfaceRequestCallback.TryGetTarget(out callbackInterface))
        return;
      // The wasResized flag from native code is forwarded unchanged.
      callbackInterface.LockSurfaceRequested(wasResized);
    }
    //callback receiver
    private void OnPrivateCoreGeoView_UnlockSurfaceRequested(bool wasResized)
    {
      // This follows the same weak-reference check as the lock receiver.
      ICoreCallback_GeoView_LockSurface callbackInterface;
      if (_weakRefToInterfaceFromSetLockSurfaceRequestCallback == null || !_weakRefToInterfaceFromSetLockSurfaceRequestCallback.TryGetTarget(out callbackInterface))
        return;
      // The listener's unlock handler receives the native wasResized flag unchanged.
      callbackInterface.UnlockSurfaceRequested(wasResized);
    }
    #endregion ManualCode
  }
}
