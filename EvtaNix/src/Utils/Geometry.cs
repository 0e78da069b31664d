namespace EvtaNix.Utils
{
	/// <summary>
	/// A plain mutable pair of coordinates; the parameterless constructor leaves both at 0.
	/// </summary>
	public class TPoint
	{
		public double X { get; set; }
		public double Y { get; set; }

		public TPoint()
		{
		}

		public TPoint(double x, double y)
		{
			X = x;
			Y = y;
		}
	}

	public class TRect
	{
		public double X { get; set; }
		public double Y { get; set; }
		public double Width { get; set; }
		public double Height { get; set; }

		public double MidX
		{
			get
			{
				// Centre along x: X 10 and Width 4 give 12. A negative Width puts it left of X.
				return X + Width / 2;
			}
		}

		public double MidY
		{
			get
			{
				return Y + Height / 2;
			}
		}

		public TRect(double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}

	public class TRange
	{
		public float Min { get; set; }
		public float Max { get; set; }

		public TRange(float min, float max)
		{
			Min = min;
			Max = max;
		}
	}

	/// <summary>
	/// Channels are plain ints with no range check; the named colours below keep to 0..255.
	/// </summary>
	public class RGBColor
	{
		public int R { get; set; }
		public int G { get; set; }
		public int B { get; set; }
		public int A { get; set; }

		public RGBColor(int r, int g, int b, int a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}
	}

	/// <summary>
	/// The app's named colours.
	/// </summary>
	public static class ColorsManager
	{
		/// <summary>
		/// Each call builds a new instance, so a caller that changes a channel alters only its own
		/// copy.
		/// </summary>
		public static RGBColor Bianco()
		{
			return new RGBColor(255, 255, 255, 255);
		}

		public static RGBColor Nero()
		{
			return new RGBColor(0, 0, 0, 255);
		}

		public static RGBColor GrigioChiaro()
		{
			return new RGBColor(204, 204, 204, 255);
		}

		public static RGBColor GrigioScuro()
		{
			return new RGBColor(85, 85, 85, 255);
		}

		public static RGBColor BluScuro()
		{
			return new RGBColor(0, 45, 98, 255);
		}

		public static RGBColor BluScuroScuro()
		{
			return new RGBColor(0, 25, 56, 255);
		}

		public static RGBColor GialloChiaro()
		{
			return new RGBColor(255, 222, 89, 255);
		}
	}
}
