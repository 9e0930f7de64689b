using System;
using System.Runtime.Serialization;

namespace Esri.ArcGISRuntime
{
  /// <summary>DirectX exception thrown when DirectX error is detected. </summary>
  [Serializable]
  public sealed class ArcGISDirectXException : Exception
  {
    //DirectX error handler
    internal static void HandleDxError(string errorMessage)
    {
      // Throwing from here lets DxCheckError raise the exception in the managed caller.
      throw new ArcGISDirectXException(errorMessage);
    }

    private ArcGISDirectXException(string message) : base(message)
    {
    }
    /// <summary>
    /// Needed for [Serializable] so the exception can be rebuilt when deserialized.
    /// </summary>
    private ArcGISDirectXException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
  }
}
