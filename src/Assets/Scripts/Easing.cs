/*
 * Each function maps time t from 0 to d onto a curve from b to b + c; the bounce ease-in runs the
 * private ease-out backwards and flips it.
 */
using System;

// Robert Penner's easing equations: t is the current time, b the start value, c the change, d the duration.
public static class Easing
{
	public static double CubicEaseOut(double t, double b, double c, double d)
	{
		// At t = d/2 the rescaled t is −0.5, giving b + 0.875·c.
		return c * ((t = t / d - 1) * t * t + 1) + b;
	}

	public static double CubicEaseInOut(double t, double b, double c, double d)
	{
		if ((t /= d / 2) < 1)
			return c / 2 * t * t * t + b;

		return c / 2 * ((t -= 2) * t * t + 2) + b;
	}

	public static double ExpoEaseIn(double t, double b, double c, double d)
	{
		// At t = 0 it returns b exactly, where the formula would leave c/1024 above it.
		return (t == 0) ? b : c * Math.Pow(2, 10 * (t / d - 1)) + b;
	}

	public static double BounceEaseIn(double t, double b, double c, double d)
	{
		return c - BounceEaseOut(d - t, 0, c, d) + b;
	}

	private static double BounceEaseOut(double t, double b, double c, double d)
	{
		if ((t /= d) < (1 / 2.75))
			return c * (7.5625 * t * t) + b;
		else if (t < (2 / 2.75))
			return c * (7.5625 * (t -= (1.5 / 2.75)) * t + .75) + b;
		else if (t < (2.5 / 2.75))
			return c * (7.5625 * (t -= (2.25 / 2.75)) * t + .9375) + b;
		else
			return c * (7.5625 * (t -= (2.625 / 2.75)) * t + .984375) + b;
	}
}
