/*
 * One flag bit per corner; AllCorners, 15, equals all four OR-ed together.
 */
using System;
namespace BeldaRo.Controls
{
    [Flags]
    public enum CornerRadiusSetting
    {
        TopLeft = 1,
        TopRight = 2,
        BottomLeft = 4,
        BottomRight = 8,
        AllCorners = 15,
    }
}
