/*
 * Provides a mutable two-dimensional integer point as a reference type that interoperates with
 * System.Drawing.Point. The arithmetic operators work on each component separately and always
 * return a new instance, leaving both operands unchanged. Equality compares the coordinates
 * against either a PointReference or a Point. Parse reads the "x,y" text that ToString writes.
 */
using System;

namespace BradeNor
{
	public class PointReference
	{
		private int _x;
		private int _y;

		#region User Constructors
		public PointReference()
		{ }
		public PointReference(int X, int Y)
		{
			_x = X;
			_y = Y;
		}
		public PointReference(System.Drawing.Point point)
		{
			_x = point.X;
			_y = point.Y;
		}
		#endregion
		#region Properties
		public int X
		{
			get { return (_x); }
			set { _x = value; }
		}
		public int Y
		{
			get { return (_y); }
			set { _y = value; }
		}
		#endregion
		#region Implementations
		/// <summary>
		/// Adds component by component: (1,2) + (3,4) gives (4,6); a null operand throws.
		/// </summary>
		public static PointReference operator +(PointReference left, PointReference right)
		{
			return (new PointReference(left.X + right.X, left.Y + right.Y));
		}
		public static PointReference operator +(PointReference left, System.Drawing.Point right)
		{
			return (new PointReference(left.X + right.X, left.Y + right.Y));
		}
		public static PointReference operator -(PointReference left, PointReference right)
		{
			return (new PointReference(left.X - right.X, left.Y - right.Y));
		}
		public static PointReference operator -(PointReference left, System.Drawing.Point right)
		{
			return (new PointReference(left.X - right.X, left.Y - right.Y));
		}
		/// <summary>
		/// Multiplies each coordinate separately rather than forming a product of vectors.
		/// </summary>
		public static PointReference operator *(PointReference left, PointReference right)
		{
			return (new PointReference(left.X * right.X, left.Y * right.Y));
		}
		public static PointReference operator *(PointReference left, System.Drawing.Point right)
		{
			return (new PointReference(left.X * right.X, left.Y * right.Y));
		}
		/// <summary>
		/// Integer division truncates, so (7,9) / (2,4) gives (3,2); a zero component throws
		/// DivideByZeroException.
		/// </summary>
		public static PointReference operator /(PointReference left, PointReference right)
		{
			return (new PointReference(left.X / right.X, left.Y / right.Y));
		}
		public static PointReference operator /(PointReference left, System.Drawing.Point right)
		{
			return (new PointReference(left.X / right.X, left.Y / right.Y));
		}
		public static explicit operator System.Drawing.Point(PointReference original)
		{
			return (original.ToPoint());
		}

		public static explicit operator PointReference(System.Drawing.Point original)
		{
			return (new PointReference(original.X, original.Y));
		}

		public void Clear()
		{
			_x = 0;
			_y = 0;
		}

		/// <summary>
		/// A boxed Point is compared by value, so a PointReference can equal a Point with the same
		/// coordinates.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is System.Drawing.Point)
				return (this.Equals((System.Drawing.Point)obj));
			else if (obj is PointReference)
				return (this.Equals((PointReference)obj));
			else
				return (false);
		}
		public bool Equals(PointReference reference)
		{
			return ((reference.X == _x) && (reference.Y == _y));
		}
		public bool Equals(System.Drawing.Point valueType)
		{
			return ((valueType.X == _x) && (valueType.Y == _y));
		}
		/// <summary>
		/// Summing the hashes keeps equal points equal in hash; (1,2) and (2,1) also collide.
		/// </summary>
		public override int GetHashCode()
		{
			return (_x.GetHashCode () + _y.GetHashCode());
		}
		/// <summary>
		/// Always returns a new instance: null or empty text gives (0,0), and text without a comma
		/// sets only X.
		/// </summary>
		public static PointReference Parse(string content)
		{
			PointReference retValue = null;
			int x=0;
			int y=0;
			int comma=-1;

			retValue = new PointReference();
			if (content != null && content.Length > 0)
			{
				comma = content.IndexOf(",");
				if (comma < 0)
				{
					try
					{
						x = Convert.ToInt32(content);
					}
					catch
					{ }
				}
				else
				{
					try
					{
						// X is assigned before Y is parsed, so "3,a" gives (3,0) while "a,4" gives
						// (0,0).
						x = Convert.ToInt32(content.Substring(0,comma));
						y = Convert.ToInt32(content.Substring(comma+1,content.Length-(comma+1)));
					}
					catch
					{ }
				}
				retValue.X = x;
				retValue.Y = y;
			}
			return (retValue);
		}
		/// <summary>
		/// Produces the "x,y" form that Parse reads back.
		/// </summary>
		public override string ToString()
		{
			return (_x.ToString() + "," + _y.ToString());
		}
		public System.Drawing.Point ToPoint()
		{
			return (new System.Drawing.Point(_x, _y));
		}
		#endregion
	}
}
