/*
 * Base class for module directories. sif and sifGUI both lazily create and return the same
 * CWPF_SIFWrapper, and directory-flag changes are forwarded to the database's viewChangeManager.
 * isPreWriteOverwritten reports whether this base preWrite has ever run.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TV4Interfaces;


namespace IXRIRIO.TrovisView4Logic
{
    public abstract class CTV4Directory : CBaseDirectory, IDirectoryLayout
    {
        private CWPF_SIFWrapper m_sif;

        private void createSifWrapper()
        {
            m_sif = new CWPF_SIFWrapper(this, m_database);
        }

        public virtual ISIFDataCoreWrapper sif
        {
            get
            {
                if (m_sif == null)
                {
                    createSifWrapper();
                }
                return m_sif;
            }
        }

        public virtual CWPF_SIFWrapper sifGUI
        {
            get
            {
                if (m_sif == null)
                {
                    createSifWrapper();
                }
                return m_sif;
            }
        }

        public CTV4Directory(CBaseDatabase a_database) : base(a_database)
        {
        }

        protected override void onDirectoryFlagsChanged()
        {
            // When no viewChangeManager is assigned, the notification is skipped.
            base.onDirectoryFlagsChanged();

            ((CTV4BaseDatabase)m_database).viewChangeManager?.singalChangedDirectoryFlags(this);
        }

        /// <summary>
        /// Starts true and turns false the first time this base preWrite runs; a subclass override
        /// that never calls it keeps the flag true.
        /// </summary>
        private bool m_bPreWriteOverwritten = true;

        public override IActionResult preWrite(IList<IDelayedOperation> a_delayedOperations)
        {
            m_bPreWriteOverwritten = false;
            return (CSimpleActionResult)true;
        }

        public bool isPreWriteOverwritten
        {
            get
            {
                return m_bPreWriteOverwritten;
            }
        }

        /// <summary>
        /// Reads the plain name; the setter always throws, in line with isNameEditable being false.
        /// </summary>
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

        public int[] columnWidth
        {
            get;
            set;
        }
    }
}
