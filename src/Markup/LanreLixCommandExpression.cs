/*
 * Turns an adapter expression into an ICommand whose explicit interface members forward to the
 * protected abstract CanExecute and Execute that subclasses override.
 */
using System.Windows;
using System.Windows.Input;

namespace FenraNo.Markup {
   public abstract class LanreLixCommandExpression<TObject> : LanreLixAdapterExpression<TObject>, ICommand {

      protected LanreLixCommandExpression(TObject targetObject, DependencyProperty targetProperty)
         : base(targetObject, targetProperty) {
      }

      /// <summary>
      /// Handlers are attached to CommandManager.RequerySuggested, so subclasses signal changes by
      /// calling CommandManager.InvalidateRequerySuggested.
      /// </summary>
      public event System.EventHandler CanExecuteChanged {
         add {
            CommandManager.RequerySuggested += value;
         }
         remove {
            CommandManager.RequerySuggested -= value;
         }
      }

      protected abstract bool CanExecute(object parameter);

      bool ICommand.CanExecute(object parameter) {
         return CanExecute(parameter);
      }

      protected abstract void Execute(object parameter);


      void ICommand.Execute(object parameter) {
         Execute(parameter);
      }
   }
}
