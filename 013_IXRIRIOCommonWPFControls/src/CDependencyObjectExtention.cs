/*
 * Walks upward from a dependency object, preferring logical parents and falling back to visual
 * ones, until it reaches an object whose type equals or derives from the requested type.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
    public static class CDependencyObjectExtention
    {
        /// <summary>
        /// 親をたどり、指定したTypeの依存関係オブジェクトを返却する
        /// </summary>
        /// <param name="a_obj"></param>
        /// <param name="a_parentType"></param>
        /// <returns></returns>
        public static DependencyObject getLogicalParentByType(this DependencyObject a_obj, Type a_parentType)
        {
            if (a_obj == null)
            {
                return null;
            }

            //Windowから再代表を辿っていき、必要な要素を特定する
            DependencyObject returnVal = a_obj;

            // The starting object is tested before any parent, so an a_obj already of the
            // requested type is returned as is.
            while (!returnVal.GetType().IsSubclassOf(a_parentType) && !returnVal.GetType().Equals(a_parentType))
            {
                // The visual parent is used only when there is no logical parent, which lets the
                // walk continue past elements that have no logical parent.
                returnVal = LogicalTreeHelper.GetParent(returnVal) ?? VisualTreeHelper.GetParent(returnVal);

                // Passing the root without a match leaves null, so callers get null both for no
                // match and for null input.
                if (returnVal == null)
                {
                    break;
                }
            }

            return returnVal;
        }
    }
}
