using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo
{
    /// <summary>
    /// Hilfsklasse, um Logical-Tree-Elemente eines <see cref="DependencyObject"/> zu finden.
    /// </summary>
    public static class LanreLixLogicalTreeTools
    {
        /// <summary>
        /// Findet ein <see cref="DependencyObject"/> im Logical-Tree vom Typ <paramref name="childType"/>
        /// </summary>
        /// <param name="childType">Typ des gesuchten Logical-Tree-Elementes.</param>
        /// <returns>Liste der gefundenen Elemente.</returns>
        public static IEnumerable<object> FindChildren(DependencyObject baseVisual, Type childType)
        {
            if (baseVisual == null)
                throw new ArgumentNullException("baseVisual");
            if (childType == null)
                throw new ArgumentNullException("childType");

            // The root itself is never returned. The search starts with its logical children.
            return FindChildrenInternal(new[] { baseVisual }, childType, null);
        }

        /// <summary>
        /// Findet alle Elemente vom Typ <typeparamref name="T"/> im Logical-Tree.
        /// </summary>
        /// <typeparam name="T">Item.</typeparam>
        /// <returns>Liste der gefundenen Elemente</returns>
        public static IEnumerable<T> FindChildren<T>(DependencyObject baseVisual)
        {
            if (baseVisual == null)
                throw new ArgumentNullException("baseVisual");

            // Results come lazily, level by level, with shallower elements first.
            foreach (var child in FindChildrenInternal(new[] { baseVisual }, typeof(T), null))
                yield return (T)child;
        }

        /// <summary>
        /// Findet ein <see cref="DependencyObject"/> im Logical-Tree vom Typ <paramref name="childType"/> und mit dem Namen <paramref name="name"/>.
        /// </summary>
        private static object FindChildInternal(DependencyObject parent, Type childType, string name)
        {
            // Returns the first match in breadth-first order, which is the shallowest one, or
            // null.
            var children = FindChildrenInternal(new[] { parent }, childType, name).GetEnumerator();
            if (children.MoveNext())
                return children.Current;

            return null;
        }

        /// <summary>
        /// Findet ein <see cref="DependencyObject"/> im Logical-Tree vom Typ <paramref name="childType"/> und mit dem Namen <paramref name="name"/>.
        /// </summary>
        private static IEnumerable<object> FindChildrenInternal(IEnumerable<DependencyObject> parents, Type childType, string name)
        {
            List<DependencyObject> newParents = new List<DependencyObject>();

            foreach (var child in GetChildren(parents))
            {
                if (child != null)
                {
                    if ((childType == null || childType.IsInstanceOfType(child)) && (name == null || ((child is FrameworkElement) && name.Equals(((FrameworkElement)child).Name, StringComparison.InvariantCulture))))
                        yield return child;

                    // Non-DependencyObject children such as strings can match but are not searched
                    // further.
                    if (child is DependencyObject)
                        newParents.Add((DependencyObject)child);
                }
            }

            if (newParents.Count != 0)
            {
                foreach (var child in FindChildrenInternal(newParents, childType, name))
                    yield return child;
            }
        }

        /// <summary>
        /// Gibt alle Kindelemente der angegebenen Elemente zurück.
        /// </summary>
        public static IEnumerable<object> GetChildren(IEnumerable<DependencyObject> parents)
        {
            if (parents == null)
                throw new ArgumentNullException("parents");

            foreach (var parent in parents)
            {
                foreach (var child in LogicalTreeHelper.GetChildren(parent))
                {
                    yield return child;
                }
            }
        }


    }
}
