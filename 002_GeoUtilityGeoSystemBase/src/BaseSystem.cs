/*
 * Abstract base holding one shared static Transformation, which the static constructor creates
 * before the type is first used.
 */
using GeoUtility.GeoSystem.Transformations;

namespace GeoUtility.GeoSystem.Base
{
    public abstract class BaseSystem
    {
        #region Fields

        internal static Transformation Transform;

        #endregion

        #region Constructor

        static BaseSystem() //static constructor
        {
            Transform = new Transformation();
        }

        /// <summary>
        /// Being internal, this constructor lets only types in the same assembly derive from the
        /// class.
        /// </summary>
        internal BaseSystem(){ }
        #endregion
    }
}
