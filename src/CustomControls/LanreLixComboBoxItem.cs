using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
	/// <summary>
	/// Modified ComboBoxItem Control
	/// </summary>
	public class LanreLixComboBoxItem : ComboBoxItem
	{
        #region Style

        /// <summary>
        /// Makes WPF use the theme style keyed by LanreLixComboBoxItem for these containers.
        /// </summary>
        static LanreLixComboBoxItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixComboBoxItem),
                new FrameworkPropertyMetadata(typeof(LanreLixComboBoxItem)));
        }

        #endregion
	}
}
