/*
 * Four comparison kinds: strict and inclusive forms of less than and greater than.
 */
using System;
using System.Windows;

namespace FenraNo.Converter
{
    public enum CompareMode
    {
        LesserThan,
        GreaterThan,
        LesserThanEqual,
        GreaterThanEqual
    }
}
