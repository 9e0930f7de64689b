/*
 * Stand-in for the native rendering library RuntimeCoreNet100_11.WPF.dll: a plain device that
 * draws nothing, written from the calls of CoreDxDevice and the generated wrappers, so that their
 * code runs here. Each device keeps its state in memory.
 *
 * Rendering modes: 1 = hardware, 2 = software (forced at create). A new device on this machine
 * gets hardware, so that is also the answer for a zero state.
 *
 * A failed call sets its out error to a new error object whose message names the call and the
 * cause; CoreRT_DxErrorInfo_getInfoAndDestroy hands that message out as a string that the caller
 * frees with CoreRT_InteropString_destroy.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { MODE_HARDWARE = 1, MODE_SOFTWARE = 2 };

typedef void (*resized_callback)(int32_t was_resized);
typedef void (*completed_callback)(void);

typedef struct { void *device; } hardware_resources;
typedef struct { char *message; } error_info;
typedef struct { char *chars; } interop_string;
typedef struct { int unused; } geo_view;
typedef struct { void *view; } core_device;

typedef struct {
  void *view;
  int32_t depth_buffer;
  int32_t software;
  hardware_resources paused_with;
  void *pixel_buffer;
  int surface;
  completed_callback pause_completed;
  resized_callback lock_requested;
  resized_callback unlock_requested;
} dx_state;

static void fail(void **out_error, const char *call, const char *cause)
{
  error_info *error = malloc(sizeof *error);
  size_t size = strlen(call) + strlen(cause) + 3;
  error->message = malloc(size);
  snprintf(error->message, size, "%s: %s", call, cause);
  *out_error = error;
}

/* Clears the out error and tells whether the state may be used. */
static int live(dx_state *state, void **out_error, const char *call)
{
  *out_error = NULL;
  if (state == NULL)
    fail(out_error, call, "the DirectX state is null");
  return state != NULL;
}

void CoreRT_DxErrorInfo_getInfoAndDestroy(error_info *error, interop_string *info)
{
  info->chars = error->message;
  free(error);
}

void CoreRT_InteropString_destroy(char *chars) { free(chars); }

void *CoreRT_MapView_create(void) { return calloc(1, sizeof(geo_view)); }

void CoreRT_GeoView_destroy(geo_view *view) { free(view); }

void CoreRT_DxDevice_create(core_device **device, dx_state **state, void *view,
                            int32_t depth_buffer, int32_t software, void **out_error)
{
  *device = NULL;
  *state = NULL;
  *out_error = NULL;
  if (view == NULL)
  {
    fail(out_error, "CoreRT_DxDevice_create", "the geo view is null");
    return;
  }
  *device = calloc(1, sizeof(core_device));
  (*device)->view = view;
  *state = calloc(1, sizeof(dx_state));
  (*state)->view = view;
  (*state)->depth_buffer = depth_buffer;
  (*state)->software = software;
}

void CoreRT_Device_destroy(core_device *device, void **out_error)
{
  *out_error = NULL;
  if (device == NULL)
    fail(out_error, "CoreRT_Device_destroy", "the device is null");
  free(device);
}

void CoreRT_DxDevice_destroy(dx_state *state, void **out_error)
{
  if (live(state, out_error, "CoreRT_DxDevice_destroy"))
    free(state);
}

void CoreRT_DxState_pause(dx_state *state, hardware_resources resources, void **out_error)
{
  if (!live(state, out_error, "CoreRT_DxState_pause"))
    return;
  state->paused_with = resources;
  if (state->pause_completed != NULL)
    state->pause_completed();
}

void CoreRT_DxState_setPauseCompletedCallback(dx_state *state, completed_callback callback, void **out_error)
{
  if (live(state, out_error, "CoreRT_DxState_setPauseCompletedCallback"))
    state->pause_completed = callback;
}

void CoreRT_DxState_checkDeviceState(dx_state *state, uint8_t *is_device_ok, void **out_error)
{
  *is_device_ok = live(state, out_error, "CoreRT_DxState_checkDeviceState");
}

void CoreRT_DxState_getDxRenderingMode(dx_state *state, int32_t *mode, void **out_error)
{
  *out_error = NULL;
  *mode = state != NULL && state->software ? MODE_SOFTWARE : MODE_HARDWARE;
}

/* Draws one frame into the buffer: a lock request, then an unlock request. */
void CoreRT_DxState_setSoftwarePixelBuffer(dx_state *state, void *pixel_buffer, void **out_error)
{
  if (!live(state, out_error, "CoreRT_DxState_setSoftwarePixelBuffer"))
    return;
  int32_t was_resized = pixel_buffer != state->pixel_buffer;
  state->pixel_buffer = pixel_buffer;
  if (pixel_buffer == NULL)
    return;
  if (state->lock_requested != NULL)
    state->lock_requested(was_resized);
  if (state->unlock_requested != NULL)
    state->unlock_requested(was_resized);
}

void CoreRT_DxState_getD3DSurface(dx_state *state, void **surface, void **out_error)
{
  *surface = NULL;
  if (live(state, out_error, "CoreRT_DxState_getD3DSurface") && !state->software)
    *surface = &state->surface;
}

void CoreRT_DxState_setLockRequestedCallback(dx_state *state, resized_callback callback, void **out_error)
{
  if (live(state, out_error, "CoreRT_DxState_setLockRequestedCallback"))
    state->lock_requested = callback;
}

void CoreRT_DxState_setUnlockRequestedCallback(dx_state *state, resized_callback callback, void **out_error)
{
  if (live(state, out_error, "CoreRT_DxState_setUnlockRequestedCallback"))
    state->unlock_requested = callback;
}
