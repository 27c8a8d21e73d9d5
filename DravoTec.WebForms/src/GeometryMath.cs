/*
 * Static helpers for angles in degrees, ellipse geometry and integer pixel rectangles. The ellipse
 * boundary distance feeds the rectangle shift: each corner of a rectangle is measured against an
 * ellipse, and the smallest gap sets how far the rectangle moves along an angle. Angle overloads
 * wrap values into [0, 360), and ellipse points come from a parametric sin/cos form, optionally
 * rounded to integers. No state is held, and the private constructor blocks outside instantiation.
 */
using System;

using System.Drawing;

namespace DravoTec.WebForms
{
	internal class GeometryMath
	{

		public const double Epsilon = 1E-13;

		private GeometryMath()
		{
		}

		/// <summary>
		/// Adding the tolerance first means a value just under an integer by less than Epsilon
		/// floors to that integer.
		/// </summary>
		public static double FloorWithTolerance(double value)
		{
			return Math.Floor(value + 1E-13);
		}

		/// <summary>
		/// Subtracts the tolerance first, so a value just over an integer by less than Epsilon
		/// ceils to that integer.
		/// </summary>
		public static double CeilingWithTolerance(double value)
		{
			return Math.Ceiling(value - 1E-13);
		}

		public static double DegreesToRadians(double degrees)
		{
			return degrees * Math.PI / 180;
		}

		public static double RadiansToDegrees(double radians)
		{
			return radians * 180 / Math.PI;
		}

		/// <summary>
		/// Gives how far the ellipse boundary lies past the point, along the ray from the center
		/// through it: positive inside, negative outside. Example: radii 10 and 5 with offset (3,4)
		/// give sin .8 and cos .6, so the boundary is 50/sqrt(73), about 5.85, and the result is
		/// about 0.85.
		/// </summary>
		public static double GetEllipseBoundaryDistance(int x, int y, int centerX, int centerY, int radiusX, int radiusY)
		{
			x -= centerX;
			y -= centerY;
			// Only the center skips the slope and reports the larger radius instead of a boundary
			// distance.
			if (x != 0 || y != 0)
			{
				// With x zero the slope is infinite and Atan returns plus or minus a right angle.
				// Only sin² and cos² are used, so Atan's half-circle range is enough for the
				// symmetric ellipse.
				double slope = (double) y / x;
				double angle = System.Math.Atan(slope);
				double sin = System.Math.Sin(angle);
				double cos = System.Math.Cos(angle);
				double radiusXSquared = (double) radiusX * radiusX;
				double radiusYSquared = (double) radiusY * radiusY;
				double boundaryDistance = System.Math.Sqrt(radiusXSquared * radiusYSquared / (radiusXSquared * sin * sin + radiusYSquared * cos * cos));
				double pointDistance = System.Math.Sqrt(x * ((double) x) + y * ((double) y));
				return boundaryDistance - pointDistance;
			}
			else
			{
				return System.Math.Max(radiusX, radiusY);
			}
		}

		/// <summary>
		/// Returns false and leaves rect unchanged if any corner lies outside the ellipse.
		/// Otherwise it moves rect by half the smallest corner gap, with angle taken in radians.
		/// </summary>
		public static bool TryShiftRectangleByAngle(ref System.Drawing.Rectangle rect, ref System.Drawing.Rectangle ellipseBounds, double angle)
		{
			// Integer division drops half a pixel for odd widths and heights.
			int radiusX = ellipseBounds.Width / 2;
			int radiusY = ellipseBounds.Height / 2;
			int centerX = (ellipseBounds.X + ellipseBounds.Right) / 2;
			int centerY = (ellipseBounds.Y + ellipseBounds.Bottom) / 2;
			double distance = GetEllipseBoundaryDistance(rect.Right, rect.Y, centerX, centerY, radiusX, radiusY);
			if (distance < 0)
			{
				return false;
			}
			double minDistance = distance;
			distance = GetEllipseBoundaryDistance(rect.Right, rect.Bottom, centerX, centerY, radiusX, radiusY);
			if (distance < 0)
			{
				return false;
			}
			if (distance < minDistance)
			{
				minDistance = distance;
			}
			distance = GetEllipseBoundaryDistance(rect.X, rect.Bottom, centerX, centerY, radiusX, radiusY);
			if (distance < 0)
			{
				return false;
			}
			if (distance < minDistance)
			{
				minDistance = distance;
			}
			distance = GetEllipseBoundaryDistance(rect.X, rect.Y, centerX, centerY, radiusX, radiusY);
			if (distance < 0)
			{
				return false;
			}
			if (distance < minDistance)
			{
				minDistance = distance;
			}
			// The casts truncate toward zero.
			rect.X += (int) (minDistance * System.Math.Cos(angle) / 2);
			rect.Y += (int) (minDistance * System.Math.Sin(angle) / 2);
			return true;
		}

		/// <summary>
		/// Each pass moves by one turn, so 725 becomes 5 and -30 becomes 330.
		/// </summary>
		public static void NormalizeAngle(ref double angle)
		{
			while (angle >= 360)
			{
				angle = angle - 360;
			}
			while (angle < 0)
			{
				angle = angle + 360;
			}
		}

		public static void NormalizeAngle(ref short angle)
		{
			while (angle >= 360)
			{
				// The arithmetic is done in int, so the result is cast back to short.
				angle = (short) (angle - 360);
			}
			while (angle < 0)
			{
				angle = (short) (angle + 360);
			}
		}

		public static void NormalizeAngle(ref int angle)
		{
			while (angle >= 360)
			{
				angle = angle - 360;
			}
			while (angle < 0)
			{
				angle = angle + 360;
			}
		}

		/// <summary>
		/// Radii within 2 of each other count as a circle, and the angle is returned unchanged.
		/// </summary>
		public static double ComputeAngleFromOffset(double angle, int radiusX, int radiusY)
		{
			if (System.Math.Abs(radiusX - radiusY) <= 2)
			{
				return angle;
			}
			double x;
			double y;
			GetEllipsePoint(angle, radiusX, radiusY, 0, 0, out x, out y);
			double result = GetAngleDegrees(x, y);
			// Atan2 yields (-180, 180], so a positive input that lands negative is lifted, e.g.
			// 270 gives -90 and then 270.
			if (result < 0 && angle > 0)
			{
				result += 360;
			}
			return result;
		}

		public static double GetAngleDegrees(double x, double y)
		{
			return RadiansToDegrees(System.Math.Atan2(y, x));
		}

		public static void GetEllipsePoint(double angle, int radiusX, int radiusY, int centerX, int centerY, out double x, out double y)
		{
			double radians = DegreesToRadians(angle);
			double sin;
			double cos;
			if (radians != 0)
			{
				sin = System.Math.Sin(radians);
				cos = System.Math.Cos(radians);
			}
			else
			{
				sin = 0;
				cos = 1;
			}
			y = centerY + radiusY * sin;
			x = centerX + radiusX * cos;
		}

		public static void GetEllipsePoint(double angle, int radiusX, int radiusY, int centerX, int centerY, out int x, out int y)
		{
			double exactX;
			double exactY;
			GetEllipsePoint(angle, radiusX, radiusY, centerX, centerY, out exactX, out exactY);
			// Floor of v + 0.5 rounds halves upward, so -2.5 becomes -2.
			y = (int) System.Math.Floor(exactY + 0.5);
			x = (int) System.Math.Floor(exactX + 0.5);
		}

		public static double ResolveEllipseAngle(double angle, double radiusX, double radiusY, bool flip)
		{
			if (System.Math.Abs(radiusX - radiusY) <= 2)
			{
				return angle;
			}
			double radians = DegreesToRadians(angle);
			// Uses the same near-circle shortcut as above, then derives a helper angle from the
			// tangent of the input.
			double tangentAngle = System.Math.Atan2(-(radiusY * radiusY * System.Math.Tan(radians)), radiusX * radiusX);
			double sin = System.Math.Sin(tangentAngle);
			double cos = System.Math.Cos(tangentAngle);
			double x = radiusX * radiusY * System.Math.Cos(tangentAngle + radians) / System.Math.Sqrt(radiusX * radiusX * sin * sin + radiusY * radiusY * cos * cos);
			double y = radiusX * radiusY * System.Math.Sin(tangentAngle + radians) / System.Math.Sqrt(radiusX * radiusX * sin * sin + radiusY * radiusY * cos * cos);
			// Inputs in [-270, -90), or any input when flip is set, are turned by 180 before the
			// point's polar angle is subtracted.
			if (flip || (angle < -90 && angle >= -270))
			{
				angle = angle - 180;
			}
			return angle - GetAngleDegrees(x, y);
		}

		/// <summary>
		/// Gives two integers around the square root whose product is at least value. For 7 the
		/// root is about 2.65, giving 2 and 3; since 6 &lt; 7, upper becomes 4. For 9 both are 3.
		/// </summary>
		public static void SplitSquareRoot(int value, out int lower, out int upper)
		{
			double root = System.Math.Sqrt(value);
			lower = (int) System.Math.Floor(root);
			upper = (int) System.Math.Ceiling(root);
			if (lower * upper < value)
			{
				upper++;
			}
		}

		public static double DistanceBetween(System.Drawing.Point first, System.Drawing.Point second)
		{
			// The squares are summed in int before the cast to double.
			return System.Math.Sqrt((double) ((first.X - second.X) * (first.X - second.X) + (first.Y - second.Y) * (first.Y - second.Y)));
		}
	}
}
