/*
 * Extension helpers for Android UI code: a one-button alert built and shown on the UI thread,
 * loading a remote image into an ImageView, and converting an RGBColor to an Android Color.
 * LoadImage awaits LoadImageFromUrl, which downloads the bytes through a single shared HttpClient
 * and decodes them into a Bitmap.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EvtaNix.Utils;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    public static class Extensions
    {
        #region MethodExtensions

        public static void ShowAlert(this Activity activity, string message)
        {
            // Building and showing the dialog is posted to the UI thread, so callers may invoke
            // this from a background thread.
            activity.RunOnUiThread(() =>
                 {
                     var builder = new AlertDialog.Builder(activity);
                     builder.SetTitle(Resource.String.app_name);
                     builder.SetMessage(message);
                     builder.SetPositiveButton("OK", (s, e) =>
                     {
                         (s as AlertDialog).Dismiss();
                     });
                     var dialog = builder.Create();
                     dialog.Show();
                 });

        }

        /// <summary>
        /// Async void with an empty catch: a failed download or decode leaves the ImageView with
        /// its previous content, and the caller gets no signal.
        /// </summary>
        public async static void LoadImage(this ImageView img, string url)
        {
            try
            {
                img.SetImageBitmap(await LoadImageFromUrl(url));
            }
            catch
            {
            }
        }

        // One client serves every image request.
        static readonly HttpClient httpClient = new HttpClient();

        static async Task<Bitmap> LoadImageFromUrl(string imageUrl)
        {
            var imageBytes = await httpClient.GetByteArrayAsync(imageUrl);
            // A null byte array yields a null bitmap instead of a decode call.
            return imageBytes != null ? await BitmapFactory.DecodeByteArrayAsync(imageBytes, 0, imageBytes.Length) : null;
        }

        #endregion

        #region ExtensionMethods

        public static Color ToColor(this RGBColor srcColor)
        {
            // Color.Argb takes alpha first, so A is passed before R, G and B.
            return Color.Argb(srcColor.A, srcColor.R, srcColor.G, srcColor.B);
        }

        #endregion
    }
}
