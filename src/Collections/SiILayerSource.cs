using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FenraNo.Collections
{
    /// <summary>
    /// Defines the content that is consumed by a layer object.
    /// </summary>
    public interface SiILayerSource
    {
        /// <summary>
        /// Gets the list of layers that will receive the visual content produced by the layer consumer.
        /// </summary>
        IList<IList> Layers { get; }

        /// <summary>
        /// Retrieves the associated layer of the specified item.
        /// </summary>
        /// <param name="item">The item to looking for its layer.</param>
        /// <returns>The associated list which denotes the layer.</returns>
        IList GetLayerOf(UIElement item);

        /// <summary>
        /// Adds a logical child to the <see cref="SiILayerSource"/> implementer.
        /// </summary>
        /// <param name="child">The logical child to add.</param>
        void AddLogicalChild(object child);

        /// <summary>
        /// Removes a logical child from the <see cref="SiILayerSource"/> implementer.
        /// </summary>
        /// <param name="child">The logical child to remove.</param>
        void RemoveLogicalChild(object child);
    }
}
