/*
 * Interpolates linearly between two endpoints and writes the result into a chosen property of the
 * element the behavior is attached to. The factor lives on that element as an attached property
 * named "Factor" followed by FactorIndex, so several behaviors on one element can share a factor
 * or use separate ones. A change of that attached value reaches each matching behavior through
 * FactorPropertyChanged, which stores the value and recomputes CurrentValue. The CurrentValue
 * change callback then copies the result into TargetProperty on the element. Changing an endpoint
 * or summand takes the same recompute path.
 */
using System.Windows.Interactivity;
using System.Windows;

namespace FenraNo.Behaviors {
    public class LanreLixScalarBehavior: Behavior<UIElement> {

        #region Factors
        /// <summary>
        /// The factor used by UpdateValue; it is set only through SetFactorInternal, not through
        /// the property system.
        /// </summary>
        private double factor;
        /// <summary>
        /// Faktor im bereich 0-1,<br />
        /// z.B. 0.5 wird rechnen: @LanreLixScalarBehavior.ValueAt0 + @LanreLixScalarBehavior.SummandAt0 + (( @LanreLixScalarBehavior.ValueAt1 + @LanreLixScalarBehavior.SummandAt1 ) - ( @LanreLixScalarBehavior.ValueAt0 + @LanreLixScalarBehavior.SummandAt0 )) * 0.5
        /// </summary>
        public double Factor {
            get { return this.factor; }
            // While attached, the value goes into the element's attached factor property, where it
            // is clamped to 0..1 and comes back through FactorPropertyChanged to
            // SetFactorInternal. Otherwise it is stored as given, without that clamping.
            set {
                if(this.factorProperty != null && this.AssociatedObject != null)
                    this.AssociatedObject.SetValue(this.factorProperty, value);
                else
                    this.SetFactorInternal(value);
           }
        }
        private void SetFactorInternal(double value) {
            this.factor = value;
            this.UpdateValue();
        }
        #endregion

        public double ValueAt0 {
            get { return (double)GetValue(ValueAt0Property); }
            set { SetValue(ValueAt0Property, value); }
        }

        /// <summary>
        /// Identifiziert das abhängige Attribut ValueAt0.
        /// </summary>
        public static readonly DependencyProperty ValueAt0Property = DependencyProperty.Register(
            "ValueAt0",
            typeof(double),
            typeof(LanreLixScalarBehavior),
            new PropertyMetadata(
                0d,
                ValuePropertyChanged));

        public double ValueAt1 {
            get { return (double)GetValue(ValueAt1Property); }
            set { SetValue(ValueAt1Property, value); }
        }

        /// <summary>
        /// Identifiziert das abhängige Attribut ValueAt1.
        /// </summary>
        public static readonly DependencyProperty ValueAt1Property = DependencyProperty.Register(
            "ValueAt1",
            typeof(double),
            typeof(LanreLixScalarBehavior),
            new PropertyMetadata(
                0d,
                ValuePropertyChanged));

       public double SummandAt0 {
            get { return (double)GetValue(SummandAt0Property); }
            set { SetValue(SummandAt0Property, value); }
        }

        /// <summary>
        /// Identifiziert das abhängige Attribut SummandAt0.
        /// </summary>
        public static readonly DependencyProperty SummandAt0Property = DependencyProperty.Register(
            "SummandAt0",
            typeof(double),
            typeof(LanreLixScalarBehavior),
            new PropertyMetadata(
                0d,
                ValuePropertyChanged));

        public double SummandAt1 {
            get { return (double)GetValue(SummandAt1Property); }
            set { SetValue(SummandAt1Property, value); }
        }

        /// <summary>
        /// Identifiziert das abhängige Attribut SummandAt1.
        /// </summary>
        public static readonly DependencyProperty SummandAt1Property = DependencyProperty.Register(
            "SummandAt1",
            typeof(double),
            typeof(LanreLixScalarBehavior),
            new PropertyMetadata(
                0d,
                ValuePropertyChanged));

        /// <summary>
        /// Bezeichnerfeld für die Eigenschaft CurrentValue.
        /// </summary>
        private static readonly DependencyPropertyKey CurrentValuePropertyKey = DependencyProperty.RegisterReadOnly(
            "CurrentValue",
            typeof(double),
            typeof(LanreLixScalarBehavior),
            new PropertyMetadata(0d, CurrentValuePropertyChanged));

        /// <summary>
        /// Identifiziert das abhängige Attribut CurrentValue.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty = CurrentValuePropertyKey.DependencyProperty;

        /// <summary>
        /// Liefert den aktuellen berechneten Wert.
        /// </summary>
        public double CurrentValue {
            get { return (double)GetValue(CurrentValuePropertyKey.DependencyProperty); }
            private set { SetValue(CurrentValuePropertyKey, value); }
        }

        /// <summary>
        /// Fires only when the computed value actually changes, so OnAttached and
        /// TargetPropertyPropertyChanged push the value themselves.
        /// </summary>
        private static void CurrentValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            var behavior = sender as LanreLixScalarBehavior;
            if(behavior != null) {
                behavior.UpdateList((double)args.NewValue);
            }
        }

        /// <summary>
        /// Writes the value onto the associated element and does nothing before attach or while
        /// TargetProperty is null. The target property must accept a double, because SetValue
        /// rejects values of the wrong type.
        /// </summary>
        private void UpdateList(double value) {
            if(this.AssociatedObject != null) {
                var prop = this.TargetProperty;
                if(prop != null) {
                    this.AssociatedObject.SetValue(prop, value);
                }
            }
        }

        /// <summary>
        /// Liefert oder setzt die Zieleigenschaft.
        /// </summary>
        public DependencyProperty TargetProperty {
            get { return (DependencyProperty)GetValue(TargetPropertyProperty); }
            set { SetValue(TargetPropertyProperty, value); }
        }

        /// <summary>
        /// Identifiziert das abhängige Attribut TargetProperty.
        /// </summary>
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.Register(
            "TargetProperty",
            typeof(DependencyProperty),
            typeof(LanreLixScalarBehavior),
            new FrameworkPropertyMetadata(
                null,
                TargetPropertyPropertyChanged));

        /// <summary>
        /// A new target receives the current value at once instead of waiting for the next
        /// recompute.
        /// </summary>
        private static void TargetPropertyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            var behavior = sender as LanreLixScalarBehavior;
            if(behavior != null) {
                behavior.UpdateList(behavior.CurrentValue);
            }
        }

        /// <summary>
        /// Shared by ValueAt0, ValueAt1, SummandAt0 and SummandAt1, so changing any endpoint
        /// recomputes CurrentValue with the stored factor.
        /// </summary>
        private static void ValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            var behavior = sender as LanreLixScalarBehavior;
            if(behavior != null) {
                behavior.UpdateValue();
            }
        }

        /// <summary>
        /// Each endpoint is its value plus its summand. Example: ValueAt0 10, SummandAt0 2,
        /// ValueAt1 20, SummandAt1 0 and factor 0.25 give 12 + (20 - 12) * 0.25 = 14. Factor 0
        /// yields the first endpoint and factor 1 the second.
        /// </summary>
        private void UpdateValue() {
            var valueAt0 = this.ValueAt0 + this.SummandAt0;
            var valueAt1 = this.ValueAt1 + this.SummandAt1;

            // The private setter goes through the read-only key, so outside code can read
            // CurrentValue but not set it; the assignment raises CurrentValuePropertyChanged when
            // the value differs.
            this.CurrentValue = valueAt0 + (valueAt1 - valueAt0) * this.factor;
        }


        private DependencyProperty factorProperty;
        /// <summary>
        /// Resolved lazily from the name "Factor" plus FactorIndex (index 1 gives "Factor1") and
        /// cached until FactorIndexPropertyChanged clears the cache.
        /// </summary>
        public DependencyProperty FactorProperty {
            get {
                if(this.factorProperty == null) {
                    var index = this.FactorIndex;
                    this.factorProperty = LanreLixWpfTools.GetProperty(this, "Factor" + index);
                }
                return this.factorProperty;
            }
        }

        /// <summary>
        /// The factor is read from the element first, so CurrentValue is recomputed before it is
        /// pushed to the target.
        /// </summary>
        protected override void OnAttached() {
            base.OnAttached();
            this.SetFactorInternal((double)this.AssociatedObject.GetValue(this.FactorProperty));
            // Pushes explicitly because CurrentValue may be unchanged, for example still 0 when
            // all endpoints are 0, and then its change callback does not fire.
            this.UpdateList(this.CurrentValue);
        }


        /// <summary>
        /// Each factor property is an attached double that defaults to 0 and uses the shared change
        /// and coercion callbacks.
        /// </summary>
        private static DependencyProperty RegisterFactorPropertyInternal(string name) {
            return DependencyProperty.RegisterAttached(name, typeof(double), typeof(LanreLixScalarBehavior),
                new PropertyMetadata(
                    0d,
                    FactorPropertyChanged,
                    CoerceFactorCallback));
        }
        /// <summary>
        /// The attached value belongs to the element, so each behavior on it whose FactorProperty
        /// is the changed property receives the new factor; behaviors with another FactorIndex
        /// ignore it.
        /// </summary>
        private static void FactorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            foreach(DependencyObject behavior in Interaction.GetBehaviors(sender)) {
                var scalarBehavior = behavior as LanreLixScalarBehavior;
                if(scalarBehavior != null && scalarBehavior.FactorProperty == args.Property) {
                    scalarBehavior.SetFactorInternal((double)args.NewValue);
                }
            }
        }
        /// <summary>
        /// Clamps to the 0..1 range: 1.5 becomes 1 and -0.2 becomes 0.
        /// </summary>
        private static object CoerceFactorCallback(DependencyObject d, object baseValue) {
            var val = (double)baseValue;
            if(val < 0) return 0d;
            else if(val > 1) return 1d;
            else return val;
        }

        /// <summary>
        /// Liefert oder setzt den FactorIndex.
        /// </summary>
        public int FactorIndex {
            get { return (int)GetValue(FactorIndexProperty); }
            set { SetValue(FactorIndexProperty, value); }
        }

        /// <summary>
        /// Identifiziert das abhängige Attribut FactorIndex.
        /// </summary>
        public static readonly DependencyProperty FactorIndexProperty = DependencyProperty.Register(
            "FactorIndex",
            typeof(int),
            typeof(LanreLixScalarBehavior),
            new FrameworkPropertyMetadata(
                0,
                FactorIndexPropertyChanged));

        /// <summary>
        /// A new index selects a different attached property, so the cached one is dropped and the
        /// factor is read again from the new one.
        /// </summary>
        private static void FactorIndexPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            var behavior = sender as LanreLixScalarBehavior;
            if(behavior != null) {
                int newValue = (int)args.NewValue;
                behavior.factorProperty = null;
                // Before attach there is no element, so the attached value is read from the
                // behavior itself, which is a DependencyObject too.
                DependencyObject source = behavior.AssociatedObject ?? (DependencyObject)behavior;
                behavior.SetFactorInternal((double)source.GetValue(behavior.FactorProperty));
            }
        }

        public static readonly DependencyProperty Factor0Property = RegisterFactorPropertyInternal("Factor0");
        public static double GetFactor0(DependencyObject obj) {
            return (double)obj.GetValue(Factor0Property);
        }
        public static void SetFactor0(DependencyObject obj, double value) {
            obj.SetValue(Factor0Property, value);
        }

        public static readonly DependencyProperty Factor1Property = RegisterFactorPropertyInternal("Factor1");
        public static double GetFactor1(DependencyObject obj) {
            return (double)obj.GetValue(Factor1Property);
        }
        public static void SetFactor1(DependencyObject obj, double value) {
            obj.SetValue(Factor1Property, value);
        }
    }
}
