using System.Collections.Generic;

namespace IXRIRIO.TroFileManager
{
	/// <summary>
	/// One parameter of a parameter file: its ID as text, its value and the source state of the value.
	/// </summary>
	public class CTroParameter
	{
		public string troItem { get; set; }
		public string Value { get; set; }
		public int state { get; set; }
	}

	/// <summary>
	/// The parameters of a parameter file in the order they were added.
	/// </summary>
	public class CTroParameterData
	{
		private List<CTroParameter> m_parameters = new List<CTroParameter>();

		public int count
		{
			get { return m_parameters.Count; }
		}

		public void add( CTroParameter a_parameter )
		{
			m_parameters.Add( a_parameter );
		}

		public CTroParameter getAt( int a_nIndex )
		{
			return m_parameters[a_nIndex];
		}
	}
}
