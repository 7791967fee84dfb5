using System;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
    public static class CVisualExtention
    {
        /// <summary>
        /// The element itself or the nearest visual parent of the type (or a subclass), climbing
        /// the logical tree where an element has no visual parent (text content); null if none.
        /// </summary>
        public static DependencyObject getVisualParentByType(this DependencyObject a_obj, Type a_parentType)
        {
            DependencyObject element = a_obj;
            while (element != null && !a_parentType.IsInstanceOfType(element))
                element = (element is Visual ? VisualTreeHelper.GetParent(element) : null) ?? LogicalTreeHelper.GetParent(element);
            return element;
        }

        /// <summary>The first visual descendant of the type (or a subclass), depth first; null if none.</summary>
        public static DependencyObject getVisualChildByType(this DependencyObject a_parent, Type a_type)
        {
            return findVisualChild(a_parent, child => a_type.IsInstanceOfType(child));
        }

        /// <summary>The first visual descendant whose Name is a_strName, depth first; null if none.</summary>
        public static DependencyObject getVisualChildByName(this DependencyObject a_parent, string a_strName)
        {
            return findVisualChild(a_parent, child => child is FrameworkElement && ((FrameworkElement)child).Name == a_strName);
        }

        private static DependencyObject findVisualChild(DependencyObject a_parent, Func<DependencyObject, bool> a_match)
        {
            for (int i = 0; a_parent is Visual && i < VisualTreeHelper.GetChildrenCount(a_parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(a_parent, i);
                DependencyObject found = a_match(child) ? child : findVisualChild(child, a_match);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
