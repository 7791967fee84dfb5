using System;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.Common.TypeExtensions
{
	public static class CTurboDataTableExtensions
	{
		/// Calls the action with each row of the table, in table order.
		public static void foreachRowDo( this CTurboDataTable a_table, Action<string[]> a_action )
		{
			for( int i = 0; i < a_table.rowCount; i++ )
			{
				a_action( a_table.getRow( i ) );
			}
		}
	}
}
