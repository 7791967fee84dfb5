/*
 * Declares the wizard's own entry types as a fixed set of CLayoutEntryType instances. Through the
 * base class's protected ...Internal overrides, each instance answers which value type its entries
 * hold, whether they take properties and which ones, and their condition type. WaitAnimation,
 * Choice and MediaPlayer are elements, with properties and the Element condition type. The other
 * eight are settings with no properties and ConditionType.None. NextMode is a separate two-value
 * enum.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>How a page moves on by itself: No (the user presses Next) or Yes (as soon as Next is allowed).</summary>
    public enum NextMode
    {
        /// <summary>
        /// No is 0, so it is the default value of a NextMode field.
        /// </summary>
        No,
        Yes,
    }

    /// <summary>
    /// The wizard's entry kinds: the navigation and page settings (NextPage, PrevPage, PageID,
    /// AutoNext, Online, AutoOnlineModeChange, DirTreeID, AutoChangeDir), which are no elements and
    /// whose conditions the page evaluates, and the elements WaitAnimation, Choice and MediaPlayer.
    /// </summary>
    public class CTWizardLayoutEntryType : CLayoutEntryType
    {
        /// <summary>
        /// Types are told apart by reference; the private constructor keeps this set the only
        /// instances.
        /// </summary>
        public static readonly CTWizardLayoutEntryType NextPage = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType PrevPage = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType PageID = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType AutoNext = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType Online = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType AutoOnlineModeChange = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType DirTreeID = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType AutoChangeDir = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType WaitAnimation = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType Choice = new CTWizardLayoutEntryType();
        public static readonly CTWizardLayoutEntryType MediaPlayer = new CTWizardLayoutEntryType();

        private CTWizardLayoutEntryType()
        { }

        private bool isElement
        {
            get { return this == WaitAnimation || this == Choice || this == MediaPlayer; }
        }

        /// <summary>
        /// Static fields are initialised in textual order, so this dictionary must stay below the
        /// instances; placed above them its keys would be null, and Add would throw
        /// ArgumentNullException in the type initializer.
        /// </summary>
        private static readonly Dictionary<CLayoutEntryType, Type> ENTRY_VALUE_TYPE_DICT = new Dictionary<CLayoutEntryType, Type>()
        {
            { NextPage, typeof(CLayoutTableEntryPageLinkValue) },
            { PrevPage, typeof(CLayoutTableEntryBoolValue) },
            { PageID, typeof(CLayoutTableEntryIntValue) },
            { AutoNext, typeof(CLayoutTableEntryNextModeValue) },
            { Online, typeof(CLayoutTableEntryBoolValue) },
            { AutoOnlineModeChange, typeof(CLayoutTableEntryBoolValue) },
            { DirTreeID, typeof(CLayoutTableEntryTroDataModelLinkValue) },
            { AutoChangeDir, typeof(CLayoutTableEntryBoolValue) },
            { WaitAnimation, typeof(CLayoutTableEntryIntValue) },
            { Choice, typeof(CLayoutTableEntryChoiceValue) },
            { MediaPlayer, typeof(CLayoutTableEntryLStringValue) },
        };

        /// <summary>
        /// Only the three element types take properties.
        /// </summary>
        protected override bool supportsPropertiesInternal()
        {
            return isElement;
        }

        protected override IList<CPropertyType> getSupportedPropertiesInternal()
        {
            // Each call returns a new collection, so callers cannot change the base list or one
            // another's results; Choice gets the base properties plus MaxDropDownHeight and
            // Persistence.
            if (!isElement)
                return new CPropertyType[0];
            List<CPropertyType> result = new List<CPropertyType>(base.getSupportedPropertiesInternal());
            if (this == Choice)
            {
                result.Add(CTWizardPropertyType.MaxDropDownHeight);
                result.Add(CTWizardPropertyType.Persistence);
            }
            return result;
        }

        protected override Type getValueTypeInternal()
        {
            // Every instance has a key; a new instance left out of ENTRY_VALUE_TYPE_DICT would
            // throw KeyNotFoundException here.
            return ENTRY_VALUE_TYPE_DICT[this];
        }

        protected override ConditionType getConditionTypeInternal()
        {
            return isElement ? ConditionType.Element : ConditionType.None;
        }
    }

    /// <summary>An entry of a wizard page or choice table.</summary>
    public class CTWizardLayoutTableEntry : CLayoutTableEntry
    {
    }
}
