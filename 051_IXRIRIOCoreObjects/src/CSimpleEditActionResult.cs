namespace IXRIRIO.CoreObjects
{
	/// <summary>The result of an edit action (a module's dialog): ok, or error when the user cancels.</summary>
	public class CSimpleEditActionResult : CSimpleActionResult
	{
		public CSimpleEditActionResult(TResult a_result) : base(a_result)
		{
		}

		public static explicit operator CSimpleEditActionResult(bool a_bOk)
		{
			return new CSimpleEditActionResult(a_bOk ? TResult.ok : TResult.error);
		}
	}
}
