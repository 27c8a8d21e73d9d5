/*
 * Stores a rectangle as four edges rather than position and size, computes width and height from
 * the edges, and converts implicitly to a Rectangle. The edge values also serve as per-side
 * margins: InflateRectangle and DeflateRectangle grow or shrink a Rectangle by them.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace DravoTec.WebForms.Internal
	{
	public struct RECT
		{
		#region Fields

		public int left, top, right, bottom;
		#endregion
		#region Constructors

		public RECT(int l, int t, int r, int b)
			{
			left = l; top = t; right = r; bottom = b;
			}
		#endregion
		#region Methods

		public bool IsEmpty()
			{
			// Counts as empty only when width and height are both zero, so a RECT that is 10 wide
			// and 0 tall is not empty here.
			return (this.left == this.right && this.top == this.bottom);
			}

		public int Width
			{
			get { return right - left; }
			}

		public int Height
			{
			get { return bottom - top; }
			}

		public void Inflate (int nx, int ny)
			{
			left -= nx; right += nx;
			top -= ny; bottom += ny;
			}

		public static implicit operator Rectangle (RECT r)
			{
			return new Rectangle (r.left, r.top, r.right-r.left, r.bottom - r.top);
			}

		public override string ToString()
			{
			return string.Format(CultureInfo.CurrentCulture, "{0},{1},{2},{3}", 
									left, top, right, bottom);
			}

		public void SetEmpty ()
			{
			left = top = right = bottom = 0;
			}
		public void SetRect (int l, int t, int r, int b)
			{
			left = l; top = t; right = r; bottom = b;
			}
		public bool Contains (int x, int y)
			{
			// All edges are inclusive, so RECT(0,0,10,10) contains the point (10,10).
			return (x >= left) && (x <= right) && (y >= top) && (y <= bottom);
			}

		public void InflateRectangle (ref Rectangle r)
			{
			r.X -= left;
			r.Y -= top;
			// Width grows by left plus right. For example, margins 2,3,4,5 turn
			// Rectangle(10,10,100,50) into (8,7,106,58).
			r.Width += left + right;
			r.Height += top + bottom;
			}
		public void DeflateRectangle (ref Rectangle r)
			{
			r.X += left;
			r.Y += top;
			r.Width -= left + right;
			r.Height -= top + bottom;
			}
		public void DeflateRectangle (ref Rectangle r, bool bHorz, bool bVert)
			{
			if (bHorz)
				{
				r.X += left;
				r.Width -= left + right;
				}
			if (bVert)
				{
				r.Y += top;
				r.Height -= top + bottom;
				}
			}
		public override int GetHashCode()
			{
			// Returns the sum of the edges. Equal RECTs give equal hashes, while different ones
			// with the same sum collide.
			return left + top + right + bottom;
			}
		public override bool Equals(object obj)
			{
			if (obj == null || this.GetType() != obj.GetType()) return false;
			RECT r = (RECT)obj;
			return this.Equals(ref r);
			}
		public bool Equals(ref RECT r)
			{
			return (left == r.left && top == r.top &&
					right == r.right && bottom == r.bottom);
			}
		public static bool operator ==(RECT a, RECT b)
			{
			return a.Equals (ref b);
			}
		public static bool operator !=(RECT a, RECT b)
			{
			return !a.Equals (ref b);
			}
		#endregion
		}
	}
