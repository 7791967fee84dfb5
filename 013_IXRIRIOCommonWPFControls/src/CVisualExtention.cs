using System;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Finds elements below a control in its visual tree (the parts a template created), depth first.
    /// </summary>
    public static class CVisualExtention
    {
        /// <summary>The first descendant of the given type (or derived from it), null if none.</summary>
        public static DependencyObject getVisualChildByType(this DependencyObject a_parent, Type a_type)
        {
            return findChild(a_parent, child => a_type.IsInstanceOfType(child));
        }

        /// <summary>The first descendant whose Name is a_strName, null if none.</summary>
        public static DependencyObject getVisualChildByName(this DependencyObject a_parent, string a_strName)
        {
            return findChild(a_parent, child => child is FrameworkElement && ((FrameworkElement)child).Name == a_strName);
        }

        private static DependencyObject findChild(DependencyObject a_parent, Func<DependencyObject, bool> a_match)
        {
            if (a_parent == null)
                return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(a_parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(a_parent, i);
                if (a_match(child))
                    return child;
                DependencyObject found = findChild(child, a_match);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
