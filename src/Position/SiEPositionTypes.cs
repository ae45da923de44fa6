namespace FenraNo.Position
{
    /// <summary>
    /// Named positions of the position converters: Left/Top stand for -Infinity, Right/Bottom for
    /// +Infinity, the Auto values for NaN and Value for a finite number.
    /// </summary>
    public enum SiEPositionTypes
    {
        Value,
        Left,
        Top,
        Right,
        Bottom,
        HorizontalAuto,
        VerticalAuto
    }
}
