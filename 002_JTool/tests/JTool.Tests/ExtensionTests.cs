/*
 * Tests assorted extension methods: edit distance, masking, multi-character replace, range lengths
 * and slicing, left and right parts, and trimming by a repeated substring. Further tests cover
 * byte-array text formats and date, angle and time-span helpers. The last group covers reflection
 * helpers on property accessors and type initializers, thread names and printable-ASCII checks.
 */
using System.Reflection;

namespace JTool.Tests;

public class ExtensionTests
{
    /// <summary>
    /// A static field with an initializer gives the class a type initializer, so TypeInitializer is
    /// not null in the reflection test.
    /// </summary>
    private static readonly object TypeInitialized = new();

    /// <summary>
    /// Gives the reflection test a property with both a getter and a setter.
    /// </summary>
    public int Value { get; set; }

    /// <summary>
    /// With one side empty, the distance equals the length of the other side.
    /// </summary>
    [Theory]
    [InlineData("kitten", "sitting", 3)]
    [InlineData("", "abc", 3)]
    [InlineData("abc", "", 3)]
    public void LevenshteinDistance(string text, string target, int distance)
    {
        Assert.Equal(distance, text.LevenshteinDistance(target));
    }

    [Fact]
    public void Masking_Replace_And_Ranges()
    {
        Assert.Equal("12****78", "12345678".Masking(2, 4, '*'));
        // A count that runs past the end masks only up to the end, and a start at the end leaves
        // the text unchanged; a negative start or count throws.
        Assert.Equal("12******", "12345678".Masking(2, 99, '*'));
        Assert.Equal("1234", "1234".Masking(4, 2, '*'));
        Assert.Throws<ArgumentOutOfRangeException>(() => "1234".Masking(-1, 2, '*'));
        Assert.Throws<ArgumentOutOfRangeException>(() => "1234".Masking(0, -2, '*'));

        // With several characters, each character after the first is replaced by the first: '-'
        // and '.' both become '_'. With none after it, the text is unchanged.
        Assert.Equal("a_b_c_d", "a-b.c-d".Replace('_', '-', '.'));
        Assert.Equal("a-b", "a-b".Replace('_'));

        Assert.Equal(3, "abcdef".GetLength(1..^2));
        // A reversed range gives length 0 instead of throwing, and ^1..^1 slices to an empty
        // string.
        Assert.Equal(0, "abcdef".GetLength(4..2));
        Assert.Equal("bcd", "abcdef".Substring(1..^2));
        Assert.Equal("", "abcdef".Substring(^1..^1));

        Assert.Equal("ab", "abcdef".Left(2));
        Assert.Equal("ef", "abcdef".Right(2));
        // Right with more than the length returns the whole text, Left(0) returns an empty string,
        // and a negative Left throws.
        Assert.Equal("abc", "abc".Right(9));
        Assert.Equal("", "abc".Left(0));
        Assert.Equal("ab", "abcdef".LeftAsSpan(2).ToString());
        Assert.Equal("def", "abcdef".RightAsSpan(3).ToString());
        Assert.Throws<ArgumentOutOfRangeException>(() => "abc".Left(-1));
    }

    /// <summary>
    /// Every leading or trailing repeat is removed: "xabab" loses both trailing "ab" but nothing at
    /// its start, and an empty match leaves the text as it is.
    /// </summary>
    [Theory]
    [InlineData("--a--", "-", "a--", "--a", "a")]
    [InlineData("xabab", "ab", "xabab", "x", "x")]
    [InlineData("abab", "ab", "", "", "")]
    [InlineData("abc", "", "abc", "abc", "abc")]
    public void Trim_ByString_RemovesEveryRepeat(string text, string match, string start, string end, string both)
    {
        Assert.Equal(start, text.TrimStart(match));
        Assert.Equal(end, text.TrimEnd(match));
        Assert.Equal(both, text.Trim(match));
    }

    [Theory]
    [InlineData(ByteArrayToStringMethod.Default, "AQL/")]
    [InlineData(ByteArrayToStringMethod.HexUpperCase, "0102FF")]
    [InlineData(ByteArrayToStringMethod.HexLowerCase, "0102ff")]
    public void Bytes_ToString(ByteArrayToStringMethod method, string text)
    {
        // Default is Base64: bytes 1, 2, 255 give "AQL/". An empty array gives an empty string for
        // every method.
        Assert.Equal(text, new byte[] { 1, 2, 255 }.ToString(method));
        Assert.Equal("", Array.Empty<byte>().ToString(method));
    }

    [Fact]
    public void DateTime_Math_And_TimeSpan()
    {
        Assert.Equal(30, DateTime.Today.AddYears(-30).CalculateAge());
        // One day short of the thirtieth birthday still counts as 29.
        Assert.Equal(29, DateTime.Today.AddYears(-30).AddDays(1).CalculateAge());
        // Truncating to TicksPerSecond drops the 123 ms and keeps the Utc kind.
        var truncated = new DateTime(2024, 5, 6, 7, 8, 9, 123, DateTimeKind.Utc).Truncate(TimeSpan.TicksPerSecond);
        Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc), truncated);
        Assert.Equal(DateTimeKind.Utc, truncated.Kind);

        Assert.Equal(180, MathExtension.RadianToDegree(Math.PI), 9);
        Assert.Equal(Math.PI / 2, MathExtension.DegreeToRadian(90), 9);

        // A centisecond is 10 ms: 1.5 s is 150 centiseconds, and 123 centiseconds is 1230 ms.
        Assert.Equal(150, TimeSpan.FromSeconds(1.5).TotalCentiseconds(), 9);
        Assert.Equal(TimeSpan.FromMilliseconds(1230), TimeSpanExtension.FromCentiseconds(123));
    }

    [Fact]
    public void MethodBase_Thread_And_Char()
    {
        var getter = typeof(ExtensionTests).GetProperty(nameof(Value))!.GetMethod!;
        var setter = typeof(ExtensionTests).GetProperty(nameof(Value))!.SetMethod!;
        var method = typeof(ExtensionTests).GetMethod(nameof(MethodBase_Thread_And_Char))!;

        Assert.Equal(nameof(ExtensionTests), getter.TypeName());
        Assert.Equal((true, false, "Value"), (getter.IsGetter(), getter.IsSetter(), getter.PropertyName()));
        Assert.Equal((false, true, "Value"), (setter.IsGetter(), setter.IsSetter(), setter.PropertyName()));
        Assert.Null(method.PropertyName());
        Assert.True(typeof(ExtensionTests).TypeInitializer!.IsTypeInitializer());
        Assert.False(method.IsTypeInitializer());
        Assert.NotNull(TypeInitialized);

        var unnamed = new Thread(() => { });
        // An unnamed thread reports its managed id. A thread named ".NET TP Worker" becomes
        // "Worker" plus its id, and any other name is returned unchanged.
        Assert.Equal(unnamed.ManagedThreadId.ToString(), unnamed.GetName());
        var worker = new Thread(() => { }) { Name = ".NET TP Worker" };
        Assert.Equal($"Worker {worker.ManagedThreadId}", worker.GetName());
        Assert.Equal("Loader", new Thread(() => { }) { Name = "Loader" }.GetName());

        Assert.True('!'.IsPrintableAscii());
        Assert.True('~'.IsPrintableAscii());
        // Space and DEL (0x7F) fall outside the printable range, which runs from '!' to '~'.
        Assert.False(' '.IsPrintableAscii());
        Assert.False('\u007f'.IsPrintableAscii());
    }
}
