using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
	/// <summary>The result of an action that asks for no delayed operation: ok or error.</summary>
	public class CSimpleActionResult : IEditActionResult
	{
		public CSimpleActionResult(TResult a_result)
		{
			result = a_result;
			delayedPropertyStore = new List<IDelayedOperation>();
		}

		public TResult result { get; private set; }

		public IList<IDelayedOperation> delayedPropertyStore { get; private set; }

		public static implicit operator CSimpleActionResult(bool a_bOk)
		{
			return new CSimpleActionResult(a_bOk ? TResult.ok : TResult.error);
		}
	}
}
