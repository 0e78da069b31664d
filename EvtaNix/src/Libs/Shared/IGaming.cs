using System.Collections.Generic;
using System.Threading.Tasks;
using EvtaNix.Utils;

namespace EvtaNix.Libs.Shared
{
	/// <summary>
	/// The scratch-card view that GamingManager drives: the layer images, their pixels and the hot
	/// spots found on them.
	/// </summary>
	public interface IGaming
	{
		int curIdx { get; set; }
		byte[] imgBytes { get; set; }
		int bitmapW { get; }
		int bitmapH { get; }
		List<IHotSpot> HotSpotList { get; }

		Task<bool> SetImageFromFileName (string filename, int width, int height);
		bool SetBytesFromImage ();
		void SetCurImageFromBytes ();
		void CreateImgView (float x, float y);
		void SetTouchListener (int imgIdx);
		void RemoveTouchListener (int imgIdx);
		void ReleaseHotSpots ();
		IHotSpot AddHotSpot (TRect rect, bool esito);
		void BringToFrontCurrentImage ();
		void SetHotSpotFinished ();
		void End ();
	}

	/// <summary>
	/// Settings of a game kind.
	/// </summary>
	public interface IGamingDefinition
	{
	}
}
