/*
 * Keeps the settings in step with the database version: after initialization it listens for
 * version changes on the version table and reapplies its values to the current version each time.
 */
using IXRIRIO.TrovisView4Logic.Database;
using System;

namespace IXRIRIO.TrovisView4Logic
{
    internal class CTV4SettingsDatabase : CSettingsDatabase
    {
        public CTV4SettingsDatabase(string a_strDBFileName, CTV4BaseDatabase a_Database) : base(a_strDBFileName, a_Database)
        {
        }

        /// <summary>
        /// The cast below throws InvalidCastException unless the version table is a
        /// CTV4VersionTable.
        /// </summary>
        protected override void onInitialized()
        {
            base.onInitialized();
            ((CTV4VersionTable)database.versionTableInternal).versionChangedEvent += CTV4SettingsDatabase_versionChangedEvent;
        }

        /// <summary>
        /// Ignores sender and arguments; every version change triggers a full reapply.
        /// </summary>
        private void CTV4SettingsDatabase_versionChangedEvent(object sender, EventArgs e)
        {
            applyValuesToCurrentVersion();
        }
    }
}
