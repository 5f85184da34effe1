/*
 * Extension methods that walk every element below a given element in the visual tree. The walk is
 * depth-first and pre-order, and an overload keeps only elements of a chosen type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LinqToVisualTree;

namespace Prironor.calnoNo.WindowsPhone
{
    public static class ControlExtends
    {
        public static IEnumerable<DependencyObject> Descendants(this DependencyObject item)
        {
            var adapter = new VisualTreeAdapter(item);
            foreach (var child in adapter.Children())
            {
                yield return child;
                // Each child's own subtree is yielded before its next sibling. For a panel holding
                // a border that contains a text block, the order is the border, then the text
                // block, then the panel's next child.
                foreach (var grandChild in child.Descendants())
                {
                    yield return grandChild;
                }
            }
        }

        public static IEnumerable<DependencyObject> Descendants<T>(this DependencyObject item)
        {
            // This filters with "is T" but does not cast, so callers still get DependencyObject
            // items. Nothing is walked until the result is enumerated.
            return from i in item.Descendants()
                   where i is T
                   select i;
        }
    }
}
