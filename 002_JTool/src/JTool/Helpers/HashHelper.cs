/*
 * Hashes bytes, streams and text with a chosen algorithm, optionally salted, and can render the
 * digest as hex or Base64. Text is encoded as UTF-8 before hashing. Salted overloads either take a
 * caller salt, which must be non-empty, or generate a random one and return it beside the hash so
 * the same input can be hashed again for comparison. Every overload draws its algorithm from the
 * shared per-thread table.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace JTool.Helpers;
public static class HashHelper
{
	private const string SALT_TABLE = "1234567890-=qwertyuiop[]asdfghjkl;zxcvbnm,.~!@#$^&()_+QWERTYUIOP{}|ASDFGHJKL:ZXCVBNM";
	private static readonly int SALT_TABLE_LEN = SALT_TABLE.Length;
	private static readonly Encoding UTF8 = Encoding.UTF8;
	/// <summary>
	/// Each thread lazily creates its own instance of each algorithm, so concurrent callers never
	/// share one HashAlgorithm object. Default maps to SHA-512. An enum value not listed here makes
	/// the lookup throw KeyNotFoundException, and the SHA-3 factories throw
	/// PlatformNotSupportedException where the platform lacks SHA-3.
	/// </summary>
	private static readonly Dictionary<HashMethod, ThreadLocal<HashAlgorithm>> HASH = new()
	{
		[HashMethod.Default] = new(() => SHA512.Create()),
		[HashMethod.Md5] = new(() => MD5.Create()),
		[HashMethod.Sha1] = new(() => SHA1.Create()),
		[HashMethod.Sha256] = new(() => SHA256.Create()),
		[HashMethod.Sha384] = new(() => SHA384.Create()),
		[HashMethod.Sha512] = new(() => SHA512.Create()),

		[HashMethod.Sha3_256] = new(() => SHA3_256.Create()),
		[HashMethod.Sha3_384] = new(() => SHA3_384.Create()),
		[HashMethod.Sha3_512] = new(() => SHA3_512.Create()),
	};

	/// <summary>
	/// A byte[] argument is hashed as it is; any other sequence is first copied into a new array.
	/// </summary>
	public static byte[] ComputeHash(IEnumerable<byte> b, HashMethod hash = HashMethod.Sha512)
		=> HASH[hash].Value.ComputeHash(b is byte[] x ? x : [.. b]);
	public static byte[] ComputeHash(Stream s, HashMethod hash = HashMethod.Sha512)
		=> HASH[hash].Value.ComputeHash(s);
	public static byte[] ComputeHash(IEnumerable<char> c, HashMethod hash = HashMethod.Sha512)
		=> HASH[hash].Value.ComputeHash(UTF8.GetBytes(c is char[] x ? x : [.. c]));
	public static byte[] ComputeHash(ReadOnlySpan<char> c, HashMethod hash = HashMethod.Sha512)
		=> HASH[hash].Value.ComputeHash(UTF8.GetBytes(c.ToArray()));
	public static byte[] ComputeHash(string s, HashMethod hash = HashMethod.Sha512)
		=> HASH[hash].Value.ComputeHash(UTF8.GetBytes(s));

	public static byte[] ComputeHashWithSalt(byte[] b, byte[] salt, HashMethod hash = HashMethod.Sha512)
	{
		// An empty salt is rejected with the same ArgumentNullException as a null one.
		if (salt is null || salt.Length == 0)
			throw new ArgumentNullException(nameof(salt));

		return HASH[hash].Value.ComputeHash(AddSalt(b, salt));
	}
	public static byte[] ComputeHashWithSalt(string s, string salt, HashMethod hash = HashMethod.Sha512)
	{
		if (string.IsNullOrEmpty(salt))
			throw new ArgumentNullException(nameof(salt));

		return HASH[hash].Value.ComputeHash(UTF8.GetBytes(AddSalt(s, salt)));
	}
	public static (byte[] hash, byte[]? salt) ComputeHashWithSalt(byte[] b, HashMethod hash = HashMethod.Sha512)
	{
		// Generates 16 random bytes; the caller must keep the returned salt to reproduce the hash.
		var salt = GenerateSaltBytes();
		return (HASH[hash].Value.ComputeHash(AddSalt(b, salt)), salt);
	}
	public static (byte[] hash, string? salt) ComputeHashWithSalt(string s, HashMethod hash = HashMethod.Sha512)
	{
		var salt = GenerateSaltString();
		return (HASH[hash].Value.ComputeHash(UTF8.GetBytes(AddSalt(s, salt))), salt);
	}

	public static string? ComputeHashString(IEnumerable<byte> b, HashMethod hash = HashMethod.Sha512, ByteArrayToStringMethod convert = ByteArrayToStringMethod.Base64)
	{
		var h = ComputeHash(b, hash);
		if (h is null)
			return null;
		return h.ToString(convert);
	}
	public static string? ComputeHashString(Stream s, HashMethod hash = HashMethod.Sha512, ByteArrayToStringMethod convert = ByteArrayToStringMethod.Base64)
	{
		var h = ComputeHash(s, hash);
		if (h is null)
			return null;
		return h.ToString(convert);
	}
	public static string? ComputeHashString(IEnumerable<char> c, HashMethod hash = HashMethod.Sha512, ByteArrayToStringMethod convert = ByteArrayToStringMethod.Base64)
	{
		var h = ComputeHash(c, hash);
		if (h is null)
			return null;
		return h.ToString(convert);
	}
	public static string? ComputeHashString(ReadOnlySpan<char> c, HashMethod hash = HashMethod.Sha512, ByteArrayToStringMethod convert = ByteArrayToStringMethod.Base64)
	{
		var h = ComputeHash(c, hash);
		if (h is null)
			return null;
		return h.ToString(convert);
	}
	public static string? ComputeHashString(string s, HashMethod hash = HashMethod.Sha512, ByteArrayToStringMethod convert = ByteArrayToStringMethod.Base64)
	{
		var h = ComputeHash(s, hash);
		if (h is null)
			return null;
		return h.ToString(convert);
	}

	public static string ComputeHashStringWithSalt(byte[] b, byte[] salt, HashMethod hash = HashMethod.Sha512, ByteArrayToStringMethod convert = ByteArrayToStringMethod.Base64)
	{
		if (salt is null || salt.Length == 0)
			throw new ArgumentNullException(nameof(salt));

		return HASH[hash].Value.ComputeHash(AddSalt(b, salt)).ToString(convert)!;
	}
	public static string ComputeHashStringWithSalt(string s, string salt, HashMethod hash = HashMethod.Sha512, ByteArrayToStringMethod convert = ByteArrayToStringMethod.Base64)
	{
		if (string.IsNullOrEmpty(salt))
			throw new ArgumentNullException(nameof(salt));

		return HASH[hash].Value.ComputeHash(UTF8.GetBytes(AddSalt(s, salt))).ToString(convert)!;
	}
	public static (string hash, string? salt) ComputeHashStringWithSalt(byte[] b, HashMethod hash = HashMethod.Sha512, ByteArrayToStringMethod convert = ByteArrayToStringMethod.Base64)
	{
		var salt = GenerateSaltBytes();
		// The generated salt is rendered with the same convert method as the hash, so with Base64
		// it must be decoded back to bytes before it can be passed to the explicit-salt byte
		// overload.
		return (HASH[hash].Value.ComputeHash(AddSalt(b, salt)).ToString(convert)!, salt?.ToString(convert));
	}
	public static (string hash, string? salt) ComputeHashStringWithSalt(string s, HashMethod hash = HashMethod.Sha512, ByteArrayToStringMethod convert = ByteArrayToStringMethod.Base64)
	{
		var salt = GenerateSaltString();
		// The text salt is drawn from SALT_TABLE and returned as generated, not converted.
		return (HASH[hash].Value.ComputeHash(UTF8.GetBytes(AddSalt(s, salt))).ToString(convert)!, salt);
	}

	private static byte[] AddSalt(byte[] bytes, byte[] salt)
	{
		// Put the first half salt on the top and the second half on the end

		int h = salt.Length /2;
		// With an odd salt length the extra byte goes to the end: a 5-byte salt puts bytes 0 and 1
		// before the data and bytes 2 to 4 after it.
		byte[] result = new byte[bytes.Length + salt.Length];

		Buffer.BlockCopy(salt, 0, result, 0, h);
		Buffer.BlockCopy(bytes, 0, result, h, bytes.Length);
		Buffer.BlockCopy(salt, h, result, h + bytes.Length, salt.Length - h);
		return result;
	}
	private static string AddSalt(string text, string salt)
	{
		// Put the first half salt on the left and the second half on the right

		var half = salt.Length / 2;
		// Salting is done on characters before UTF-8 encoding, so salt "abcde" around "X" gives
		// "abXcde".
		return salt[..half] + text + salt[half..];
	}
	private static byte[] GenerateSaltBytes(int len = 16)
	{
		ArgumentOutOfRangeException.ThrowIfLessThan(len, 1);

		var bytes = new byte[len];
		RandomNumberGenerator.Fill(bytes);
		return bytes;
	}
	private static string GenerateSaltString(int len = 16)
	{
		ArgumentOutOfRangeException.ThrowIfLessThan(len, 1);

		var sb = new StringBuilder(len);
		for (int i = 0; i < len; i++)
			sb.Append(SALT_TABLE[RandomNumberGenerator.GetInt32(0, SALT_TABLE_LEN)]);
		return sb.ToString();
	}
}
