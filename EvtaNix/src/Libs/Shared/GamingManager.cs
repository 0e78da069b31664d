/*
 * Runs the scratch game: it stacks the receipt's play images, finds the areas to scratch on the
 * current one, and erases pixels as the user drags. Slow work (loading the image, finding
 * rectangles) runs on a background task, and its continuation runs on the caller's synchronization
 * context, where the views are updated. InitLayout must run first; it sets curIdx to the last
 * image and then calls SetHotSpot, and each Next moves down one image until index 0 has been
 * played.
 */
using System;
using System.Threading.Tasks;
using EvtaNix.bl.contracts;
using EvtaNix.bl;
using EvtaNix.Utils;

namespace EvtaNix.Libs.Shared
{
	public class GamingManager
	{
		private IPageController ownerPageController; 
		private IGaming ownerGaming;
		private bool premultiplied = false;

		public bool Initialized { get; private set; }

		public GamingManager (IPageController ownerPageController, IGaming ownerGaming, bool premultiplied)
		{
			this.ownerPageController = ownerPageController;
			this.ownerGaming = ownerGaming;
			this.premultiplied = premultiplied;
		}

		public void DisposeEx()
		{
			ownerPageController = null;
			ownerGaming = null;
		}

		/// <summary>
		/// Must be called on a thread that has a synchronization context, since the continuation is
		/// scheduled on it.
		/// </summary>
		public void InitLayout(string imgFilename, int w, int h, int count, bool primoEsito)
		{
			ownerPageController.ShowLoader();
			ownerGaming.curIdx = count - 1;
			bool loaded = false;
			Task.Factory.StartNew(() =>
				{
					try
					{
						ownerGaming.SetImageFromFileName(imgFilename, w, h).Wait();
						ownerGaming.SetBytesFromImage();
						loaded = true;
					}
					catch (Exception e)
					{
						Xamarin.Insights.Report(e);
					}
			}).ContinueWith(t =>
				{
					// With no image or bytes no view is made and the layout stays uninitialized.
					if (!loaded)
					{
						ownerPageController.HideLoader();
						return;
					}

					// The first view is centred and each next one sits half a screen lower; with
					// DisplayHeight 1000 and h 400 they start at y 300, 800, 1300.
					int yAdd = ownerPageController.DisplayHeight / 2 - h / 2;
					for (int i = 0; i < count; i++)
					{
						ownerGaming.CreateImgView(0, yAdd);
						// Only the top image, the last one created, gets touch input.
						if(i == count-1)
							ownerGaming.SetTouchListener(i);
						yAdd += ownerPageController.DisplayHeight / 2;
					}

					// SetHotSpot shows the loader again and its continuation hides it.
					SetHotSpot(primoEsito);
					Initialized = true;
				}, TaskScheduler.FromCurrentSynchronizationContext ());
		}

		public void SetHotSpot(bool esito)
		{
			ownerPageController.ShowLoader();
			ownerGaming.ReleaseHotSpots();
			TRect[] rects = null;
			Task.Factory.StartNew(() =>
				{
					try
					{
						// Pixels are read from the current image's bytes, with the premultiplied
						// flag given to the constructor.
						rects = GraphicsUtils.FindRectsOnImage(ownerGaming.imgBytes, ownerGaming.bitmapW, ownerGaming.bitmapH, 4, 300, premultiplied);
					}
					catch (Exception e)
					{
						Xamarin.Insights.Report(e);
						rects = new TRect[0];
					}}).ContinueWith(t =>{ 
					// If FindRectsOnImage throws, no hot spot is added.
					for (int i = 0; i < rects.Length; i++)
					{
						ownerGaming.AddHotSpot(rects[i], esito);
					}
					ownerGaming.BringToFrontCurrentImage();
					rects = null;
					ownerPageController.HideLoader();
					ownerGaming.SetHotSpotFinished();
				}, TaskScheduler.FromCurrentSynchronizationContext ());
		}

		/// <summary>
		/// Moves to the image below the current one and builds its scratch areas with the next
		/// draw's result; after index 0 it ends the game.
		/// </summary>
		public void Next(InfoEstrazione estrazione)
		{
			ownerGaming.RemoveTouchListener(ownerGaming.curIdx);
			if (ownerGaming.curIdx > 0)
			{
				ownerGaming.curIdx--;
				ownerGaming.SetBytesFromImage();
				ownerGaming.SetTouchListener(ownerGaming.curIdx);
				SetHotSpot(estrazione.vincita);
			}
			else
			{
				ownerGaming.End();
			}
		}

        public void GestureMove(TPoint startP, TPoint endP, float spessore)
		{
			// A null result leaves imgBytes and the displayed image unchanged.
			var bytes = GraphicsUtils.PanGesture(startP, endP, spessore, ownerGaming.imgBytes, ownerGaming.bitmapW, ownerGaming.bitmapH, ownerGaming.HotSpotList, new RGBColor(255, 255, 255, 255));
			if (bytes != null)
			{
				ownerGaming.imgBytes = bytes;
				ownerGaming.SetCurImageFromBytes();
			}
		}

		public static float GetCoveredPercentFromHotSpot(IHotSpot hotSpot)
		{
			int removed = 0;
			for (int i = 0; i < hotSpot.PixelsToRemove.Length; i++)
			{
				if(hotSpot.PixelsToRemove[i].removed)
					removed++;
			}
			// Integer division truncates: 3 of 8 pixels removed gives 300/8 = 37, so 63 percent is
			// still covered.
			return ((100 - ((removed*100) / hotSpot.PixelsToRemove.Length)));

		}

	}
}
