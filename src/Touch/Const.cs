/*
 * Holds the Windows message identifier for touch input notifications.
 */
using System;
using System.Windows.Input;

namespace FenraNo.Touch
{
    public static class Const
    {
        public const Int32 WM_TOUCH = 0x0240; 
    }
}
