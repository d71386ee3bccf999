/*
 * Tests HashHelper and the string hash extensions against known digests of "abc" for each
 * HashMethod, then check that parallel calls agree, and test salted hashing with a given, an empty
 * and a random salt. They also cover BaseXEncoder round trips, known outputs and alphabet checks.
 * Every overload (string, span, byte array, stream) is compared with the same expected value, so a
 * change in one input path shows up as its own failing assertion.
 */
using System.Security.Cryptography;
using JTool.Encodes;
using JTool.Helpers;

namespace JTool.Tests;

public class EncodingTests
{
    private const string SHA512_ABC = "ddaf35a193617abacc417349ae20413112e6fa4e89a97ea20a9eeee64b55d39a2192992a274fc1a836ba3c23a3feebbd454d4423643ce80e2a9ac94fa54ca49f";

#pragma warning disable CS0618 // MD5 and SHA-1 are marked obsolete, but still computed
    [Theory]
    [InlineData(HashMethod.Md5, "900150983cd24fb0d6963f7d28e17f72")]
    [InlineData(HashMethod.Sha1, "a9993e364706816aba3e25717850c26c9cd0d89d")]
    [InlineData(HashMethod.Sha256, "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad")]
    [InlineData(HashMethod.Sha384, "cb00753f45a35e8bb5a03d699ac65007272c32ab0eded1631a8b605a43ff5bed8086072ba1e7cc2358baeca134c825a7")]
    [InlineData(HashMethod.Sha512, SHA512_ABC)]
    [InlineData(HashMethod.Default, SHA512_ABC)]
    [InlineData(HashMethod.Sha3_256, "3a985da74fe225b2045c172d6bd390bd855f086e3e9d525b46bfe24511431532")]
    [InlineData(HashMethod.Sha3_384, "ec01498288516fc926459f58e2c6ad8df9b473cb0fc08c2596da7cf0e49be4b298d88cea927ac7f539f1edf228376d25")]
    [InlineData(HashMethod.Sha3_512, "b751850b1a57168a5693cd924b6b096e08f621827444f70d884f5d0240d2712e10e116e9192af3c91a7ec57647e3934057340b4cf408d5a56592f8274eec53f0")]
#pragma warning restore CS0618
    public void Hash_KnownVectors(HashMethod method, string hex)
    {
        Assert.Equal(hex, Convert.ToHexStringLower("abc".ComputeHash(method)));
        Assert.Equal(hex, Convert.ToHexStringLower(HashHelper.ComputeHash("abc"u8.ToArray(), method)));
        Assert.Equal(hex, HashHelper.ComputeHashString("abc", method, ByteArrayToStringMethod.HexLowerCase));
        Assert.Equal(hex.ToUpper(), HashHelper.ComputeHashString("abc".AsSpan(), method, ByteArrayToStringMethod.HexUpperCase));
        // Without a ByteArrayToStringMethod the stream overload is expected to return Base64,
        // while the string and span calls above ask for hex explicitly.
        Assert.Equal(Convert.ToBase64String(Convert.FromHexString(hex)), HashHelper.ComputeHashString(new MemoryStream("abc"u8.ToArray()), method));
    }

    [Fact]
    public void Hash_FromManyThreadsAtOnce_GivesTheSameHash()
    {
        var text = new string('a', 100000);
        // The expected value comes from a single-threaded call. Then 1000 parallel calls on the
        // same 100000-character text must all match it, so any state shared between calls would
        // show up as a mismatch.
        var expected = HashHelper.ComputeHashString(text);
        var hashes = new string?[1000];
        Parallel.For(0, hashes.Length, i => hashes[i] = HashHelper.ComputeHashString(text));

        Assert.All(hashes, h => Assert.Equal(expected, h));
    }

    [Fact]
    public void Hash_WithGivenSalt_PutsHalfOnEachSide()
    {
        // The salt is split in half around the input: "sa" goes before "abc" and "lt" after it,
        // giving "saabclt".
        var expected = HashHelper.ComputeHash("saabclt", HashMethod.Sha256);

        Assert.Equal(expected, "abc".ComputeHashWithSalt("salt", HashMethod.Sha256));
        Assert.Equal(expected, HashHelper.ComputeHashWithSalt("abc"u8.ToArray(), "salt"u8.ToArray(), HashMethod.Sha256));
        // The string-input salted overload defaults to Base64, while the byte-array call below
        // asks for upper-case hex.
        Assert.Equal(Convert.ToBase64String(expected), HashHelper.ComputeHashStringWithSalt("abc", "salt", HashMethod.Sha256));
        Assert.Equal(Convert.ToHexString(expected), HashHelper.ComputeHashStringWithSalt("abc"u8.ToArray(), "salt"u8.ToArray(), HashMethod.Sha256, ByteArrayToStringMethod.HexUpperCase));
    }

    [Fact]
    public void Hash_WithEmptySalt_Throws()
    {
        // An empty or null salt, as a string or as a byte array, throws ArgumentNullException
        // rather than a plain ArgumentException.
        Assert.Throws<ArgumentNullException>(() => "abc".ComputeHashWithSalt(""));
        Assert.Throws<ArgumentNullException>(() => HashHelper.ComputeHashWithSalt("abc"u8.ToArray(), []));
        Assert.Throws<ArgumentNullException>(() => HashHelper.ComputeHashStringWithSalt("abc", null!));
        Assert.Throws<ArgumentNullException>(() => HashHelper.ComputeHashStringWithSalt("abc"u8.ToArray(), Array.Empty<byte>()));
    }

    [Fact]
    public void Hash_WithRandomSalt_ReturnsTheSaltThatReproducesIt()
    {
        byte[] abc = "abc"u8.ToArray();

        // With no salt given, a random salt is generated and returned with the hash. Hashing again
        // with that salt reproduces the hash, and a second call yields a different salt.
        var (hash, salt) = "abc".ComputeHashWithSalt();
        Assert.Equal(hash, "abc".ComputeHashWithSalt(salt));
        Assert.NotEqual(salt, "abc".ComputeHashWithSalt().salt);

        var (bytesHash, bytesSalt) = HashHelper.ComputeHashWithSalt(abc);
        Assert.Equal(bytesHash, HashHelper.ComputeHashWithSalt(abc, bytesSalt!));

        var (text, textSalt) = HashHelper.ComputeHashStringWithSalt(abc);
        // The string variant returns its salt as Base64 text, so the test decodes it back to bytes
        // before reuse.
        Assert.Equal(text, HashHelper.ComputeHashStringWithSalt(abc, Convert.FromBase64String(textSalt!)));
    }

    /// <summary>
    /// Builds an alphabet of count consecutive characters starting at '!'; a count of 94 runs from
    /// '!' up to '~'.
    /// </summary>
    private static string Ascii(int count) => new(Enumerable.Range('!', count).Select(i => (char)i).ToArray());

    [Theory]
    [InlineData(2)]
    [InlineData(16)]
    [InlineData(64)]
    [InlineData(85)]
    [InlineData(94)]
    public void BaseX_DecodeGivesBackEncodedBytes(int count)
    {
        var encoder = new BaseXEncoder(Ascii(count));

        // Lengths from 0 up to two blocks plus two cover empty input, partial blocks and block
        // boundaries, each tried with zero bytes, 255 bytes and a mixed pattern.
        for (var n = 0; n <= 2 * encoder.BlockSize + 2; n++)
        {
            byte[][] samples = [new byte[n], Enumerable.Repeat((byte)255, n).ToArray(),
                [.. Enumerable.Range(0, n).Select(i => (byte)(i % 3 == 0 ? 0 : 255 - i))]];
            foreach (var bytes in samples)
                Assert.Equal(bytes, encoder.Decode(encoder.Encode(bytes)!));
        }
    }

    [Fact]
    public void BaseX_KnownEncodings()
    {
        var hex = new BaseXEncoder("0123456789ABCDEF");
        Assert.Equal("000102FF", hex.Encode([0, 1, 2, 255]));
        Assert.Equal([0, 1, 2, 255], hex.Decode("000102FF"));

        var ascii = new BaseXEncoder(Ascii(94));
        // The two expected strings differ only by one trailing '!', the alphabet's first symbol,
        // for the one extra zero byte, so trailing zeros are kept.
        Assert.Equal("!!(PB!!", ascii.Encode([0, 1, 2, 255, 0]));
        Assert.Equal("!!(PB!!!", ascii.Encode([0, 1, 2, 255, 0, 0]));
        // Decode returns null for null input and an empty array for an empty string.
        Assert.Null(ascii.Decode(null!));
        Assert.Empty(ascii.Decode("")!);
    }

    /// <summary>
    /// An alphabet with a repeated character, one containing a space, and one with a single
    /// character are each refused with ArgumentException.
    /// </summary>
    [Theory]
    [InlineData("abca")]
    [InlineData("ab c")]
    [InlineData("a")]
    public void BaseX_RefusesBadAlphabets(string chars)
    {
        Assert.Throws<ArgumentException>(() => new BaseXEncoder(chars));
    }
}
