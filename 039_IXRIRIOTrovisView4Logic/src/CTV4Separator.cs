/*
 * Base for separators in this view layer: the name cannot be edited, setting currentLanguageName
 * throws InvalidOperationException, and separator flag changes are signalled to the view change
 * manager.
 */
using System;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.TrovisView4Logic
{
    public abstract class CTV4Separator : CBaseSeparator
    {
        public CTV4Separator(CBaseDatabase a_database)
        :base (a_database)
        {
        }
        public virtual string currentLanguageName
        {
            get
            {
                return name;
            }

            set
            {
                throw new InvalidOperationException();
            }
        }
        public virtual bool isNameEditable
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Base handling runs before the view signal.
        /// </summary>
        protected override void onSeparatorFlagsChanged()
        {
            base.onSeparatorFlagsChanged();
            ((CTV4BaseDatabase)m_database).viewChangeManager?.singalChangedSeparatorFlags(this);
        }
    }
}
