/*
 * The four basic arithmetic operators, numbered implicitly from zero in declared order.
 */
using System;

namespace FenraNo.Converter
{
    public enum SiEMathOperator
    {
        Addition,
        Subtraction,
        Division,
        Multiplication
    }
}
