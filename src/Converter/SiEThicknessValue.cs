/*
 * Zero, or one Thickness side: Top, Bottom, Left or Right.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.Converter
{
    public enum SiEThicknessValue
    {
        Zero,
        Top,
        Bottom,
        Left,
        Right
    }
}
