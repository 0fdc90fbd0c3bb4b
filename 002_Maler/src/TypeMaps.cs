namespace Maler
{
    /// <summary>
    /// Типы классификации курсора на сегменте, или на линии. 0-слева, 1-справа, 2-впереди, 3-сзади, 4-на линии (между точек), 5-исходный, 6-конец линии (пункт назначения).
    /// </summary>
    enum ClassifyEnum
    {
        /// <summary>
        /// The numbers 0 to 6 in the summary are the default values taken from the declaration
        /// order, so reordering the members changes them.
        /// </summary>
        LEFT, RIGHT, BEYOND, BEHIND, BETWEEN, ORIGIN, DESTINATION
    }
    enum edgeTypeEnum
    {
        TOUCHING, CROSSING, INESSENTIAL
    }
    enum ePointToPoly
    {
        INSIDE, OUTSIDE, BOUNDARY
    }
    delegate void ConvertDataArrayToGeoCoordinates(ref double PositioningX, ref double PositioningY);
    delegate void ConvertGeoCoordinatesToDataArray(ref double PositioningX, ref double PositioningY);
    /// <summary>
    /// Converts in place through the two ref arguments, with the coefficient, cosine and bounds
    /// supplied on every call.
    /// </summary>
    delegate void ConvertGeoCoordinatesToDataArrayWithCoefficient(ref double PositioningX, ref double PositioningY, int NewCoefficient, double NewCosinusAlfa, double NewMinLng, double NewMaxLat);
    /// <summary>
    /// Типы Геогравических объектов. Полигоны, полилинии, и точки-маркеры.
    /// </summary>
    public enum TypeGeoObject
    {
        /// <summary>
        /// The values follow declaration order: POLYLINE = 0, POLYGONE = 1, POINTERS = 2.
        /// </summary>
        POLYLINE,
        POLYGONE,
        POINTERS
    }
}
