/*
 * Three item notification kinds, none, white and red, numbered 0 to 2.
 */
using System.Windows;

namespace FenraNo.CustomControls
{
    public enum SiEMasterDetailControlItemNotification
    {
        NoNotification,
        WhiteNotification,
        RedNotification
    }
}
