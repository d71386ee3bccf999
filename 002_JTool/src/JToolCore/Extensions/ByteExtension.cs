/*
 * Converts a byte array to uppercase or lowercase hex, or to Base64 for any other method; null or
 * empty input gives an empty string.
 */
using System.Diagnostics.CodeAnalysis;

namespace System;
public static class ByteExtension
{
	public static string ToString(this byte[] b, ByteArrayToStringMethod method)
	{
		if (b is null || b.Length == 0)
			return string.Empty;

		return method switch
		{
			ByteArrayToStringMethod.HexUpperCase => Convert.ToHexString(b),
			ByteArrayToStringMethod.HexLowerCase => Convert.ToHexString(b).ToLower(),
			_ => Convert.ToBase64String(b),
		};
	}
}
