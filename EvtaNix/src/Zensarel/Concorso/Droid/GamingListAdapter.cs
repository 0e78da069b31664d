/*
 * Shows a list of scratch cards, one per GamingListItem, where only the active card can be
 * scratched. Each adapter decodes its card and mask drawables in the background at a size derived
 * from cellWidth. It then finds the scratch rectangle on the card and composes card plus mask into
 * a raw pixel array, imgBytes, before raising OnInitialized. GetView recycles rows through Holder,
 * places the result label over that rectangle and rebuilds the scratchable image for the active
 * item. Strokes from GestureMove or GrattaSubito rewrite imgBytes and redraw curImage, while
 * curImage and curIdx track which recycled ImageView is the scratchable one. End reports the
 * winnings and moves the application to its final state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using Grantland.Widget;

using System.Collections;
using EvtaNix.bl.contracts;
using EvtaNix.bl;
using Color = Android.Graphics.Color;
using Xamarin;
using Android.Animation;
using EvtaNix.Utils;
using Java.Nio;
using Android.Graphics.Drawables;
using Android.Renderscripts;
using EvtaNix.Libs.Shared;
using EvtaNix.Zensarel.Concorso;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    /// <summary>
    /// One row of the list: the draw result to show, whether this row is the scratchable one, and
    /// whether its scratch surface has already been built.
    /// </summary>
    public class GamingListItem
    {
        public GamingListItem() { }
        public InfoEstrazione estrazione { get; set; }
        public bool active { get; set; }
        /// <summary>
        /// Set to true by CreateGrattaVinci, so later rebinds keep the scratched pixels and, once
        /// inactive, the row shows the back image.
        /// </summary>
        public bool modified { get; set; }
    }

    public class GamingListAdapter : ArrayAdapter<GamingListItem>
    {
        /// <summary>
        /// Caches the row's child views in the view's Tag so recycled rows skip FindViewById; it
        /// derives from Java.Lang.Object because Tag takes a Java object.
        /// </summary>
        public class Holder : Java.Lang.Object
        {
            public Holder() {}
            public ImageView imgGrattaVinci { get; set; }
            public AutofitTextView lblEsito { get; set; }
            public Button btnGrattaSubito { get; set; }
            public LinearLayout backLayer { get; set; }
            /// <summary>
            /// Drops the view references before disposing the Java peer; DisposeEx on the adapter
            /// calls it for every tracked row.
            /// </summary>
            public void DisposeEx()
            {
                this.imgGrattaVinci = null;
                this.lblEsito = null;
                this.btnGrattaSubito = null;
                this.backLayer = null;
                base.Dispose();
            }
        }
        private GamingActivity ownerGaming;

        /// <summary>
        /// Decoded bitmap pixels per on-screen image pixel (bitmapW / imgW); stays 1 until the card
        /// bitmap has been decoded.
        /// </summary>
        public double scaleFactor { get; protected set; }

        public List<object> imgList { get; protected set; }
        public List<IHotSpot> HotSpotList { get; protected set; }

        /// <summary>
        /// Rectangles found on the card bitmap by FindHotSpot, in bitmap pixels; only index 0 is
        /// used, as the scratch area.
        /// </summary>
        private TRect[] rects;
        /// <summary>
        /// Every row view ever inflated, so DisposeEx can unhook the click handlers of rows the
        /// list is still recycling.
        /// </summary>
        private List<View> Views;

        public EventHandler OnInitialized { get; set; }

        public bool DisableGratta { get; set; }

        public Bitmap Image { get; private set; }
        public Bitmap MaskImage { get; private set; }

        public int bitmapW { get; protected set; }
        public int bitmapH { get; protected set; }
        public int imgW { get; protected set; }
        public int imgH { get; protected set; }
        /// <summary>
        /// Card with mask drawn over it, as raw pixels; BytesToBitmap reads it back as a bitmapW by
        /// bitmapH ARGB_8888 bitmap, so its length must match that size.
        /// </summary>
        public byte[] imgBytes { get; set; }
        public ImageView curImage { get; set; }
        /// <summary>
        /// Position of the active item, written by GetView; GetView compares it with the row being
        /// bound to move the touch listener to the right recycled ImageView.
        /// </summary>
        public int curIdx { get; set; }

        public int cellWidth { get; private set; }

        /// <summary>
        /// Resource id -1 is passed because GetView inflates its own layout. Initialize is async
        /// void, so the constructor returns before the image data exists.
        /// </summary>
        public GamingListAdapter(Context context, GamingActivity ownerGaming, int cellWidth)
            : base(context, -1)
        {
            this.scaleFactor = 1;

            this.ownerGaming = ownerGaming;
            this.cellWidth = cellWidth;
            this.imgList = new List<object>();
            this.HotSpotList = new List<IHotSpot>();
            this.Views = new List<View>();

            this.Initialize();
        }

        public GamingListAdapter(Context context, GamingActivity ownerGaming, IList<GamingListItem> items, int cellWidth)
            : base(context, -1, items)
        {
            this.scaleFactor = 1;

            this.ownerGaming = ownerGaming;
            this.cellWidth = cellWidth;
            this.imgList = new List<object>();
            this.HotSpotList = new List<IHotSpot>();
            this.Views = new List<View>();

            this.Initialize();
        }
        
        /// <summary>
        /// The steps run in this order because FindHotSpot reads Image and SetBytesFromImage needs
        /// both Image and MaskImage. The loader stays up until all three are done. The height keeps
        /// the card's 337:215 ratio: a 337-pixel cell gives 215, a 674-pixel cell gives 430.
        /// </summary>
        public async void Initialize()
        {
            ownerGaming.ShowLoader(null, false);

            int width = cellWidth;

            int height = Convert.ToInt32(width * 215f / 337f);

            // caricamento immagine
            await SetImageFromFileName(string.Format("{0}", Resource.Drawable.grattavincismd), width, height);

            // cerca rect solido (hotspot)
            await this.FindHotSpot();

            await Task.Factory.StartNew(() => {
                SetBytesFromImage();
            });

            ownerGaming.HideLoader();

            if (OnInitialized != null)
                OnInitialized(this, new EventArgs());
        }
        
        /// <summary>
        /// Tears down the adapter for good. HotSpotList and Views are nulled at the end, so any
        /// later call that touches them, including a second DisposeEx, throws.
        /// </summary>
        public virtual void DisposeEx()
        {
            ReleaseHotSpots();
            for (int n = 0; n < this.Views.Count; ++n)
            {
                View v = this.Views[n];
                if (v.Tag != null)
                {
                    (((Holder)v.Tag).btnGrattaSubito).Click -= BtnGrattaSubito_Click;
                    ((Holder)v.Tag).DisposeEx();
                    v.Tag = null;
                    this.Views[n] = null;
                }
            }
            this.Views.Clear();
            this.Views = null;
            this.ownerGaming = null;
            this.rects = null;
            if (this.Image != null)
            {
                this.Image.Dispose();
                this.Image = null;
            }
            if (this.MaskImage != null)
            {
                this.MaskImage.Dispose();
                this.MaskImage = null;
            }
            this.imgBytes = null;
            this.curImage = null;
            this.imgList = null;
            this.HotSpotList = null;
        }

        /// <summary>
        /// Depends on Initialize having finished, because new rows read rects[0], imgW and bitmapW.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            Holder holder;
            GamingListItem item = GetItem(position);
            if (view != null)
            {
                holder = view.Tag as Holder;
            }
            else
            {
                LayoutInflater inflater = LayoutInflater.FromContext(this.Context);

                view = inflater.Inflate(Resource.Layout.GamingItem, parent, false) as RelativeLayout;
                holder = new Holder();
                holder.imgGrattaVinci = view.FindViewById<ImageView>(Resource.Id.imgGrattaVinci);
                holder.lblEsito = view.FindViewById<AutofitTextView>(Resource.Id.lblEsito);
                holder.btnGrattaSubito = view.FindViewById<Button>(Resource.Id.btnGrattaSubito);
                holder.backLayer = view.FindViewById<LinearLayout>(Resource.Id.backLayerGratta);
                
                holder.lblEsito.Text = String.Empty;

                // Converts bitmap pixels to view pixels; the label is 20 pixels narrower than the
                // scaled scratch rectangle.
                float wscale = ((float)this.imgW / this.bitmapW);
                holder.lblEsito.SetMaxWidth(Convert.ToInt32(this.rects[0].Width * wscale) - 20);
                holder.lblEsito.SetWidth(Convert.ToInt32(this.rects[0].Width * wscale) - 20);
                
                ViewGroup.LayoutParams layoutParams = holder.imgGrattaVinci.LayoutParameters;
                layoutParams.Width = this.imgW;
                layoutParams.Height = this.imgH;
                holder.imgGrattaVinci.LayoutParameters = layoutParams;

                layoutParams = holder.backLayer.LayoutParameters;
                layoutParams.Width = this.imgW;
                // The back layer is inset 3 pixels at top and bottom from the image.
                layoutParams.Height = this.imgH - 6;
                holder.backLayer.LayoutParameters = layoutParams;
                holder.backLayer.SetY(3);

                holder.btnGrattaSubito.Visibility = ViewStates.Gone;
                holder.btnGrattaSubito.Click += BtnGrattaSubito_Click;
                
                view.Tag = holder;
                
                Views.Add(view);
            }

            
            // A recycled ImageView may still be the scratchable one from another position, so its
            // touch listener is removed. Conversely, the ImageView now bound to curIdx gets the
            // owner activity as listener.
            if (holder.imgGrattaVinci == this.curImage && this.curIdx != position)
            {
                // il layout widget è la sua vista attiva, ma in realtà non è quella che sto costruendo
                holder.imgGrattaVinci.SetOnTouchListener(null);
                this.curImage = null;
            }
            else if (holder.imgGrattaVinci != this.curImage && this.curIdx == position)
            {
                // il layout widget non è la sua vista attiva e in realtà è quella che costruisco
                // devo attivarla
                holder.imgGrattaVinci.SetOnTouchListener(this.ownerGaming);
                this.curImage = holder.imgGrattaVinci;
            }

            if (item.estrazione != null)
            {
                if (item.estrazione.vincita)
                {
                    // The prize value is formatted as currency with no decimals in Italian
                    // culture.
                    holder.lblEsito.Text =
                        "HAI VINTO\n" +
                        item.estrazione.premioDescrizioneGiocata.ToUpper() + "\n" +
                        item.estrazione.premioValore.ToString("C0", System.Globalization.CultureInfo.CreateSpecificCulture("it-IT"));
                }
                else
                {
                    holder.lblEsito.Text = "NON HAI VINTO";
                }
                holder.lblEsito.Invalidate();
                holder.lblEsito.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                // Centres the label vertically on the scratch rectangle. With imgW 337 and bitmapW
                // 674, wscale is 0.5, so a rectangle MidY of 200 bitmap pixels lands 100 view
                // pixels below the image's top.
                float wscale = ((float)this.imgW / this.bitmapW);
                TPoint rectCenter = new TPoint(holder.imgGrattaVinci.GetX() + (rects[0].MidX * wscale), holder.imgGrattaVinci.GetY() + (rects[0].MidY * wscale));
                holder.lblEsito.SetY(Convert.ToSingle(rectCenter.Y - (holder.lblEsito.MeasuredHeight / 2.0)));
                holder.lblEsito.Invalidate();
            }

            // Becoming active also sets curIdx, so the listener check above follows this row on
            // later rebinds.
            if (item.active)
            {
                this.curIdx = position;

                // in maniera asincrona devo lanciare la rigenerazione della gratta e vinci
                this.CreateGrattaVinci(holder, item);

                holder.btnGrattaSubito.Visibility = ViewStates.Visible;
                holder.lblEsito.SetTextColor(ColorsManager.Nero().ToColor());
            }
            else
            {
                holder.btnGrattaSubito.Visibility = ViewStates.Gone;
                // A row already played or already scratched shows the card back with grey text in
                // front; otherwise the untouched card image is brought to the front over the
                // label.
                if (item.estrazione != null && (item.modified || item.estrazione.giocata))
                {
                    holder.imgGrattaVinci.SetImageResource(Resource.Drawable.backgrattavincismd);
                    holder.lblEsito.SetTextColor(ColorsManager.GrigioScuro().ToColor());
                    holder.lblEsito.BringToFront();
                }
                else
                {
                    holder.imgGrattaVinci.SetImageResource(Resource.Drawable.grattavincismd);
                    holder.imgGrattaVinci.BringToFront();
                }
            }

            return view;
        }

        /// <summary>
        /// DisableGratta lets only the first tap reach the owner activity until something resets
        /// the flag.
        /// </summary>
        void BtnGrattaSubito_Click(object sender, EventArgs e)
        {
            if (!DisableGratta)
            {
                DisableGratta = true;
                ownerGaming.GrattaSubito();
            }
        }

        /// <summary>
        /// Makes holder's image the scratch surface. For an item not yet modified, it rebuilds
        /// imgBytes from the clean card plus mask and replaces all hotspots with a new one. An item
        /// already modified keeps its scratched bytes and hotspots, so rebinding does not reset the
        /// scratching.
        /// </summary>
        public void CreateGrattaVinci(Holder holder, GamingListItem item)
        {
            this.curImage = holder.imgGrattaVinci;

            curImage.BringToFront();

            // aggiungo gli hotspot per il fill intero dell'immagine

            if (!item.modified)
            {
                SetBytesFromImage();
                for (int m = 0; m < this.HotSpotList.Count; ++m)
                {
                    this.HotSpotList[m].DisposeEx();
                    this.HotSpotList[m] = null;
                }
                this.HotSpotList.Clear();

                AddHotSpot(holder);
            }

            curImage.SetOnTouchListener(ownerGaming);

            SetCurImageFromBytes();
            curImage.Invalidate();

            item.modified = true;
        }
        
        /// <summary>
        /// The string must parse as an integer resource id. The card is decoded in two passes:
        /// bounds only first, then with a power-of-two sample size, so the bitmap can be larger
        /// than width by height. Awaiting the empty continuation resumes only after the decode task
        /// has run, and the result is always true.
        /// </summary>
        public async Task<bool> SetImageFromFileName(string filename, int width, int height)
        {
            await Task.Factory.StartNew(() =>
            {
                int resourceId = Int32.Parse(filename);

                this.imgW = width;
                this.imgH = height;

                BitmapFactory.Options options = new BitmapFactory.Options();
                options.InJustDecodeBounds = true;
                BitmapFactory.DecodeResource(this.ownerGaming.Resources, resourceId, options);

                options.InSampleSize = CalculateInSampleSize(options.OutWidth, options.OutHeight, width, height);
                options.InJustDecodeBounds = false;
                options.InPreferredConfig = Bitmap.Config.Argb8888;

                this.Image = BitmapFactory.DecodeResource(this.ownerGaming.Resources, resourceId, options);
                if (this.Image != null)
                {
                    this.bitmapW = Image.Width;
                    this.bitmapH = Image.Height;

                    // For example, a 674-pixel-wide bitmap shown at 337 pixels gives a scaleFactor
                    // of 2.
                    this.scaleFactor = ((double)this.bitmapW / this.imgW);
                }

                options = new BitmapFactory.Options();
                options.InJustDecodeBounds = false;
                options.InPreferredConfig = Bitmap.Config.Argb8888;

                // The mask is decoded at full size without sampling, and SetBytesFromImage draws
                // it at the origin over Image.
                this.MaskImage = BitmapFactory.DecodeResource(this.ownerGaming.Resources, Resource.Drawable.grattavincismask, options);
            }).ContinueWith((t) =>
            {
            }, TaskScheduler.FromCurrentSynchronizationContext());

            return true;
        }
        
        /// <summary>
        /// Copies Image's pixels into a byte array and searches it for rectangles with fixed
        /// parameters; the result replaces rects and the method always returns true.
        /// </summary>
        public async Task<bool> FindHotSpot()
        {
            await Task.Factory.StartNew(() =>
            {
                byte[] pixels = null;
                using (var buffer = Java.Nio.ByteBuffer.Allocate(this.Image.ByteCount))
                {
                    this.Image.CopyPixelsToBuffer(buffer);
                    buffer.Rewind();
                    pixels = new byte[this.Image.ByteCount];
                    buffer.Get(pixels);
                }

                this.rects = GraphicsUtils.FindRectsOnImage(pixels, bitmapW, bitmapH, 4, 0, 255, 0, true);
                pixels = null;
            }).ContinueWith((t) =>
            {
            }, TaskScheduler.FromCurrentSynchronizationContext());
            return true;
        }
        
        /// <summary>
        /// Rebuilds a bitmap from imgBytes and shows it in curImage; nothing happens when there is
        /// no current image.
        /// </summary>
        public void SetCurImageFromBytes()
        {
            if (curImage == null)
                return;

            using (var bitmap = BytesToBitmap(this.imgBytes, this.bitmapW, this.bitmapH))
            {
                curImage.SetImageBitmap(bitmap);
            }
        }

        /// <summary>
        /// Draws Image and then MaskImage at the origin onto a new bitmap of Image's size and
        /// config, and stores its pixels in imgBytes. This discards any scratching done on the
        /// previous bytes.
        /// </summary>
        public bool SetBytesFromImage()
        {
            using (var composed = Bitmap.CreateBitmap(this.Image.Width, this.Image.Height, this.Image.GetConfig()))
            {
                Canvas canvas = new Canvas(composed);
                canvas.DrawBitmap(Image, new Matrix(), null);
                canvas.DrawBitmap(this.MaskImage, 0, 0, null);

                using (var buffer = Java.Nio.ByteBuffer.Allocate(composed.ByteCount))
                {
                    composed.CopyPixelsToBuffer(buffer);
                    buffer.Rewind();
                    this.imgBytes = new byte[composed.ByteCount];
                    buffer.Get(this.imgBytes);
                }
            }

            return true;
        }

        /// <summary>
        /// The x and y arguments are not used; curImage is shown with the card bitmap without the
        /// mask.
        /// </summary>
        public void CreateImgView(float x, float y)
        {
            if (curImage == null)
                return;

            curImage.SetImageBitmap(this.Image);
        }

        /// <summary>
        /// Hands the stroke, its thickness, the current pixels and the hotspots to
        /// GraphicsUtils.PanGesture and shows the returned pixels.
        /// </summary>
        public void GestureMove(TPoint startP, TPoint endP, double spessore)
        {
            // PanGesture may return null; the bytes and the displayed image then stay unchanged.
            var bytes = GraphicsUtils.PanGesture(startP, endP, spessore, imgBytes, bitmapW, bitmapH, this.HotSpotList, new RGBColor(255, 255, 255, 255));
            if (bytes != null)
            {
                imgBytes = bytes;
                SetCurImageFromBytes();
            }
        }

        /// <summary>
        /// Scratches the whole first hotspot in one stroke: a horizontal line at rect.MidY from the
        /// left edge to the right edge, as thick as the rect is tall. For example, X 40 and Width
        /// 500 give a stroke from x 40 to x 540. Without hotspots it does nothing.
        /// </summary>
        public void GrattaSubito()
        {
            if (this.HotSpotList == null || this.HotSpotList.Count == 0)
                return;

            DisableGratta = true;
            HotSpot hotspot = HotSpotList[0] as HotSpot;

            double spessore = hotspot.rect.Height;
            TPoint startP = new TPoint(hotspot.rect.X, hotspot.rect.MidY);
            TPoint endP = new TPoint(hotspot.rect.X + hotspot.rect.Width, hotspot.rect.MidY);

            GestureMove(startP, endP, spessore);

            this.ownerGaming.StartVincitaAnimation();
        }

        public void BringToFrontCurrentImage()
        {
            if (this.curImage == null)
                return;

            curImage.BringToFront();
        }

        /// <summary>
        /// imgIdx is ignored; the listener always goes on curImage, the same as
        /// RemoveTouchListener.
        /// </summary>
        public void SetTouchListener(int imgIdx)
        {
            if (this.curImage == null)
                return;

            curImage.SetOnTouchListener(this.ownerGaming);
        }

        public void SetHotSpotFinished()
        {
        }

        public void RemoveTouchListener(int imgIdx)
        {
            if (this.curImage == null)
                return;

            curImage.SetOnTouchListener(null);
        }

        /// <summary>
        /// rect is the scratch area in bitmap pixels. Frame is the label's offset from curImage and
        /// its measured size, scaled into bitmap pixels by scaleFactor. If creation fails, the
        /// error is reported as a warning and the object is still returned, so a non-null result
        /// does not prove it was added to HotSpotList.
        /// </summary>
        public IHotSpot AddHotSpot(Holder holder)
        {
            HotSpot hotspot = null;

            try
            {
                hotspot = new HotSpot();
                hotspot.rect = rects[0];
                double X = Math.Round((holder.lblEsito.GetX() - curImage.GetX()) * scaleFactor);
                double Y = Math.Round((holder.lblEsito.GetY() - curImage.GetY()) * scaleFactor);
                double W = Math.Round(holder.lblEsito.MeasuredWidth * scaleFactor);
                double H = Math.Round(holder.lblEsito.MeasuredHeight * scaleFactor);
                hotspot.Frame = new TRect(X, Y, W, H);
                HotSpotList.Add(hotspot);
            }
            catch (Exception e) { Insights.Report(e, Insights.Severity.Warning); }

            return hotspot;
        }

        /// <summary>
        /// Builds a w by h ARGB_8888 bitmap by copying the raw bytes in directly, so data must hold
        /// exactly that many pixels in the same layout.
        /// </summary>
        Bitmap BytesToBitmap(byte[] data, int w, int h)
        {
            // Voglio solo i pixel senza compressione alcuna 
            Bitmap mutableBitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);

            using (var buffer = Java.Nio.ByteBuffer.Wrap(data))
            {
                buffer.Rewind();
                mutableBitmap.CopyPixelsFromBuffer(buffer);
            }

            return mutableBitmap;
        }

        /// <summary>
        /// Collects names and values of winning draws into two arrays kept in the same order. With
        /// at least one win, the winning-end state gets them in a bundle; otherwise the plain end
        /// state is set with no bundle.
        /// </summary>
        public void End()
        {
            Bundle bundle = new Bundle();

            List<string> premNames = new List<string>();
            List<int> premValues = new List<int>();

            for (int n = 0; n < this.Count; ++n)
            {
                GamingListItem item = this.GetItem(n);
                InfoEstrazione estr = item.estrazione;

                if (estr != null)
                {
                    if (estr.vincita)
                    {
                        premNames.Add(estr.premio);
                        premValues.Add(estr.premioValore);
                    }
                }
            }

            if (premNames.Count > 0)
            {
                bundle.PutStringArray("nomePremi", premNames.ToArray());
                bundle.PutIntArray("valorePremi", premValues.ToArray());

                ApplicationManager.SetState(ApplicationStates.FineGiocateVincita, this.ownerGaming, bundle);
            }
            else
            {
                ApplicationManager.SetState(ApplicationStates.FineGiocate, this.ownerGaming, null);
            }
        }

        public ImageView GetCurImage()
        {
            return curImage;
        }

        /// <summary>
        /// Disposes every hotspot and empties the list; this throws if HotSpotList has already been
        /// nulled.
        /// </summary>
        public void ReleaseHotSpots()
        {
            for (int n = 0; n < HotSpotList.Count; ++n)
                this.HotSpotList[n].DisposeEx();

            HotSpotList.Clear();
        }

        /// <summary>
        /// Returns the largest power of two that keeps both halved dimensions above the request.
        /// For 1348x860 requested at 337x215, the halves are 674x430. Sample size 1 passes the
        /// check and becomes 2. Then 674/2 = 337 is not above 337, so the result is 2. An image
        /// already within the request returns 1.
        /// </summary>
        protected int CalculateInSampleSize(int bitmapWidth, int bitmapHeight, int reqWidth, int reqHeight)
        {
            int inSampleSize = 1;
            if (bitmapHeight > reqHeight || bitmapWidth > reqWidth)
            {
                int halfHeight = bitmapHeight / 2;
                int halfWidth = bitmapWidth / 2;

                while ((halfHeight / inSampleSize) > reqHeight && (halfWidth / inSampleSize) > reqWidth)
                {
                    inSampleSize *= 2;
                }
            }

            return inSampleSize;
        }
    }

}
