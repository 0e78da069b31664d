namespace EvtaNix.Utils
{
	/// <summary>
	/// One pixel of a hot spot, removed once a scratch stroke has passed over it.
	/// </summary>
	public struct HotSpotPixel
	{
		public int x;
		public int y;
		public bool removed;
	}

	public interface IHotSpot
	{
		HotSpotPixel[] PixelsToRemove { get; }

		void DisposeEx();
	}

	/// <summary>
	/// A scratch area on the card image: rect in bitmap pixels, whose pixels make PixelsToRemove,
	/// and the Frame of the label shown over it.
	/// </summary>
	public abstract class HotSpotBase : IHotSpot
	{
		TRect _rect;

		public TRect rect
		{
			get
			{
				return _rect;
			}
			set
			{
				_rect = value;
				PixelsToRemove = value == null ? null : GetPixels(value);
			}
		}

		public TRect Frame { get; set; }

		public HotSpotPixel[] PixelsToRemove { get; protected set; }

		public abstract void DisposeEx();

		public abstract void SetText(string text, TPoint labelCenter);

		static HotSpotPixel[] GetPixels(TRect r)
		{
			int x0 = (int)r.X, y0 = (int)r.Y, w = (int)r.Width, h = (int)r.Height;
			var pixels = new HotSpotPixel[w * h];
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i].x = x0 + i % w;
				pixels[i].y = y0 + i / w;
			}
			return pixels;
		}
	}
}
