/*
 * Tests for printable ASCII, codes 33 to 126, so space is excluded.
 */
namespace System;
public static class CharExtension
{
	public static bool IsPrintableAscii(this char c)
		=> c is >= (char)33 and <= (char)126;
}
