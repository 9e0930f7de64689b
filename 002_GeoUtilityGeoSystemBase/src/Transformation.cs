namespace GeoUtility.GeoSystem.Transformations
{
    /// <summary>
    /// The transformation that BaseSystem shares between every coordinate type.
    /// </summary>
    internal class Transformation
    {
    }
}
