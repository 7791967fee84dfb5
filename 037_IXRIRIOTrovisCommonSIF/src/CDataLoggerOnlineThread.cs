/*
 * Builds the read group for a data logger's online polling by splitting its capacity into chunks
 * no larger than the per-request parameter limit, and records each chunk's byte size. The capacity
 * used is cached so isConfigChanged can report when the group should be rebuilt.
 */
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.TrovisCommonSIF
{
	/// <summary>
	/// thread for online value updating
	/// </summary>
    class CDataLoggerOnlineThread : CBaseOnlineThread
    {
		/// <summary>
		/// Starts at -1 so any non-negative capacity counts as a change before the first group is
		/// built.
		/// </summary>
		private int m_nCapacity = -1;
		private Dictionary<string, int> m_sizeDict = new Dictionary<string, int>();
		public CDataLoggerOnlineThread(IClientConnection a_protocolAdapter, IParentSifForOnlineThread a_parentSif) :
			base(a_protocolAdapter, a_parentSif)
		{
		}

		#region CBaseOnlineThread Members

		protected override bool isConfigChanged()
		{
			return (m_nCapacity != ((CCELDataLoggerSIF)m_parentSif).capacity);
		}

		protected override IList<CReadWriteParameter> createReadGroup()
		{
			List<CReadWriteParameter> parameterList = new List<CReadWriteParameter>();
			m_sizeDict.Clear();
			int pos = 0;
			m_nCapacity = ((CCELDataLoggerSIF)m_parentSif).capacity;
			while(pos < m_nCapacity)
			{
				int nElementSize = ((CCELDataLoggerSIF)m_parentSif).maxParametersInByteArray;
				// Clamps the last chunk, e.g. capacity 10 with limit 4 gives chunks 4, 4, 2.
				if (nElementSize > m_nCapacity - pos) 
				{
					nElementSize = m_nCapacity - pos;
				}
				string readString = ((CCELDataLoggerSIF)m_parentSif).createReadString(pos, nElementSize);
				parameterList.Add(new CReadWriteParameter() { id = readString });
				// Four bytes per parameter; a repeated read string would make Add throw.
				m_sizeDict.Add(readString, nElementSize * 4);
				pos += nElementSize;
			}
			return parameterList;			
		}
		#endregion
    }
}
