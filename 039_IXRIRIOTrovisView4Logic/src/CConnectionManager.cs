/*
 * Tracks the GUIDs of commands that share one device connection, using the dictionary as a set.
 * connected registers a GUID and clears earlier ones when the connection was newly created.
 * disconnect returns true only when removing a GUID leaves the set empty.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.TrovisView4Logic
{
	class CConnectionManager
	{
        Dictionary<Guid, Guid> m_guids = new Dictionary<Guid, Guid>();
        public void connected(Guid a_guid, Boolean a_bCreated)
		{
			if ( a_bCreated )
			{
                m_guids.Clear();
			}

            if (!m_guids.ContainsKey(a_guid))
			{
                m_guids.Add(a_guid, a_guid);
			}
		}

		public Boolean disconnect(Guid a_guid)
		{
            if (m_guids.ContainsKey(a_guid))
			{
                m_guids.Remove(a_guid);
                if (m_guids.Count == 0)
				{
					return true;
				}
			}
			return false;
		}
	}
}
