/*
 * Declares the callback interfaces that receive surface lock and unlock requests and pause
 * completion from a geo view, plus delegates with matching signatures.
 */
namespace RuntimeCoreNet.GeneratedWrappers
{
  internal interface ICoreCallback_GeoView_LockSurface
  {
    void LockSurfaceRequested(bool wasResized);

    void UnlockSurfaceRequested(bool wasResized);
  }

  internal interface ICoreCallback_GeoView_PauseCompleted
  {
    void PauseCompleted();
  }

  internal delegate void PrivateCoreGeoView_LockSurfaceRequested(bool wasResized);

  internal delegate void PrivateCoreGeoView_UnlockSurfaceRequested(bool wasResized);

  internal delegate void PrivateCoreGeoView_PauseCompleted();
}
