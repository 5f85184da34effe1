/*
 * Wraps one DependencyObject so VisualTreeHelper can read its visual children and parent through
 * the ILinqTree interface. ControlExtends uses it for its recursive descendant walk.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace LinqToVisualTree
{
    public class VisualTreeAdapter : ILinqTree<DependencyObject>
    {
        private DependencyObject _item;

        public VisualTreeAdapter(DependencyObject item)
        {
            _item = item;
        }
        public IEnumerable<DependencyObject> Children()
        {
            // The child count is read once, when enumeration starts. Children added or removed
            // during iteration are not seen, and each child is fetched by index as the caller
            // advances.
            int childrenCount = VisualTreeHelper.GetChildrenCount(_item);
            for (int i = 0; i < childrenCount; i++)
                yield return VisualTreeHelper.GetChild(_item, i);
        }

        public DependencyObject Parent
        {
            get { return VisualTreeHelper.GetParent(_item); }
        }
    }
}
