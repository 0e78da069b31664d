/*
 * Handles the profile picture for a PageControllerBase screen, with imgBytes carrying the current
 * image between its members. An image arrives either from the crop dialog (Dialog_OnCrop) or as
 * downloaded bytes (ByteResponseSuccess). Both paths turn it into an IMG_SERVERSIZE square JPEG in
 * imgBytes and then call context.SendData<WSEditImage>(). SaveImageToDevice later shrinks imgBytes
 * to IMG_LOCALSIZE, writes a PNG to the profile path and shows it as a circle in the ImageView.
 * DisposeEx drops every reference.
 */
using System;
using EvtaNix.bl;
using EvtaNix.bl.contracts;
using Android.Widget;
using Android.Content;
using Android.Support.V4.Graphics.Drawable;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.Threading.Tasks;
using System.IO;
using EvtaNix.Utils;
using Plugin.Media.Abstractions;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	public class TEditImage:IEditImage
	{
		private ImageView imgProfile;
		PageControllerBase context;

		/// <summary>
		/// Written by the crop and download paths and read by GetBytesForServer and
		/// SaveImageToDevice; after a successful SaveImageToDevice it holds the smaller local-size
		/// image.
		/// </summary>
		public byte[] imgBytes { get; set; }
		/// <summary>
		/// Picture handed to a newly created crop dialog; SaveImageToDevice deletes this file when
		/// it exists.
		/// </summary>
		public string tempFilePath { get; set; }

		CropImageDialog cropDialog;

		public TEditImage(ImageView imgProfile, PageControllerBase context)
		{
			this.imgProfile = imgProfile;
			this.context = context;
		}

		public void SetImgProfileToView(Stream fs)
		{
			if (imgProfile == null)
				return;
			
			// A null stream shows the default profile icon instead of a decoded picture.
			if(fs == null)
			{
				imgProfile.SetImageResource(Resource.Drawable.icon_profile);
				imgProfile.Invalidate();
				return;
			}

			using (var bitmap = BitmapFactory.DecodeStream(fs))
			{
				var roundedDrawable = RoundedBitmapDrawableFactory.Create(context.Resources, bitmap);
				roundedDrawable.Circular = true;
				imgProfile.SetImageDrawable(roundedDrawable);
				imgProfile.Invalidate();
			}
		}

		public void Crop()
		{


			// A crop dialog that already exists is reused by its tag, for example after a
			// rotation: it is already shown and gets this OnCrop handler, once.
			cropDialog = context.FragmentManager.FindFragmentByTag("CropImageDialog") as CropImageDialog;

			if (cropDialog == null)
			{
				// tempFilePath must be set before Crop runs, because a new dialog is created from
				// it.
				cropDialog = CropImageDialog.NewInstance(tempFilePath);
				cropDialog.Show(context.FragmentManager, "CropImageDialog");
			}
			cropDialog.OnCrop -= Dialog_OnCrop;
			cropDialog.OnCrop += Dialog_OnCrop;
		}

		void Dialog_OnCrop(object sender, CropImageDialog.CropImageDialogEventArgs e)
		{
			
			// Unsubscribes first, so each crop result is handled only once, even when the bitmap
			// is null.
			cropDialog.OnCrop -= Dialog_OnCrop;

			if (e.bitmap == null)
				return;
			
			// Both sides are scaled to IMG_SERVERSIZE, so a non-square crop is stretched rather
			// than cut.
			using (Bitmap scaledBitmap = Bitmap.CreateScaledBitmap(e.bitmap, ApplicationManager.IMG_SERVERSIZE, ApplicationManager.IMG_SERVERSIZE, true))
			{
				using (var ms = new System.IO.MemoryStream())
				{
					scaledBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
					imgBytes = ms.ToArray();
				}
                // Called only after imgBytes holds the new server-size JPEG.
                context.SendData<WSEditImage>();
			}
		}

        public byte[] GetBytesForServer()
        {
            byte[] returnImageBytes = null;
			// Re-encodes imgBytes as an IMG_SERVERSIZE square JPEG at quality 100; imgBytes must
			// be set before this call.
			using (var bitmap = BitmapFactory.DecodeByteArray(imgBytes, 0, imgBytes.Length))
			{
				using (Bitmap scaledBitmap = Bitmap.CreateScaledBitmap(bitmap, ApplicationManager.IMG_SERVERSIZE, ApplicationManager.IMG_SERVERSIZE, true))
				{
					using (var ms = new System.IO.MemoryStream())
					{
						scaledBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
						returnImageBytes = ms.ToArray();
					}
				}
			}
            return returnImageBytes;
        }

        /// <summary>
        /// Must be called on the UI thread, because the view update is scheduled on the caller's
        /// synchronization context; returns false at once when there is no image.
        /// </summary>
        public async Task<bool> SaveImageToDevice()
        {
            if (imgBytes == null)
            {
                return false;
            }

            bool res = true;
			RoundedBitmapDrawable roundDrawable = null;

			// The await covers both the background work and the ContinueWith, so by the return res
			// is final and the view is already updated.
			await Task.Factory.StartNew(() =>
			{
				try
				{
					using (var bitmap = BitmapFactory.DecodeByteArray(imgBytes, 0, imgBytes.Length))
					{
						using (Bitmap scaledBitmap = Bitmap.CreateScaledBitmap(bitmap, ApplicationManager.IMG_LOCALSIZE, ApplicationManager.IMG_LOCALSIZE, true))
						{
							// imgBytes is replaced by the IMG_LOCALSIZE bytes, so later
							// GetBytesForServer calls start from the smaller image.
							imgBytes = DroidUtils.GetBytesFromBitmap(scaledBitmap);

							if (!string.IsNullOrEmpty(tempFilePath) && File.Exists(tempFilePath))
								File.Delete(tempFilePath);

							string fileStorage = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
							Java.IO.File fileForImages = new Java.IO.File(fileStorage);

							if (!fileForImages.Exists())
							{
								fileForImages.Mkdirs();
							}

							String filePath = ApplicationManager.GetImgProfileFullPath();

							// File.Create overwrites any picture already stored at the profile
							// path.
							using (var os = System.IO.File.Create(filePath))
							{
								try
								{
									scaledBitmap.Compress(Bitmap.CompressFormat.Png, 100, os);
									os.Flush();
									os.Close();
								}
								catch (Exception ex)
								{
									// A failed write is reported and makes the result false, but
									// the drawable below is still built.
									Xamarin.Insights.Report(ex);
									res = false;
								}
							}

							if (imgProfile != null)
							{
								// Only built here; it is applied in the continuation, since
								// Android views must be changed on the UI thread.
								roundDrawable = RoundedBitmapDrawableFactory.Create(context.Resources, scaledBitmap);
								roundDrawable.Circular = true;
							}

						}
					}
				}
				catch
				{
					// Any other failure, including a decode error, yields false without being
					// reported.
					res = false;
				}

			}).ContinueWith(t =>
			{
				// The view changes only when every step succeeded and a drawable was built.
				if (res && imgProfile != null && roundDrawable != null)
				{
					imgProfile.SetImageDrawable(roundDrawable);
					imgProfile.Invalidate();
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
			return res;
		}

		public void PluginError()
		{
			context.ShowAlert(context.GetString(Resource.String.errore_generico), string.Empty);
		}
			
		public void ByteResponseSuccess(byte[] byteArray)
		{
			// A null array does nothing: no alert and no send.
			if(byteArray != null)
			{
				int originalWidth = 0, originalHeight = 0;
				int width = 0, height = 0;
				int offsetX = 0, offsetY = 0;

				try
				{
					using (BitmapFactory.Options options = new BitmapFactory.Options())
					{
						// The first pass decodes only the bounds, so the size is known without
						// allocating the bitmap; a size of -1 is replaced by 512.
						options.InJustDecodeBounds = true;
						BitmapFactory.DecodeByteArray(byteArray, 0, byteArray.Length, options);
						originalWidth = options.OutWidth != -1 ? options.OutWidth : 512;
						originalHeight = options.OutHeight != -1 ? options.OutHeight : 512;
					}
				}
				catch(Exception ex)
				{
					Xamarin.Insights.Report(ex);
					context.ShowAlert(context.GetString(Resource.String.erroreCrop), string.Empty);
					return;
				}

				// Scales the shorter side to IMG_SERVERSIZE and centers the square on the longer
				// side. For example, with a size of 200 and an 800×400 image: height 200, width
				// 800*200/400 = 400, offsetX (400-200)/2 = 100, so the middle 200×200 is kept.
				if (originalWidth >= originalHeight)
				{
					height = ApplicationManager.IMG_SERVERSIZE;
					width = Convert.ToInt32(originalWidth * ApplicationManager.IMG_SERVERSIZE / originalHeight);
					offsetX = Convert.ToInt32((width - ApplicationManager.IMG_SERVERSIZE) / 2f);
					offsetY = 0;
				}
				else
				{
					width = ApplicationManager.IMG_SERVERSIZE;
					height = Convert.ToInt32(originalHeight * ApplicationManager.IMG_SERVERSIZE / originalWidth);
					offsetX = 0;
					offsetY = Convert.ToInt32((height - ApplicationManager.IMG_SERVERSIZE) / 2f);
				}

				try
				{
					using (var bitmap = BitmapFactory.DecodeByteArray(byteArray, 0, byteArray.Length))
					{
						using (var scaledBitmap = Bitmap.CreateScaledBitmap(bitmap, width, height, true))
						{
							// Cuts the IMG_SERVERSIZE square at the computed offset out of the
							// scaled bitmap.
							using (var croppedBitmap = Bitmap.CreateBitmap(scaledBitmap, offsetX, offsetY, ApplicationManager.IMG_SERVERSIZE, ApplicationManager.IMG_SERVERSIZE))
							{
								using (var ms = new System.IO.MemoryStream())
								{
									croppedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
									imgBytes = ms.ToArray();
								}
							}
						}
					}
				}
				catch(Exception ex)
				{
					Xamarin.Insights.Report(ex);
					context.ShowAlert(context.GetString(Resource.String.erroreCrop), string.Empty);
					return;
				}

                // Reached only when both decode steps succeeded; each failure path alerts and
                // returns first.
                context.SendData<WSEditImage>();
			}
		}

        public void DisposeEx()
        {
            // Drops the image, view, activity and dialog references; the instance can't be used
            // after this.
            imgBytes = null;
			imgProfile = null;
			context = null;
			cropDialog = null;
        }



	}
}
