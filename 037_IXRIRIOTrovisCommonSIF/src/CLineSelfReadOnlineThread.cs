/*
 * Online polling thread whose read group comes from the parent SIF as a CLineXYSelfReadSIF. A flag
 * raised by setConfigChanged stays set until the next createReadGroup clears it, and
 * isConfigChanged reports it, with all three guarded by the same lock.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using TV4Interfaces;
using IXRIRIO.TrovisCommonSIF;

namespace IXRIRIO.TrovisCommonSIF
{
    internal class CLineSelfReadOnlineThread : CBaseOnlineThread
    {
        private bool m_bConfigChanged;

        public CLineSelfReadOnlineThread(IClientConnection a_protocolAdapter, IParentSifForOnlineThread a_parentSif)
            : base(a_protocolAdapter, a_parentSif)
        {
        }

        protected override IList<CReadWriteParameter> createReadGroup()
        {
            lock (this)
            {
                // The flag is cleared inside the same lock as the build, so a setConfigChanged
                // call made after the build still marks the group as changed.
                m_bConfigChanged = false;
                // Throws InvalidCastException if the parent is not a CLineXYSelfReadSIF.
                return ((CLineXYSelfReadSIF)m_parentSif).createReadGroup().Cast<CReadWriteParameter>().ToList();
            }
        }

        protected override bool isConfigChanged()
        {
            lock (this)
            {
                return m_bConfigChanged;
            }
        }

        public void setConfigChanged()
        {
            lock (this)
            {
                m_bConfigChanged = true;
            }
        }
    }
}
