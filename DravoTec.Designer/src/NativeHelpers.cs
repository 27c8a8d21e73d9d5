using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DravoTec.Designer
{
	/// <summary>
	/// Value conversions of the designer's persisters, type resolution for objects created at
	/// design time, and the window calls that bring the resource center to the front.
	/// </summary>
	internal static class DateConverter
	{
		/// <summary>Dates are stored as OLE automation dates, the form FromOADate reads back.</summary>
		internal static double PackDate(DateTime date)
		{
			return date.ToOADate();
		}

		internal static DateTime FromOADate(double value)
		{
			return DateTime.FromOADate(value);
		}

		/// <summary>Takes "True"/"False" as well as a number, where any value but 0 is true.</summary>
		internal static bool ParseBool(string s, out bool value)
		{
			int number;
			if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
			{
				value = number != 0;
				return true;
			}
			return bool.TryParse(s, out value);
		}

		/// <summary>A colour name, "#RRGGBB" or "R, G, B"; text that is none of these gives Color.Empty.</summary>
		internal static Color ParseColor(string s)
		{
			try
			{
				return (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFromInvariantString(s);
			}
			catch (Exception)
			{
				return Color.Empty;
			}
		}

		/// <summary>"X, Y"; text that is not a point gives Point.Empty.</summary>
		internal static Point ParsePoint(string s)
		{
			try
			{
				return (Point)TypeDescriptor.GetConverter(typeof(Point)).ConvertFromInvariantString(s);
			}
			catch (Exception)
			{
				return Point.Empty;
			}
		}

		/// <summary>
		/// Finds a type the way the project sees it: through the designer's type resolution
		/// when there is one, then in the main assembly, then by its assembly-qualified name.
		/// Returns null when none of them knows the type.
		/// </summary>
		internal static Type ResolveType(string typeName, string assemblyName, ITypeResolutionService resolution, Assembly mainAssembly)
		{
			Type type = null;
			if (resolution != null)
				type = resolution.GetType(typeName + ", " + assemblyName, false) ?? resolution.GetType(typeName, false);
			if (type == null && mainAssembly != null)
				type = TypeHelper.ResolveType(mainAssembly, typeName);
			if (type == null)
				type = Type.GetType(typeName + ", " + assemblyName, false);
			return type;
		}

		[DllImport("user32.dll")]
		internal static extern bool IsIconic(IntPtr hWnd);

		[DllImport("user32.dll")]
		internal static extern bool OpenIcon(IntPtr hWnd);

		[DllImport("user32.dll")]
		internal static extern bool SetForegroundWindow(IntPtr hWnd);
	}

	/// <summary>
	/// Window calls and colour blending of the designer's own window frames.
	/// </summary>
	internal static class DateTimeEncoder
	{
		/// <summary>
		/// Lays color over white with the given alpha (0 to 255), e.g. 64 gives a quarter of
		/// the colour.
		/// </summary>
		internal static Color Blend(Color color, int alpha)
		{
			return Color.FromArgb(
				255 - (255 - color.R) * alpha / 255,
				255 - (255 - color.G) * alpha / 255,
				255 - (255 - color.B) * alpha / 255);
		}

		[DllImport("user32.dll")]
		internal static extern IntPtr GetActiveWindow();

		[DllImport("user32.dll")]
		internal static extern bool GetWindowRect(IntPtr hWnd, ref EdgeRect rect);

		[DllImport("user32.dll")]
		internal static extern IntPtr GetWindowDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
	}

	/// <summary>A window rectangle in screen coordinates, as GetWindowRect fills it.</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct EdgeRect
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
	}

	/// <summary>The rectangles of WM_NCCALCSIZE; the first is turned into the client rectangle.</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct NcCalcParams
	{
		public NcRect rcClient;
		public NcRect rcOldWindow;
		public NcRect rcOldClient;
		public IntPtr lppos;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct NcRect
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	/// <summary>Marks the namespace under which the designer's images ("Res.*") are embedded.</summary>
	internal sealed class ImageResources
	{
	}
}
