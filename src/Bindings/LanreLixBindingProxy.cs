/*
 * Holds an arbitrary value in its Data dependency property. Because it derives from Freezable, an
 * instance declared as a resource can resolve bindings on Data against a data context, even for
 * consumers outside the visual tree.
 */
using System.ComponentModel;
using System.Windows;

namespace FenraNo.Bindings {

    public class LanreLixBindingProxy : Freezable {

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt, ob eine Zelle bei einem einzelnen Klick in den Editiermodus geht.")]
        public object Data {
            get {
                return GetValue(DataProperty);
            }
            set {
                SetValue(DataProperty, value);
            }
        }

        // Using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(LanreLixBindingProxy), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Freezable needs this factory for cloning; it returns a fresh proxy with Data unset.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore() {
            return new LanreLixBindingProxy();
        }
    }
}
