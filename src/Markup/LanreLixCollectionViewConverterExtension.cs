using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Markup;

namespace FenraNo.Markup
{
   /// <summary>
   /// This Extension can be used as a converter for Keyboard-Focus, Controls etc..
   /// It encapsulates an ICollectionView and has the advantage, that the FilterValue can be bound in every library.
   /// It will be much slower as ObjectDataProvide. Also the SortCriterions cannot be bound.
   /// 
   ///     <Style TargetType="FenraNo:LanreLixTextBoxAutocomplete">
   ///       <Setter Property="ItemsSource" Value="{FenraNo:LanreLixCollectionView Binding PropertyDescription.DataSource, ReturnValue=List}" />
   ///       <Setter Property="Text" Value="{Binding Path=Text, Mode=OneWayToSource}" />
   ///       <Setter Property="TextPath" Value="Name" />
   ///       <Style.Triggers>
   ///         <Trigger Property="Tag" Value="Standard">
   ///           <Setter Property="FenraNo.Markup.LanreLixPropertyBindingExtension.Bindings">
   ///             <Setter.Value>
   ///               <FenraNo:BindingCollection>
   ///                 <FenraNo:LanreLixPropertyBinding Property="Source" Target="{Binding Path=(Focus)}" TargetObject="{Binding RelativeSource={RelativeSource Self}}" 
   ///                                                Binding="{FenraNo:LanreLixCollectionView Binding PropertyDescription.DataSource, ValuePath=Name}" 
   ///                                                Mode="OneWay" />
   ///               </FenraNo:BindingCollection>
   ///             </Setter.Value>
   ///           </Setter>
   ///         </Trigger>
   ///       </Style.Triggers>
   ///     </Style>
   /// </summary>
   public class LanreLixCollectionViewConverterExtension : LanreLixCollectionViewExtensionBase
   {
      /// <summary>
      /// Acts both as the view holder and as the converter, so the outer binding can recompute when
      /// the view changes.
      /// </summary>
      private class CollectionViewConverterExpression : LanreLixCollectionViewExpression, IValueConverter
      {
         private readonly BindingExpressionBase _bindingExpr;

         public CollectionViewConverterExpression(LanreLixCollectionViewExtensionBase collectionViewExtension, BindingExpressionBase bindingExpr)
            : base(collectionViewExtension)
         {
            _bindingExpr = bindingExpr;
         }

         protected override void OnCollectionViewChanged(ListCollectionView oldValue, ListCollectionView newValue)
         {
            base.OnCollectionViewChanged(oldValue, newValue);
            // A new view means the earlier converted value is stale, so the owning binding is told
            // to re-read its target.
            if (_bindingExpr != null)
               _bindingExpr.UpdateTarget();
         }

         public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
         {
            object result = GetResult(value);
            // UnsetValue rather than null lets the binding use its FallbackValue when nothing
            // matches.
            if (result == null)
               result = DependencyProperty.UnsetValue;
            return result;
         }

         public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
         {
            throw new NotImplementedException();
         }
      }

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         var pvt = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
         if (pvt == null)
            return this;

         // Inside templates the markup is evaluated again for each real target, so the extension
         // itself is returned here.
         if (pvt.TargetObject == null || pvt.TargetObject.GetType().FullName == "System.Windows.SharedDp")
            return this;

         return CreateExpression(serviceProvider);
      }

      internal override LanreLixCollectionViewExpression CreateExpressionOverrideable(IServiceProvider serviceProvider)
      {
         var pvt = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
         // The target is a BindingExpressionBase only when this extension is used as a binding's
         // converter; otherwise no refresh is wired.
         return new CollectionViewConverterExpression(this, pvt.TargetObject as BindingExpressionBase);
      }
   }
}
