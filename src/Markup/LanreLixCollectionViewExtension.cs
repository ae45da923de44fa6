using System;
using System.Windows;
using System.Windows.Data;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;

namespace FenraNo.Markup
{
   /// <summary>
   /// This Extension can be used as a DataSource instead of ObjectDataProvider.
   /// It encapsulates an ICollectionView and has the advantage, that the FilterValue can be bound in every library.
   /// It will be much slower as ObjectDataProvide. Also the SortCriterions cannot be bound.
   /// 
   ///  <Style TargetType="FenraNo:LanreLixIconFlag" BasedOn="{StaticResource {x:Type FenraNo:LanreLixIconFlag}}">
   ///     <Setter Property="ItemsSource" Value="{FenraNo:LanreLixCollectionView {Binding Source={StaticResource dpApp}, Path=Options.TagPoolItems}, ValuePath=Name, FilterValue={Binding Path=TextValue, RelativeSource={RelativeSource Mode=FindAncestor, AncestorType=FenraNo:SiCXTextPropertyEditorControl}}}" />
   ///  </Style>
   /// </summary>
   public class LanreLixCollectionViewExtension : LanreLixCollectionViewExtensionBase
   {
      /// <summary>
      /// The Filter Value, which will be bound to an existend value
      /// </summary>
      public object FilterValue { get; set; }

      /// <summary>
      /// UnsetValue means no filtering, so by default every item passes the filter.
      /// </summary>
      public LanreLixCollectionViewExtension()
      {
         FilterValue = DependencyProperty.UnsetValue;
      }

      internal override LanreLixCollectionViewExpression CreateExpressionOverrideable(IServiceProvider serviceProvider)
      {
         var expr = new LanreLixCollectionViewExpression(this);
         // The filter must be stored before the result is read, otherwise GetResult would see an
         // unfiltered view.
         expr.UpdateSelection(FilterValue);
         return expr;
      }

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         var expr = CreateExpression(serviceProvider);
         // The result is computed once at load time; later changes to the source are not pushed to
         // this target.
         return expr.GetResult(FilterValue);
      }

   }
}
