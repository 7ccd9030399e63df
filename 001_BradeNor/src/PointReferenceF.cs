using System;
using System.Drawing;
using System.Globalization;

namespace BradeNor
{
	/// <summary>
	/// This object provides a reference type for the standard System.Drawing.PointF value type.
	/// </summary>
	public class PointReferenceF
	{
		/// <summary>
		/// As a class, one instance can be shared and changed through any reference to it, unlike a
		/// copied PointF.
		/// </summary>
		private float _x;
		private float _y;

		//Public interface
		public PointReferenceF()
		{
		}

		/// <summary>
		/// Int values become floats. Beyond 16,777,216 in magnitude, some integers cannot be held
		/// exactly.
		/// </summary>
		public PointReferenceF(int X, int Y)
		{
			_x = X;
			_y = Y;
		}

		public PointReferenceF(float X, float Y)
		{
			_x = X;
			_y = Y;
		}

		/// <summary>
		/// Makes a reference point from the standard point object
		/// </summary>
		/// <param name="point">The point to copy.</param>
		public PointReferenceF(Point point)
		{
			_x = point.X;
			_y = point.Y;
		}

		/// <summary>
		/// Makes a reference point from the standard pointF object
		/// </summary>
		/// <param name="point">The point to copy.</param>
		public PointReferenceF(PointF point)
		{
			_x = point.X;
			_y = point.Y;
		}

		public float X
		{
			get
			{
				return _x;
			}
			set
			{
				_x = value;
			}
		}

		public float Y
		{
			get
			{
				return _y;
			}
			set
			{
				_y = value;
			}
		}

		/// <summary>
		/// A null operand throws NullReferenceException. Every operator returns a new instance and
		/// leaves both operands unchanged.
		/// </summary>
		public static PointReferenceF operator +(PointReferenceF left, PointReferenceF right)
		{
			return new PointReferenceF(left.X + right.X, left.Y + right.Y);
		}

		public static PointReferenceF operator +(PointReferenceF left, PointF right)
		{
			return new PointReferenceF(left.X + right.X, left.Y + right.Y);
		}

		public static PointReferenceF operator -(PointReferenceF left, PointReferenceF right)
		{
			return new PointReferenceF(left.X - right.X, left.Y - right.Y);
		}

		public static PointReferenceF operator -(PointReferenceF left, PointF right)
		{
			return new PointReferenceF(left.X - right.X, left.Y - right.Y);
		}

		/// <summary>
		/// Multiplies component by component, not as a dot product: (2,3) * (4,5) gives (8,15).
		/// </summary>
		public static PointReferenceF operator *(PointReferenceF left, PointReferenceF right)
		{
			return new PointReferenceF(left.X * right.X, left.Y * right.Y);
		}

		public static PointReferenceF operator *(PointReferenceF left, PointF right)
		{
			return new PointReferenceF(left.X * right.X, left.Y * right.Y);
		}

		/// <summary>
		/// Divides component by component. A zero divisor gives infinity or NaN by float rules, not
		/// an exception.
		/// </summary>
		public static PointReferenceF operator /(PointReferenceF left, PointReferenceF right)
		{
			return new PointReferenceF(left.X / right.X, left.Y / right.Y);
		}

		public static PointReferenceF operator /(PointReferenceF left, PointF right)
		{
			return new PointReferenceF(left.X / right.X, left.Y / right.Y);
		}

		/// <summary>
		/// Converts the reference point to a PointF value
		/// </summary>
		/// <param name="original">The point to convert.</param>
		/// <returns>The equivalent PointF.</returns>
		public static explicit operator PointF(PointReferenceF original)
		{
			return original.ToPoint();
		}

		/// <summary>
		/// Converts a PointF value to a reference point
		/// </summary>
		/// <param name="original">The point to convert.</param>
		/// <returns>The equivalent reference point.</returns>
		public static explicit operator PointReferenceF(PointF original)
		{
			return new PointReferenceF(original.X, original.Y);
		}

        /// <summary>
        /// Clears (sets x & y to zero) the point
        /// </summary>
        public void Clear()
        {
            _x = 0;
            _y = 0;
        }

		/// <summary>
		/// Compare the X & Y values of two points
		/// </summary>
		/// <param name="obj">The point to compare with.</param>
		/// <returns>True if both coordinates are equal.</returns>
		public override bool Equals(object obj)
		{
			// Accepts a boxed PointF as well as a PointReferenceF. Anything else, including null,
			// is unequal.
			if (obj is PointF)
				return (this.Equals((PointF) obj));
			else if (obj is PointReferenceF)
				return (this.Equals((PointReferenceF) obj));
			else 
				return false;
		}

		public bool Equals(PointReferenceF reference)
		{
			return (reference.X == _x && reference.Y == _y);
		}

		public bool Equals(PointF valueType)
		{
			return (valueType.X == _x && valueType.Y == _y);
		}

		public override int GetHashCode()
		{
			// Equal points give equal sums, but swapped coordinates collide: (1,2) and (2,1) hash
			// alike.
			return (_x.GetHashCode() + _y.GetHashCode());
		}

		/// <summary>
		/// Creates a point out of the numbers in a string
		/// </summary>
		/// <param name="content">Text in the form x,y.</param>
		/// <returns>The parsed point.</returns>
		public static PointReferenceF Parse(string content)
		{
			PointReferenceF point = null;
			float x = 0.0F;
			float y = 0.0F;
			int pos = -1;

			point = new PointReferenceF();
			// Null or empty text gives (0,0). Numbers are read with the invariant culture, so '.'
			// is the decimal point and "1,5" means (1,5), not 1.5.
			if (content != null && content.Length > 0)
			{
				pos = content.IndexOf(",");
				//Meaning that the point is 0,#
				if (pos == 0)
				{
					try
					{
						y = Convert.ToSingle(content.Substring(1), CultureInfo.InvariantCulture);
					}
					catch {}
				}
				//Meaning that the point is #,0
				else if (pos < 0)
				{
					try
					{
						x = Convert.ToSingle(content, CultureInfo.InvariantCulture);
					}
					catch {}
				}
				else
				{
					//Extract the x value
					try
					{
						// If x parses and y fails, x is kept: "3,abc" gives (3,0). By contrast
						// "abc,4" gives (0,0), because y is never reached.
						x = Convert.ToSingle(content.Substring(0, pos), CultureInfo.InvariantCulture);
						y = Convert.ToSingle(content.Substring(pos + 1, content.Length - (pos + 1)), CultureInfo.InvariantCulture);
					}
					catch {}
				}
				point.X = x;
				point.Y = y;
			}
			return point;
		}

		/// <summary>
		/// Outputs the point as text
		/// </summary>
		/// <returns>The point in the form x,y, with a '.' before any decimals, as Parse reads it.</returns>
		public override string ToString()
		{
			return (_x.ToString(CultureInfo.InvariantCulture) + "," + _y.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Converts the object to a value type
		/// </summary>
		/// <returns>The equivalent PointF.</returns>
		public PointF ToPoint()
		{
			return new PointF(_x, _y);
		}
	}
}
