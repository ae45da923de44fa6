using System;
using System.Globalization;
using System.ComponentModel;

namespace FenraNo.Data {
    /// <summary>
    /// Beutzerdefinierte GroupDescription, die ein Gruppen-Prädikat per Delegate erwartet. <br />
    /// @Resources: <br />
    /// @<a href="http://stackoverflow.com/questions/1669100/create-a-default-groupdescription-so-i-never-have-to-create-this-code-again" />
    /// </summary>
    public class LanreLixDelegateGroupDescription<TItem, TProperty> : GroupDescription
        where TItem : class {
        /// <summary>
        /// Pädikat zur Bestimmung des GourpNames.
        /// </summary>
        private Func<TItem, TProperty> _propertyGetter;
        /// <summary>
        /// Pädikat zur Bestimmung des GourpNames.
        /// </summary>
        public Func<TItem, TProperty> PropertyGetter {
            get {
                return _propertyGetter;
            }
            // Raises PropertyChanged so a view using this description can regroup when the getter
            // is replaced.
            set {
                _propertyGetter = value;
                base.OnPropertyChanged(new PropertyChangedEventArgs("PropertyGetter"));
            }
        }
        public LanreLixDelegateGroupDescription(Func<TItem, TProperty> propertyGetter) {
            this.PropertyGetter = propertyGetter;
        }
        /// <summary>
        /// Items that are not a TItem, or any item while no getter is set, are grouped under the
        /// item itself as the name.
        /// </summary>
        public override object GroupNameFromItem(object item, int level, CultureInfo culture) {
            var typeConvertedItem = item as TItem;
            if (typeConvertedItem != null && this.PropertyGetter != null) {
                return this.PropertyGetter(typeConvertedItem);
            } else {
                return item;
            }
        }
    }
}
