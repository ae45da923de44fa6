using System;
using System.Windows;

namespace FenraNo.Selectors
{
	/// <summary>
	/// Pairs an exact item type with a style for LanreLixTypeStyleSelector; as dependency properties
	/// both can be set in markup or by binding.
	/// </summary>
	public class LanreLixTypeStyleSelectorContainer : DependencyObject
	{
		public Type TargetType
		{
			get { return (Type)GetValue(TargetTypeProperty); }
			set { SetValue(TargetTypeProperty, value); }
		}


		public Style TargetStyle
		{
			get { return (Style)GetValue(TargetStyleProperty); }
			set { SetValue(TargetStyleProperty, value); }
		}

		public LanreLixTypeStyleSelectorContainer() { }
		public LanreLixTypeStyleSelectorContainer(Type targetType, Style targetStyle)
		{
			TargetType = targetType;
			TargetStyle = targetStyle;
		}


        /// <summary>
        /// Registered without metadata, so both default to null, and a container with a null style
        /// is ignored.
        /// </summary>
        public static readonly DependencyProperty TargetTypeProperty =
            DependencyProperty.Register("TargetType", typeof(Type), typeof(LanreLixTypeStyleSelectorContainer));

        public static readonly DependencyProperty TargetStyleProperty =
            DependencyProperty.Register("TargetStyle", typeof(Style), typeof(LanreLixTypeStyleSelectorContainer));




	}
}
