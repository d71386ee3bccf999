namespace System;
public static class DateTimeExtension
{
	/// <summary>
	/// Calculates the age in years of the current System.DateTime object today.
	/// </summary>
	/// <param name="date">The date to calculate the age.</param>
	/// <returns>Age in years today.</returns>
	public static int CalculateAge(this DateTime date)
	{
		DateTime xDate = DateTime.Today;
		int nAge = xDate.Year - date.Year;
		// If the birth date falls after today moved back nAge years, this year's birthday is still
		// ahead, so subtract one.
		if (date.Date > xDate.AddYears(-nAge)) nAge--;
		return nAge;
	}
	/// <summary>
	/// Truncate ticks to resolution
	/// </summary>
	/// <param name="resolution">How many ticks in a resolution</param>
	public static DateTime Truncate(this DateTime date, long resolution)
		=> new(date.Ticks - date.Ticks % resolution, date.Kind);
}
