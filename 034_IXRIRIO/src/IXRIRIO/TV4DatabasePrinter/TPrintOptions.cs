/*
 * Bit flags for print options; DEFAULT sets no flag.
 */
using System;

namespace IXRIRIO.TV4DatabasePrinter
{
	[Flags]
	public enum TPrintOptions
	{
		DEFAULT					= 0x0000,
		PRINT_DIRECTLY	= 0x0001
	}
}
