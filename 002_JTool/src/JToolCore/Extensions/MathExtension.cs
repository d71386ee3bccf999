/*
 * Converts angles between radians and degrees by the factor 180 over pi.
 */
namespace System;
public static class MathExtension
{
	public static double RadianToDegree(double r) => r * 180 / Math.PI;
	public static double DegreeToRadian(double d) => d * Math.PI / 180;
}
