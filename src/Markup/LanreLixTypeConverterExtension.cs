using System;
using System.ComponentModel;
using System.Windows.Markup;

namespace FenraNo.Markup
{
	/// <summary>
	/// This exetnsion converts a string value to the desired type, without having access to a type converter.
	/// For example, this can be used to assign BindingModes (i.e. TwoWay or OneWay) to a property in the LanreLixControlBinding style, 
	/// even if LanreLixTargetTypeConverter hasn't implemented this conversion.
	/// 
	/// For example:
	///  <Style.Setters>
	///     <Setter Property="FenraNo.Markup.LanreLixPropertyBindingExtension.Bindings">
	///        <Setter.Value>
	///           <FenraNo:BindingCollection>
	///              <FenraNo:BindingCollection.Source>
	///                 <FenraNo:LanreLixPropertyBinding Property="Background" Target="{Binding RelativeSource={RelativeSource FindAncestor, AncestorType=TabItem}}" Binding="{Binding Source=Color, Mode={FenraNo:LanreLixTypeConverter TwoWay}}" />
	///              </FenraNo:BindingCollection.Source>
	///           </FenraNo:BindingCollection>
	///        </Setter.Value>
	///     </Setter>
	///  </Style.Setters>
	/// </summary>
	public class LanreLixTypeConverterExtension : MarkupExtension
	{
		/// <summary>
		/// The attribute names "targetType", matching the constructor parameter, so markup can pass
		/// the type positionally.
		/// </summary>
		[ConstructorArgument("targetType")]
		public Type TargetType { get; set; }

		public object Value { get; set; }

		public LanreLixTypeConverterExtension() { }

		public LanreLixTypeConverterExtension(Type targetType)
		{
			TargetType = targetType;
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			// The provider is passed as an ITypeDescriptorContext only when it implements that
			// interface; otherwise null is passed.
			return LanreLixTargetTypeConverter.Convert(Value, TargetType, serviceProvider as ITypeDescriptorContext);
		}

	}
}
