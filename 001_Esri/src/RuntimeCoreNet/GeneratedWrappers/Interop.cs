using System;
using System.Runtime.InteropServices;

namespace RuntimeCoreNet.GeneratedWrappers
{
  /// <summary>A native UTF-8 string that the caller owns.</summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct CoreInteropString
  {
    internal IntPtr Chars;
  }

  internal static class Interop
  {
    internal const string NativeDll = "RuntimeCoreNet100_11.WPF.dll";

    /// <summary>Reads the native string and frees it; a zero string gives null.</summary>
    internal static string ConvertString(CoreInteropString value)
    {
      if (value.Chars == IntPtr.Zero)
        return null;
      string text = Marshal.PtrToStringUTF8(value.Chars);
      CoreRT_InteropString_destroy(value.Chars);
      return text;
    }

    [DllImport(NativeDll)]
    private static extern void CoreRT_InteropString_destroy(IntPtr chars);
  }
}
