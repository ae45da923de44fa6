namespace FenraNo.CustomControls {
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>Control zur Erfassung von Stylus-Ereignissen</summary>
    public class LanreLixStylusControl : System.Windows.Controls.Control {
        /// <summary>Das zu überwachende Ziel-Element</summary>
        public static readonly DependencyProperty TargetElementProperty =
            DependencyProperty.Register("TargetElement", typeof(FrameworkElement), typeof(LanreLixStylusControl), new FrameworkPropertyMetadata(null, null, null));

        /// <summary>Infos über das aktuelle Stylus-Ereignis</summary>
        public static readonly DependencyProperty StylusDataProperty =
            DependencyProperty.Register("StylusData", typeof(string), typeof(LanreLixStylusControl), new FrameworkPropertyMetadata(string.Empty, null, null));

        /// <summary>StylusMoveEvent auf TargetElement</summary>
        public event EventHandler StylusMove;

        /// <summary>StylusInAirMoveEvent auf TargetElement</summary>
        public event EventHandler StylusInAirMove;

        /// <summary>StylusButtonDownEvent auf TargetElement</summary>
        public event EventHandler StylusButtonDown;

        /// <summary>StylusButtonUpEvent auf TargetElement</summary>
        public event EventHandler StylusButtonUp;

        /// <summary>StylusDownEvent auf TargetElement</summary>
        public event EventHandler StylusDown;

        /// <summary>StylusUpEvent auf TargetElement</summary>
        public event EventHandler StylusUp;

        /// <summary>StylusSystemGestureEvent auf TargetElement</summary>
        public event EventHandler StylusSystemGesture;

        /// <summary>StylusOutOfRangeEvent auf TargetElement</summary>
        public event EventHandler StylusOutOfRange;

        /// <summary>StylusInRangeEvent auf TargetElement</summary>
        public event EventHandler StylusInRange;

        /// <summary>StylusEnterEvent auf TargetElement</summary>
        public event EventHandler StylusEnter;

        /// <summary>StylusLeaveEvent auf TargetElement</summary>
        public event EventHandler StylusLeave;

        /// <summary>Das zu überwachende Element</summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Das zu überwachende Element")]
        public FrameworkElement TargetElement {
            get {
                return (FrameworkElement)this.GetValue(LanreLixStylusControl.TargetElementProperty);
            }

            set {
                this.SetValue(LanreLixStylusControl.TargetElementProperty, value);
            }
        }

        /// <summary>Infos über das aktuelle Stylus-Ereignis</summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Infos über das aktuelle StylusEvent")]
        public string StylusData {
            get {
                return (string)this.GetValue(LanreLixStylusControl.StylusDataProperty);
            }

            set {
                this.SetValue(LanreLixStylusControl.StylusDataProperty, value);
            }
        }

        #region internal methods
        /// <summary>StylusPointDescription PropertyName-Ermittlung</summary>
        /// <param name="currentProperty">StlylusPointProperty</param>
        /// <returns>der Property-Name</returns>
        public static string GetStylusPointPropertyName(StylusPointProperty currentProperty) {
            // Matches by property Id (a Guid) because a StylusPointProperty instance from the
            // event need not be the same object as the static field in StylusPointProperties.
            Guid propertyGuid = currentProperty.Id;

            // A field in Reflection denotes a property
            foreach (FieldInfo fieldInfo in typeof(StylusPointProperties).GetFields()) {
                // Every public field of StylusPointProperties is a static StylusPointProperty, so
                // the object passed to GetValue is ignored and the cast holds for each field.
                StylusPointProperty nameProperty = (StylusPointProperty)fieldInfo.GetValue(currentProperty);

                // Compare unique Guid identifiers
                if (nameProperty.Id == propertyGuid) {
                    // The field name is returned as the readable name, e.g. "NormalPressure" for
                    // the pressure property.
                    return fieldInfo.Name; // return property name
                }
            }

            // A property with no matching field, such as a vendor-specific one, yields this fixed
            // text instead of null, so callers can concatenate it directly.
            return "Not found";
        }
        #endregion

        #region overrides
        /// <summary>Eigenschaft wurde gesetzt</summary>
        /// <param name="e">DP args</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            base.OnPropertyChanged(e);

            // Only TargetElement needs rewiring; every other property change just goes to the base
            // implementation.
            if (e.Property == TargetElementProperty) {
                // removal of handlers from previous targetElement
                FrameworkElement oldTargetElement = e.OldValue as FrameworkElement;

                // Handlers are detached from the old element first so that, after a switch, a
                // former target no longer raises events on this control and its events are not
                // forwarded twice.
                if (oldTargetElement != null) {
                    oldTargetElement.StylusMove -= TargetElement_StylusMove;
                    oldTargetElement.StylusInAirMove -= TargetElement_StylusInAirMove;
                    oldTargetElement.StylusButtonDown -= TargetElement_StylusButtonDown;
                    oldTargetElement.StylusButtonUp -= TargetElement_StylusButtonUp;
                    oldTargetElement.StylusDown -= TargetElement_StylusDown;
                    oldTargetElement.StylusUp -= TargetElement_StylusUp;
                    oldTargetElement.StylusSystemGesture -= TargetElement_SylusSystemGesture;
                    oldTargetElement.StylusOutOfRange -= TargetElement_StylusOutOfRange;
                    oldTargetElement.StylusInRange -= TargetElement_StylusInRange;
                    oldTargetElement.StylusEnter -= TargetElement_StylusEnter;
                    oldTargetElement.StylusLeave -= TargetElement_StylusLeave;
                }

                // registration of handlers for new targetElement
                if (TargetElement != null) {
                    TargetElement.StylusMove += TargetElement_StylusMove;
                    TargetElement.StylusInAirMove += TargetElement_StylusInAirMove;
                    TargetElement.StylusButtonDown += TargetElement_StylusButtonDown;
                    TargetElement.StylusButtonUp += TargetElement_StylusButtonUp;
                    TargetElement.StylusDown += TargetElement_StylusDown;
                    TargetElement.StylusUp += TargetElement_StylusUp;
                    // The handler name is spelled without the t; keep it identical in both the
                    // attach and detach lists or the -= above will not remove it.
                    TargetElement.StylusSystemGesture += TargetElement_SylusSystemGesture;
                    TargetElement.StylusOutOfRange += TargetElement_StylusOutOfRange;
                    TargetElement.StylusInRange += TargetElement_StylusInRange;
                    TargetElement.StylusEnter += TargetElement_StylusEnter;
                    TargetElement.StylusLeave += TargetElement_StylusLeave;
                }
            }
        }

        /// <summary>Inhalt als Bezeichner ausgeben</summary>
        /// <returns>Informationen zur Instanz</returns>
        public override string ToString() {
            // A null TargetElement concatenates as an empty string, giving "LanreLixStylusControl @ ".
            return "LanreLixStylusControl @ " + TargetElement;
        }
        #endregion

        #region EventHandler
        /// <summary>Stylus-Ereignis Move ausgelöst</summary>
        /// <param name="sender">Obkekt as TargetElement</param>
        /// <param name="e">Stylus args</param>
        private void TargetElement_StylusMove(object sender, StylusEventArgs e) {
            // Points are requested relative to TargetElement, so X and Y are in its coordinate
            // space rather than this control's.
            StylusPointCollection stylusPoints = e.GetStylusPoints(TargetElement);
            string result = e.StylusDevice.Name + ": ";

            // One line per point; a move event can carry several batched points, so the text may
            // have many lines.
            foreach (StylusPoint sp in stylusPoints) {
                // PressureFactor is a float in the range 0 to 1; a device without pressure reports
                // a default value rather than no value.
                result += "\t(X=" + sp.X + ", Y=" + sp.Y + "), PressureFactor=" + sp.PressureFactor + ";\n";
            }

            // The description is shared by all points in the collection, so the property list
            // below is written once per event, not once per point.
            StylusPointDescription description = stylusPoints.Description;
            ReadOnlyCollection<StylusPointPropertyInfo> stylusPointProperties = description.GetStylusPointProperties();

            // Get property info around name, min and max and if data exist for 
            foreach (StylusPointPropertyInfo stylusPointPropertyInfo in stylusPointProperties) {
                result += "name=" + GetStylusPointPropertyName(stylusPointPropertyInfo).ToString()
                    + ", min=" + stylusPointPropertyInfo.Minimum + ", max=" + stylusPointPropertyInfo.Maximum
                    + ", IsButton=" + stylusPointPropertyInfo.IsButton + "\n";
            }

            // StylusData is overwritten on every move, so it only ever shows the latest event;
            // other stylus events leave it unchanged.
            this.StylusData = result;

            // Forwarded after StylusData is updated, so subscribers can read the new text inside
            // their handler.
            if (StylusMove != null) {
                // The original sender (the target element) and the original StylusEventArgs are
                // passed on unchanged, so subscribers can cast e back to StylusEventArgs.
                StylusMove(sender, e);
            }
        }

        /// <summary>Stylus-Ereignis InAirMove ausgelöst</summary>
        /// <param name="sender">Obkekt as TargetElement</param>
        /// <param name="e">Stylus args</param>
        private void TargetElement_StylusInAirMove(object sender, StylusEventArgs e) {
            // Like the other forwarders, this only relays the event; none of them update
            // StylusData.
            if (StylusInAirMove != null) {
                StylusInAirMove(sender, e);
            }
        }

        /// <summary>Stylus-Ereignis ButtonDown ausgelöst</summary>
        /// <param name="sender">Obkekt as TargetElement</param>
        /// <param name="e">Stylus args</param>
        private void TargetElement_StylusButtonDown(object sender, StylusEventArgs e) {
            if (StylusButtonDown != null) {
                StylusButtonDown(sender, e);
            }
        }

        /// <summary>Stylus-Ereignis ButtonUp ausgelöst</summary>
        /// <param name="sender">Obkekt as TargetElement</param>
        /// <param name="e">Stylus args</param>
        private void TargetElement_StylusButtonUp(object sender, StylusEventArgs e) {
            if (StylusButtonUp != null) {
                StylusButtonUp(sender, e);
            }
        }

        /// <summary>Stylus-Ereignis Down ausgelöst</summary>
        /// <param name="sender">Obkekt as TargetElement</param>
        /// <param name="e">Stylus args</param>
        private void TargetElement_StylusDown(object sender, StylusEventArgs e) {
            if (StylusDown != null) {
                StylusDown(sender, e);
            }
        }

        /// <summary>Stylus-Ereignis Up ausgelöst</summary>
        /// <param name="sender">Obkekt as TargetElement</param>
        /// <param name="e">Stylus args</param>
        private void TargetElement_StylusUp(object sender, StylusEventArgs e) {
            if (StylusUp != null) {
                StylusUp(sender, e);
            }
        }

        /// <summary>Stylus-Ereignis SystemGesture ausgelöst</summary>
        /// <param name="sender">Obkekt as TargetElement</param>
        /// <param name="e">Stylus args</param>
        private void TargetElement_SylusSystemGesture(object sender, StylusEventArgs e) {
            if (StylusSystemGesture != null) {
                StylusSystemGesture(sender, e);
            }
        }

        /// <summary>Stylus-Ereignis OutOfRange ausgelöst</summary>
        /// <param name="sender">Obkekt as TargetElement</param>
        /// <param name="e">Stylus args</param>
        private void TargetElement_StylusOutOfRange(object sender, StylusEventArgs e) {
            if (StylusOutOfRange != null) {
                StylusOutOfRange(sender, e);
            }
        }

        /// <summary>Stylus-Ereignis InRange ausgelöst</summary>
        /// <param name="sender">Obkekt as TargetElement</param>
        /// <param name="e">Stylus args</param>
        private void TargetElement_StylusInRange(object sender, StylusEventArgs e) {
            if (StylusInRange != null) {
                StylusInRange(sender, e);
            }
        }

        /// <summary>Stylus-Ereignis Enter ausgelöst</summary>
        /// <param name="sender">Obkekt as TargetElement</param>
        /// <param name="e">Stylus args</param>
        private void TargetElement_StylusEnter(object sender, StylusEventArgs e) {
            if (StylusEnter != null) {
                StylusEnter(sender, e);
            }
        }

        /// <summary>Stylus-Ereignis Leave ausgelöst</summary>
        /// <param name="sender">Obkekt as TargetElement</param>
        /// <param name="e">Stylus args</param>
        private void TargetElement_StylusLeave(object sender, StylusEventArgs e) {
            if (StylusLeave != null) {
                StylusLeave(sender, e);
            }
        }
        #endregion
    }
}
