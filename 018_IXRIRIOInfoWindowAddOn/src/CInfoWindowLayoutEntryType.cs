/*
 * Adds two enum-like layout entry types, LinkButton and LinkContainer, and answers the base
 * class's per-type queries from static dictionaries keyed by these instances. Each override looks
 * itself up in the matching dictionary and falls back to the base implementation only when it has
 * no entry. Both instances have identical settings: they support properties, share one property
 * list ending with the link property, use a dummy entry value type and report the Panel condition
 * type. C# runs static initializers in textual order, so the two instances must stay declared
 * above the dictionaries. Moved below, they would still be null when used as keys, and Dictionary
 * rejects null keys.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.InfoWindowAddOn
{
    public class CInfoWindowLayoutEntryType : CLayoutEntryType
    {
        public static readonly CInfoWindowLayoutEntryType LinkButton = new CInfoWindowLayoutEntryType();
        public static readonly CInfoWindowLayoutEntryType LinkContainer = new CInfoWindowLayoutEntryType();

        /// <summary>
        /// The private constructor means LinkButton and LinkContainer are the only instances, so
        /// callers can compare entry types with == by reference, as the manager control does.
        /// </summary>
        private CInfoWindowLayoutEntryType()
        { }

        /// <summary>
        /// Each instance appears in all four dictionaries, so for these two the base fallback is
        /// not reached unless a dictionary entry is removed.
        /// </summary>
        protected override bool supportsPropertiesInternal()
        {
            if (SUPPORTS_PROPERTIES.ContainsKey(this))
                return SUPPORTS_PROPERTIES[this];

            // otherwise
            return base.supportsPropertiesInternal();
        }

        /// <summary>
        /// The stored array is returned as IList, so callers get a fixed-size view of one shared
        /// static array: Add throws NotSupportedException, and writing an element changes it for
        /// every later caller.
        /// </summary>
        protected override IList<CPropertyType> getSupportedPropertiesInternal()
        {
            if (SUPPORTED_PROPERTIES.ContainsKey(this))
                return SUPPORTED_PROPERTIES[this];

            // otherwise
            return base.getSupportedPropertiesInternal();
        }

        protected override Type getValueTypeInternal()
        {
            if (ENTRY_VALUE_TYPE_DICT.ContainsKey(this))
                return ENTRY_VALUE_TYPE_DICT[this];

            // otherwise
            return base.getValueTypeInternal();
        }

        protected override ConditionType getConditionTypeInternal()
        {
            if (CONDITION_TYPE_DICT.ContainsKey(this))
                return CONDITION_TYPE_DICT[this];

            // otherwise
            return base.getConditionTypeInternal();
        }


        #region Protected Dictionaries

        private static readonly Dictionary<CLayoutEntryType, bool> SUPPORTS_PROPERTIES = new Dictionary<CLayoutEntryType, bool>()
        {
            { LinkButton, true },
            { LinkContainer, true } 
        };

        /// <summary>
        /// The two lists are separate but identical arrays, so a property added for one type must
        /// also be added to the other if both are to keep accepting the same properties.
        /// </summary>
        private static readonly Dictionary<CLayoutEntryType, CPropertyType[]> SUPPORTED_PROPERTIES = new Dictionary<CLayoutEntryType, CPropertyType[]>()
        {
            {
                LinkButton, new CPropertyType[] {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth, 
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth, 
                    CPropertyType.MaxHeight, 
                    CPropertyType.LeftMargin, 
                    CPropertyType.TopMargin, 
                    CPropertyType.RightMargin, 
                    CPropertyType.BottomMargin, 
                    CPropertyType.HorizontalAlignment, 
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.Background,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                    CInfoWindowPropertyType.link,
                }
            },
            {
                LinkContainer, new CPropertyType[] {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth, 
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth, 
                    CPropertyType.MaxHeight, 
                    CPropertyType.LeftMargin, 
                    CPropertyType.TopMargin, 
                    CPropertyType.RightMargin, 
                    CPropertyType.BottomMargin, 
                    CPropertyType.HorizontalAlignment, 
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.Background,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                    CInfoWindowPropertyType.link,
                }
            }
        };

        /// <summary>
        /// Both types map to CLayoutTableEntryDummyValue, the value type returned by
        /// getValueTypeInternal.
        /// </summary>
        private static readonly Dictionary<CLayoutEntryType, Type> ENTRY_VALUE_TYPE_DICT = new Dictionary<CLayoutEntryType, Type>()
        {
            { LinkButton, typeof(CLayoutTableEntryDummyValue) },            
            { LinkContainer, typeof(CLayoutTableEntryDummyValue) },            
        };

        /// <summary>
        /// Both types report ConditionType.Panel through getConditionTypeInternal.
        /// </summary>
        private static readonly Dictionary<CLayoutEntryType, ConditionType> CONDITION_TYPE_DICT = new Dictionary<CLayoutEntryType, ConditionType>()
        {
            { LinkButton, ConditionType.Panel },
            { LinkContainer, ConditionType.Panel },
        };
        #endregion
    }
}
