/*
 * Applies one arithmetic operator, fixed at construction, between a bound value and the converter
 * parameter, for either a Thickness or a number. For a Thickness, the parameter is parsed as a
 * Thickness and the operator works on each of the four sides. For numbers, the parameter becomes a
 * double, and Sum, Subtract, Multiply or Divide combine it with the value according to the value's
 * boxed type. ConvertBack applies the opposite operator, so a two-way binding returns to the
 * source value. Unsupported input gives DependencyProperty.UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
  /// <summary>
  /// Führt mit den gegebenen Zahlen die gewünschte Rechenoperation durch und gibt das Ergebnis zurück.
  /// </summary>
  public class LanreLixUniversalMathConverterExtension : MarkupExtension, IValueConverter
  {
    #region Properties

    /// <summary>
    /// Gibt den aktuellen Mathematikoperator wieder.
    /// </summary>
    public SiEMathOperator CurrentMathOperator
    { get; private set; }
    #endregion Properties

    #region Constructors

    public LanreLixUniversalMathConverterExtension(SiEMathOperator currentMathOperator)
    {
      CurrentMathOperator = currentMathOperator;
    }
    #endregion Constructors

    #region Methods

    /// <summary>
    /// Boxed Int16, Int32, Int64, UInt16, UInt32, UInt64 and Double pass directly. Anything else
    /// passes if its string form parses as a double in the current culture, for example the string
    /// "2.5" or a boxed float. Such values pass this check but match no branch in the arithmetic
    /// helpers, which then return UnsetValue.
    /// </summary>
    private bool IsNumber(object value)
    {
      bool isNumber = false;
      if(value!=null)
      {
        if (value is Int16 || value is Int32 || value is Int64 || value is Double || value is UInt16 || value is UInt32 || value is UInt64)
        {
          isNumber = true;
        }
        else
        {
          double tempValue;
          if (double.TryParse(value.ToString(), out tempValue))
          {
            isNumber = true;
          }
        }
      }
      return isNumber;
    }

    /// <summary>
    /// Each branch unboxes to the exact stored type, since unboxing to any other type throws. The
    /// integer is then widened to double, so the result is always a boxed double; for example,
    /// Int32 3 plus 2.5 gives 5.5.
    /// </summary>
    private object Sum(object leftOperand, double rightOperand)
    {
      object result = DependencyProperty.UnsetValue;
      if (leftOperand is Int16)
      {
        result = (Int16)leftOperand + rightOperand;
      }
      else if (leftOperand is Int32)
      {
        result = (Int32)leftOperand + rightOperand;
      }
      else if (leftOperand is Int64)
      {
        result = (Int64)leftOperand + rightOperand;
      }
      else if (leftOperand is UInt16)
      {
        result = (UInt16)leftOperand + rightOperand;
      }
      else if (leftOperand is UInt32)
      {
        result = (UInt32)leftOperand + rightOperand;
      }
      else if (leftOperand is UInt64)
      {
        result = (UInt64)leftOperand + rightOperand;
      }
      else if (leftOperand is Double)
      {
        result = (Double)leftOperand + rightOperand;
      }

      return result;
    }

    /// <summary>
    /// Same type dispatch as Sum. UInt32 2 minus 5.0 gives the double -3 rather than wrapping,
    /// because the subtraction happens in double.
    /// </summary>
    private object Subtract(object leftOperand, double rightOperand)
    {
      object result = DependencyProperty.UnsetValue;
      if (leftOperand is Int16)
      {
        result = (Int16)leftOperand - rightOperand;
      }
      else if (leftOperand is Int32)
      {
        result = (Int32)leftOperand - rightOperand;
      }
      else if (leftOperand is Int64)
      {
        result = (Int64)leftOperand - rightOperand;
      }
      else if (leftOperand is UInt16)
      {
        result = (UInt16)leftOperand - rightOperand;
      }
      else if (leftOperand is UInt32)
      {
        result = (UInt32)leftOperand - rightOperand;
      }
      else if (leftOperand is UInt64)
      {
        result = (UInt64)leftOperand - rightOperand;
      }
      else if (leftOperand is Double)
      {
        result = (Double)leftOperand - rightOperand;
      }

      return result;
    }

    /// <summary>
    /// Same type dispatch as Sum, and the product is a double; for example, Int16 4 times 0.5 gives
    /// 2.0.
    /// </summary>
    private object Multiply(object leftOperand, double rightOperand)
    {
      object result = DependencyProperty.UnsetValue;
      if (leftOperand is Int16)
      {
        result = (Int16)leftOperand * rightOperand;
      }
      else if (leftOperand is Int32)
      {
        result = (Int32)leftOperand * rightOperand;
      }
      else if (leftOperand is Int64)
      {
        result = (Int64)leftOperand * rightOperand;
      }
      else if (leftOperand is UInt16)
      {
        result = (UInt16)leftOperand * rightOperand;
      }
      else if (leftOperand is UInt32)
      {
        result = (UInt32)leftOperand * rightOperand;
      }
      else if (leftOperand is UInt64)
      {
        result = (UInt64)leftOperand * rightOperand;
      }
      else if (leftOperand is Double)
      {
        result = (Double)leftOperand * rightOperand;
      }

      return result;
    }

    /// <summary>
    /// Division happens in double, so Int32 7 divided by 2 gives 3.5. A zero divisor gives infinity
    /// or NaN instead of throwing.
    /// </summary>
    private object Divide(object leftOperand, double rightOperand)
    {
      object result = DependencyProperty.UnsetValue;
      if (leftOperand is Int16)
      {
        result = (Int16)leftOperand / rightOperand;
      }
      else if (leftOperand is Int32)
      {
        result = (Int32)leftOperand / rightOperand;
      }
      else if (leftOperand is Int64)
      {
        result = (Int64)leftOperand / rightOperand;
      }
      else if (leftOperand is UInt16)
      {
        result = (UInt16)leftOperand / rightOperand;
      }
      else if (leftOperand is UInt32)
      {
        result = (UInt32)leftOperand / rightOperand;
      }
      else if (leftOperand is UInt64)
      {
        result = (UInt64)leftOperand / rightOperand;
      }
      else if (leftOperand is Double)
      {
        result = (Double)leftOperand / rightOperand;
      }

      return result;
    }

    #endregion Methods

    #region MarkupExtension

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }
    #endregion MarkupExtension

    #region IValueConverter

    /// <summary>
    /// Thickness is checked before the number path, so a Thickness value always takes the
    /// side-by-side arithmetic.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      object result = DependencyProperty.UnsetValue;
      //replace . with the current decimal separator for optimal converting of numbers
      if (parameter != null && !(value is Thickness))
      {
        // Turns a parameter like "0.5" into "0,5" under a culture with comma decimals, so the
        // later culture-dependent parse reads it. Thickness values skip this because their
        // parameter is parsed with the invariant culture, where a comma separates sides.
        parameter = parameter.ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
      }
      if (value is Thickness)
      {
        ThicknessConverter thicknessConverter = new ThicknessConverter();
        // Parsed invariantly. "5" sets all four sides to 5, "1,2" sets left and right to 1 and top
        // and bottom to 2, and four numbers give left, top, right, bottom.
        Thickness rightOperand = (Thickness)thicknessConverter.ConvertFromInvariantString(parameter.ToString());
        // Thickness is a struct, so this is a copy, and the updates below do not change the source
        // value.
        Thickness leftOperand = (Thickness)value;

        switch (CurrentMathOperator)
        {
          case SiEMathOperator.Addition:
            leftOperand.Bottom = leftOperand.Bottom + rightOperand.Bottom;
            leftOperand.Left = leftOperand.Left + rightOperand.Left;
            leftOperand.Right = leftOperand.Right + rightOperand.Right;
            leftOperand.Top = leftOperand.Top + rightOperand.Top;
            break;

          case SiEMathOperator.Subtraction:
            leftOperand.Bottom = leftOperand.Bottom - rightOperand.Bottom;
            leftOperand.Left = leftOperand.Left - rightOperand.Left;
            leftOperand.Right = leftOperand.Right - rightOperand.Right;
            leftOperand.Top = leftOperand.Top - rightOperand.Top;
            break;

          // Side-by-side division, so a zero side in the parameter yields infinity or NaN for that
          // side.
          case SiEMathOperator.Division:
            leftOperand.Bottom = leftOperand.Bottom / rightOperand.Bottom;
            leftOperand.Left = leftOperand.Left / rightOperand.Left;
            leftOperand.Right = leftOperand.Right / rightOperand.Right;
            leftOperand.Top = leftOperand.Top / rightOperand.Top;
            break;

          case SiEMathOperator.Multiplication:
            leftOperand.Bottom = leftOperand.Bottom * rightOperand.Bottom;
            leftOperand.Left = leftOperand.Left * rightOperand.Left;
            leftOperand.Right = leftOperand.Right * rightOperand.Right;
            leftOperand.Top = leftOperand.Top * rightOperand.Top;
            break;
        }

        result = leftOperand;
      }
      else if (IsNumber(value) && IsNumber(parameter))
      {
        // IsNumber(parameter) already parsed the same text with the same culture, so this parse
        // succeeds.
        double rightOperand = double.Parse(parameter.ToString());
        switch (CurrentMathOperator)
        {
          case SiEMathOperator.Addition:
            result = Sum(value, rightOperand);
            break;

          case SiEMathOperator.Subtraction:
            result = Subtract(value, rightOperand);
            break;

          case SiEMathOperator.Division:
            result = Divide(value, rightOperand);
            break;

          case SiEMathOperator.Multiplication:
            result = Multiply(value, rightOperand);
            break;
        }
      }

      // Numbers always come back as a boxed double, so an integer source gets a double back.
      return result;
    }

    /// <summary>
    /// Mirrors Convert with the inverse operator on each side or number: Addition subtracts,
    /// Subtraction adds, Division multiplies and Multiplication divides. Example: Convert turns 10
    /// with Addition and "5" into 15, and ConvertBack turns 15 back into 10.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      object result = DependencyProperty.UnsetValue;
      if (value is Thickness)
      {
        ThicknessConverter thicknessConverter = new ThicknessConverter();
        Thickness rightOperand = (Thickness)thicknessConverter.ConvertFromInvariantString(parameter.ToString());
        Thickness leftOperand = (Thickness)value;
        switch (CurrentMathOperator)
        {
          case SiEMathOperator.Addition:
            leftOperand.Bottom = leftOperand.Bottom - rightOperand.Bottom;
            leftOperand.Left = leftOperand.Left - rightOperand.Left;
            leftOperand.Right = leftOperand.Right - rightOperand.Right;
            leftOperand.Top = leftOperand.Top - rightOperand.Top;
            break;

          case SiEMathOperator.Subtraction:
            leftOperand.Bottom = leftOperand.Bottom + rightOperand.Bottom;
            leftOperand.Left = leftOperand.Left + rightOperand.Left;
            leftOperand.Right = leftOperand.Right + rightOperand.Right;
            leftOperand.Top = leftOperand.Top + rightOperand.Top;
            break;

          case SiEMathOperator.Division:
            leftOperand.Bottom = leftOperand.Bottom * rightOperand.Bottom;
            leftOperand.Left = leftOperand.Left * rightOperand.Left;
            leftOperand.Right = leftOperand.Right * rightOperand.Right;
            leftOperand.Top = leftOperand.Top * rightOperand.Top;
            break;

          case SiEMathOperator.Multiplication:
            leftOperand.Bottom = leftOperand.Bottom / rightOperand.Bottom;
            leftOperand.Left = leftOperand.Left / rightOperand.Left;
            leftOperand.Right = leftOperand.Right / rightOperand.Right;
            leftOperand.Top = leftOperand.Top / rightOperand.Top;
            break;
        }

        result = leftOperand;
      }
      else if (IsNumber(value) && IsNumber(parameter))
      {
        double rightOperand = double.Parse(parameter.ToString());
        switch (CurrentMathOperator)
        {
          case SiEMathOperator.Addition:
            result = Subtract(value, rightOperand);
            break;

          case SiEMathOperator.Subtraction:
            result = Sum(value, rightOperand);
            break;

          case SiEMathOperator.Division:
            result = Multiply(value, rightOperand);
            break;

          case SiEMathOperator.Multiplication:
            result = Divide(value, rightOperand);
            break;
        }
      }
      return result;
    }

    #endregion IValueConverter
  }
}
