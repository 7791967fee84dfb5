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
    }
}
