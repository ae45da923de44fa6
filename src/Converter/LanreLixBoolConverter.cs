/*
 * Mode sets for multi-value converters. BoolMultiConverterMode holds six logic operations,
 * numbered 0 to 5. VisibilityMultiConverterMode has seven bool-to-visibility modes, 0 to 6, then
 * six visibility-to-bool modes, 7 to 12. Values are implicit, so inserting a member renumbers
 * every later one.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.Converter
{
    public enum BoolMultiConverterMode
    {
        OR,
        NOR,
        AND,
        NAND,
        XOR,
        XNOR
    }

    /// <summary>
    /// Mode constant for LanreLixBoolMultiConverter
    /// </summary>
    public enum VisibilityMultiConverterMode
    {
        BoolToVisibilityOR,
        BoolToVisibilityNOR,
        BoolToVisibilityAND,
        BoolToVisibilityNAND,
        BoolToVisibilityXOR,
        BoolToVisibilityXNOR,
        /// <summary>
        /// ANDOR exists only in the bool-to-visibility direction; there is no
        /// VisibilityToBoolANDOR.
        /// </summary>
        BoolToVisibilityANDOR,
        VisibilityToBoolOR,
        VisibilityToBoolNOR,
        VisibilityToBoolAND,
        VisibilityToBoolNAND,
        VisibilityToBoolXOR,
        VisibilityToBoolXNOR
    };
}
