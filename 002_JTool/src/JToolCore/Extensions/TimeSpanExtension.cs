namespace System;

public static class TimeSpanExtension
{
    /// <summary>
    /// Get the total centiseconds of the current instance.
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    public static double TotalCentiseconds(this TimeSpan t)
        => t.TotalMilliseconds * 0.1;

    /// <summary>
    /// Initializes a new instance of the TimeSpan structure to a specified centiseconds.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static TimeSpan FromCentiseconds(double value)
        => TimeSpan.FromMilliseconds(value * 10);
}
