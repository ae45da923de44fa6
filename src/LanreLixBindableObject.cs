using System;
using System.Windows;

namespace FenraNo
{
    /// <summary>
    /// Base for objects that are held in properties of elements (behaviours, position anchors)
    /// and whose own properties are bound. Only a Freezable receives an inheritance context, so
    /// bindings with ElementName, RelativeSource or the DataContext work on its properties.
    /// </summary>
    public class LanreLixBindableObject : Freezable
    {
        /// <summary>
        /// Creates a new instance of the concrete type, as cloning and freezing require.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }
}
