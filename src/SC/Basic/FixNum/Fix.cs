/*
 * Represents numbers as raw integers scaled by 65536, with 2D vectors on top. Sums work on raw
 * values directly, while products and quotients shift by 16 bits to keep the scale. Floats come in
 * only through FromFloat and leave through the explicit casts and FixHelper.
 */
using System;
using UnityEngine;

namespace SC.Basic.FixNum
{
	// Deterministic fixed-point number: a 64-bit integer with 16 fractional bits.
	public struct Fix
	{
		public const int FRACTION_BITS = 16;
		private const long ONE = 1L << FRACTION_BITS;

		public readonly long Raw;

		private Fix(long raw)
		{
			Raw = raw;
		}

		public static Fix Zero { get { return new Fix(0); } }
		public static Fix One { get { return new Fix(ONE); } }

		public static Fix Ratio(int numerator, int denominator)
		{
			// e.g. Ratio(3, 4) gives raw 49152, which is 0.75; a zero denominator throws.
			return new Fix(((long)numerator << FRACTION_BITS) / denominator);
		}

		// A config value (given in float) taken into the logic once, rounded to the nearest step.
		public static Fix FromFloat(float value)
		{
			// e.g. 0.1 gives raw 6554, about 0.100006.
			return new Fix((long)Math.Round((double)value * ONE));
		}

		public static Fix Sqrt(Fix value)
		{
			if (value.Raw <= 0)
			{
				return Zero;
			}
			// Shifting up 16 bits makes the integer root land at the fixed scale; e.g. 4 (raw
			// 2^18) gives n = 2^34 and root 2^17, which is 2.
			ulong n = (ulong)value.Raw << FRACTION_BITS;
			ulong x = n, y = (x + 1) / 2;
			// Integer Newton steps from n stop once the estimate stops falling, leaving the floor
			// of the root.
			while (y < x)
			{
				x = y;
				y = (x + n / x) / 2;
			}
			return new Fix((long)x);
		}

		public static Fix Min(Fix a, Fix b)
		{
			return a < b ? a : b;
		}

		public static Fix Max(Fix a, Fix b)
		{
			return a > b ? a : b;
		}

		public static Fix operator +(Fix a, Fix b)
		{
			return new Fix(a.Raw + b.Raw);
		}

		public static Fix operator -(Fix a, Fix b)
		{
			return new Fix(a.Raw - b.Raw);
		}

		public static Fix operator -(Fix a)
		{
			return new Fix(-a.Raw);
		}

		public static Fix operator *(Fix a, Fix b)
		{
			// The raw product has 32 fractional bits, so 16 are shifted off; e.g. 1.5 * 2: 98304 *
			// 131072 >> 16 = 196608, which is 3.
			return new Fix((a.Raw * b.Raw) >> FRACTION_BITS);
		}

		public static Fix operator /(Fix a, Fix b)
		{
			// The dividend is shifted up first so the quotient keeps 16 fractional bits; e.g. 1 /
			// 3 gives raw 21845.
			return new Fix((a.Raw << FRACTION_BITS) / b.Raw);
		}

		public static bool operator >(Fix a, Fix b)
		{
			return a.Raw > b.Raw;
		}

		public static bool operator <(Fix a, Fix b)
		{
			return a.Raw < b.Raw;
		}

		public static bool operator >=(Fix a, Fix b)
		{
			return a.Raw >= b.Raw;
		}

		public static bool operator <=(Fix a, Fix b)
		{
			return a.Raw <= b.Raw;
		}

		public static explicit operator float(Fix f)
		{
			return (float)f.Raw / ONE;
		}

		public static explicit operator int(Fix f)
		{
			return (int)(f.Raw / ONE);
		}

		public override int GetHashCode()
		{
			return Raw.GetHashCode();
		}
	}

	public struct FixVec2
	{
		public FixVec2(Fix x, Fix y)
		{
			X = x;
			Y = y;
		}

		public Fix X { get; private set; }
		public Fix Y { get; private set; }

		public Fix Magnitude
		{
			get { return Fix.Sqrt(X * X + Y * Y); }
		}

		public static FixVec2 operator +(FixVec2 a, FixVec2 b)
		{
			return new FixVec2(a.X + b.X, a.Y + b.Y);
		}

		public static FixVec2 operator -(FixVec2 a, FixVec2 b)
		{
			return new FixVec2(a.X - b.X, a.Y - b.Y);
		}

		public static FixVec2 operator *(FixVec2 a, Fix b)
		{
			return new FixVec2(a.X * b, a.Y * b);
		}

		public override int GetHashCode()
		{
			return unchecked(X.GetHashCode() * 397 ^ Y.GetHashCode());
		}
	}

	public static class FixHelper
	{
		public static Vector2 ToNoneFix(FixVec2 v)
		{
			return new Vector2((float)v.X, (float)v.Y);
		}
	}
}
