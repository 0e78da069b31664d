/*
 * Runs the scratch-card screen. Touch gestures on the current card image erase its cover through
 * the gaming adapter. Once the first hotspot is 10% covered or less, input stops and the result
 * appears after half a second. When the finger lifts, one of two countdowns starts an automatic
 * reveal. A win shows the EsitoActivity fragment, whose termination sends the WSConfermaGrattata
 * request, and a loss sends it at once. Each successful confirmation marks the play done and moves
 * curIdx down by one until index zero ends the receipt. Errors tagged ErroreGrattata return to
 * Home.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using EvtaNix.bl;
using EvtaNix.bl.contracts;
using EvtaNix.Libs.Shared;
using EvtaNix.Utils;
using System;
using System.Threading.Tasks;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    [Activity(Label = "Gioca", ParentActivity = typeof(MainActivity), ScreenOrientation = ScreenOrientation.Portrait)]
    public class GamingActivity : PageControllerBase, View.IOnTouchListener
    {
        #region Internal Classes

        /// <summary>
        /// Raises OnElapsed only when the whole countdown finishes and ignores the ticks, so each
        /// instance acts as a single-shot delay.
        /// </summary>
        private class MyCountDownTimer : CountDownTimer
        {
            public MyCountDownTimer(long millisInFuture, long interval) : base(millisInFuture, interval)
            {
            }

            public EventHandler OnElapsed { get; set; }

            /// <summary>
            /// Cancel stops any running countdown before the wrapper itself is disposed.
            /// </summary>
            public void DisposeEx()
            {
                Cancel();
                Dispose();
            }

            public override void OnFinish()
            {
                if (OnElapsed != null)
                    OnElapsed.Invoke(this, new EventArgs());
            }

            public override void OnTick(long tick)
            {

            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Last touch point in image coordinates. Each Move draws a stroke from it to the new point
        /// and then replaces it.
        /// </summary>
        private TPoint startP;

        private MyCountDownTimer giocataAutoTimer;
        private MyCountDownTimer offsetTimer;

        /// <summary>
        /// While this is non-null, a result fragment is showing, and ShowEsito will not create a
        /// second one.
        /// </summary>
        private EsitoActivity esitoActivity;

        /// <summary>
        /// Opened on first use by GetGrattataFX and closed in DisposeEx.
        /// </summary>
        private Android.Content.Res.AssetFileDescriptor GrattataFXDescriptor;
        #endregion

        #region Properties

        public TScrollView gamingScrollView { get; private set; }

        public GamingListFragment gamingListFragment { get; private set; }

        public int totalHeight { get; private set; }

        public InfoEstrazione curEstrazione { get; set; }

        public Bitmap Image { get; private set; }

        public GamingManager gamingManager { get; private set; }

        public GamingListAdapter gaming { get; set; }

        #endregion

        #region StandardMethods
        protected override bool EnableLoadSaveConcorso { get; set; } = false;

        public override void Initialize()
        {
            base.Initialize();

            SetContentView(Resource.Layout.GamingLayout);

            // After recreation the fragment may already exist, so it is reused and only its owner
            // is set again. Otherwise a new one is created and put in the container.
            gamingListFragment = this.SupportFragmentManager.FindFragmentById(Resource.Id.fragmentGaming) as GamingListFragment;
            if (gamingListFragment == null)
            {
                gamingListFragment = new GamingListFragment();
                
                gamingListFragment.owner=this;
                var tr = this.SupportFragmentManager.BeginTransaction();
                tr.Replace(Resource.Id.fragmentGaming, gamingListFragment);
                tr.Commit();
            }else{
                gamingListFragment.owner = this;
            }

            // Re-hooks a result fragment that survived recreation, found by the same tag ShowEsito
            // uses.
            esitoActivity = this.SupportFragmentManager.FindFragmentByTag("esitoActivity") as EsitoActivity;
            if (esitoActivity!=null)
            {
                esitoActivity.OnTerminate+=EsitoActivity_OnTerminate;
            }

            // Five-second and one-second delays. Touch-up chooses which one to start, and
            // touch-down cancels both.
            giocataAutoTimer = new MyCountDownTimer(5000, 5000);
            offsetTimer=new MyCountDownTimer(1000, 1000);

            SetToolBar(Resource.Drawable.abc_ic_ab_back_holo_dark_am_rtl);

            // Without a current receipt there is nothing to play, so the screen returns to Home.
            if (ConcorsoApp.concorsoManager.curScontrino == null)
            {
                ApplicationManager.SetState(ApplicationStates.Home, this);
                return;
            }

        }
        /// <summary>
        /// The timers are stopped first so that no pending countdown calls GrattaSubito after the
        /// adapter and manager are released. The sound descriptor is then closed before base
        /// teardown.
        /// </summary>
        public override void DisposeEx(bool dismissController)
        {
            StopOffsetTimer();
            StopGiocataAutoTimer();

            if (gamingListFragment!=null)
            {
                gamingListFragment.DisposeEx();
                gamingListFragment = null;
            }

            if (gamingManager != null)
            {
                gamingManager.DisposeEx();
                gamingManager = null;
            }
            gaming = null;
            if (GrattataFXDescriptor != null)
            {
                GrattataFXDescriptor.Close();
                GrattataFXDescriptor.Dispose();
                GrattataFXDescriptor = null;
            }
            base.DisposeEx(dismissController);
        }

        /// <summary>
        /// The field is nulled after disposal, so a second call does nothing.
        /// </summary>
        private void StopOffsetTimer()
        {
            if (offsetTimer!=null)
            {
                offsetTimer.Cancel();
                offsetTimer.DisposeEx();
                offsetTimer = null;
            }
        }

        private void StopGiocataAutoTimer()
        {
            if (giocataAutoTimer!=null)
            {
                giocataAutoTimer.Cancel();
                giocataAutoTimer.DisposeEx();
                giocataAutoTimer = null;
            }
        }

        /// <summary>
        /// Handlers are attached only to timers that exist at this point, so Initialize must have
        /// created them first.
        /// </summary>
        public override void SetEvents()
        {
            base.SetEvents();

            if (giocataAutoTimer!=null)
            {
                giocataAutoTimer.OnElapsed += GiocataAutoTimer_OnElapsed;
            }

            if (offsetTimer!=null)
            {
                offsetTimer.OnElapsed += OffsetTimer_OnElapsed;
            }
        }

        public override void UnsetEvents()
        {
            base.UnsetEvents();

            if (giocataAutoTimer != null)
            {
                giocataAutoTimer.OnElapsed -= GiocataAutoTimer_OnElapsed;
            }

            if (offsetTimer != null)
            {
                offsetTimer.OnElapsed -= OffsetTimer_OnElapsed;
            }
        }
       
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId==Android.Resource.Id.Home)
            {
                this.OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
                ApplicationManager.SetState(ApplicationStates.Home, this);
                return false;
            }
            return false;
        }
        public override void OnBackPressed()
        {
            this.OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
            ApplicationManager.SetState(ApplicationStates.Home, this);
        }

        /// <summary>
        /// Touch points are scaled into image space by scaleFactor. The brush is 20 dp in pixels,
        /// for example 40 px at density 2.0. Every event is consumed once an image exists. With no
        /// adapter or image, false is returned so the touch is not handled here.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (gaming == null || gaming.curImage == null)
                return false;

            float coveredPercent;

            TPoint curP = new TPoint(e.GetX(), e.GetY());
            TPoint coord = new TPoint(curP.X * gaming.scaleFactor, curP.Y * gaming.scaleFactor);

            var brushRadius=20 * Application.Resources.DisplayMetrics.Density;

            switch (e.Action)
            {
                case MotionEventActions.Down: // premi il tasto
                    // Cancelling both timers on touch-down stops a pending automatic reveal while
                    // the user resumes scratching.
                    startP = coord;

                    giocataAutoTimer.Cancel();
                    offsetTimer.Cancel();

                    break;

                case MotionEventActions.Move:
                    // Looping scratch sound while the finger moves. The descriptor is cached, so
                    // each Move reuses the same one.
                    ConcorsoApp.audioManager.StartPlayerFromAssets(GetGrattataFX(), true, true);

                    gaming.GestureMove(startP, coord, brushRadius);

                    startP = coord;

                    // Only hotspot 0 is checked. With an empty list the result is 100, so no
                    // reveal is triggered here.
                    coveredPercent = CoveredPointsPercentage(0);
                    // At 10% covered or less the card counts as scratched: the sound and both
                    // timers stop and the result sequence starts.
                    if (coveredPercent <= 10)
                    {
                        ConcorsoApp.audioManager.StopSound();

                        giocataAutoTimer.Cancel();
                        offsetTimer.Cancel();
                        StartVincitaAnimation();
                    }

                    break;

                case MotionEventActions.Up: // stop tocco su schermo

                    ConcorsoApp.audioManager.StopSound();

                    coveredPercent = CoveredPointsPercentage(0);
                    // For example, 30% still covered starts the 1 s timer and 70% starts the 5 s
                    // timer. Both end in GrattaSubito.
                    if (coveredPercent <= 50)
                    {
                        offsetTimer.Start();
                    }
                    else
                    {
                        giocataAutoTimer.Start();
                    }
                    break;
            }
            return true;
        }

        private Android.Content.Res.AssetFileDescriptor GetGrattataFX()
        {
            if (GrattataFXDescriptor != null)
                return GrattataFXDescriptor;

            GrattataFXDescriptor= Assets.OpenFd("Audio/grattata.ogg");
            return GrattataFXDescriptor;
        }

        /// <summary>
        /// Removing the touch listener stops further scratching. The 500 ms wait runs on a
        /// background task, so ShowEsito is posted back to the UI thread. A failure while detaching
        /// is reported and the sequence continues.
        /// </summary>
        public async void StartVincitaAnimation()
        {
            try
            {
                if (gaming.curImage!=null)
                {
                    gaming.curImage.SetOnTouchListener(null);
                }
            }catch(Exception ex)
            {
                Xamarin.Insights.Report(ex);
            }

            await Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(500);
            });

            RunOnUiThread(ShowEsito);

        }

        /// <summary>
        /// Cancels both timers so neither fires again, then lets the adapter reveal the current
        /// card.
        /// </summary>
        public void GrattaSubito()
        {
            ConcorsoApp.audioManager.StopSound();

            giocataAutoTimer.Cancel();
            offsetTimer.Cancel();
            gaming.GrattaSubito();
        }

        private void GiocataAutoTimer_OnElapsed(object sender, EventArgs e)
        {
            GrattaSubito();
        }

        private void OffsetTimer_OnElapsed(object sender, EventArgs e)
        {
            GrattaSubito();
        }

        private void EsitoActivity_OnTerminate(object sender, EventArgs e)
        {
            // Unsubscribes before Free and clears the field, then sends the confirmation, which is
            // the same step a losing play takes in ShowEsito.
            esitoActivity.OnTerminate -= EsitoActivity_OnTerminate;
            esitoActivity.Free();
            esitoActivity = null;

            SendData<WSConfermaGrattata>();
        }

        private float CoveredPointsPercentage(int idx)
        {
            // An index outside the list counts as fully covered (100). That value passes neither
            // the 10% nor the 50% threshold, so touch-up starts the 5 s timer.
            if (idx < 0 || idx >= this.gaming.HotSpotList.Count)
                return 100;

            return GamingManager.GetCoveredPercentFromHotSpot(this.gaming.HotSpotList[idx]);
        }
        
        #endregion

        #region Protocol

        /// <summary>
        /// After the base call, the request is refused when there is no receipt, no play list, no
        /// adapter, or curIdx is past the list. The resulting alert is tagged ErroreGrattata, so
        /// dismissing it returns to Home. Otherwise the receipt id and the id of the play at curIdx
        /// are sent.
        /// </summary>
        public override void SendData<T>()
        {
            base.SendData<T>();

            if (progressDialog != null)
                progressDialog.SetMessage(string.Empty);

            if (ConcorsoApp.concorsoManager.curScontrino == null || ConcorsoApp.concorsoManager.curScontrino.giocate == null ||
                (this.gaming==null || this.gaming.curIdx >= ConcorsoApp.concorsoManager.curScontrino.giocate.Count))
            {
                HideLoader();
                ShowAlert(GetString(Resource.String.erroreGrattata), RequestServicesErrors.ErroreGrattata.ToString());
                return;
            }

            if (typeof(T) == typeof(WSConfermaGrattata))
            {
                int idScontrino = ConcorsoApp.concorsoManager.curScontrino.id;
                int idGiocata = ConcorsoApp.concorsoManager.curScontrino.giocate[this.gaming.curIdx].id;
                ApplicationManagerBase.ConfermaGrattataRequest(idScontrino, idGiocata, this);
            }
        }

        /// <summary>
        /// Plays are confirmed from the last index down. With three plays curIdx goes 2, 1, 0, and
        /// the confirmation at 0 calls End and returns before the fragment or title is updated. Any
        /// exception is reported and shown as an ErroreGrattata alert.
        /// </summary>
        public override void ResponseSuccess(IWSInfoEntity response, bool hideLoader = true)
        {
            base.ResponseSuccess(response, hideLoader);
            if (response is WSConfermaGrattata)
            {
                try
                {
                    var item = this.gaming.GetItem(this.gaming.curIdx);
                    item.estrazione.giocata = true;
                    if (this.gaming.curIdx > 0) //vado all'indietro
                        this.gaming.curIdx--;
                    else
                    { //sono all'ultima --> scontrino concluso
                        this.gaming.End();
                        return;
                    }
                    gamingListFragment.SetCurItemActive();
                    SetGamingTitle(this.gaming.curIdx);

                }
                catch (Exception ex)
                {
                    Xamarin.Insights.Report(ex);

                    this.ShowAlert(GetString(Resource.String.erroreGrattata),
                        RequestServicesErrors.ErroreGrattata.ToString());
                }
            }
        }

        public override void ResponseError<T>(WSErrorModel error, bool showError = true, string tag = "")
        {
            // Tagging the error lets OnAlertDismiss send the user to Home after a failed
            // confirmation.
            if (typeof(T) == typeof(WSConfermaGrattata))
            {
                tag = RequestServicesErrors.ErroreGrattata.ToString();
            }
            base.ResponseError<T>(error, showError, tag);
        }

        public override void OnAlertDismiss(string tag)
        {
            base.OnAlertDismiss(tag);

            if (tag == RequestServicesErrors.ErroreGrattata.ToString())
            {
                ApplicationManager.SetState(ApplicationStates.Home, this);
            }
        }

        #endregion


        /// <summary>
        /// The count rises as curIdx falls. With 5 plays, curIdx 4 gives "Gioca! 1 di 5" and curIdx
        /// 0 gives "Gioca! 5 di 5".
        /// </summary>
        public void SetGamingTitle(int curIdx)
        {
            if (ConcorsoApp.concorsoManager.curScontrino == null)
                return;

            this.Title = "Gioca! " +
                (ConcorsoApp.concorsoManager.curScontrino.giocateTotali - curIdx) +
                " di " + ConcorsoApp.concorsoManager.curScontrino.giocateTotali;

            UpdateToolbarTitle();
        }

        /// <summary>
        /// A win shows the result fragment once. A loss confirms the play immediately. An exception
        /// here, for example from a null curEstrazione, is reported and shown as an ErroreGrattata
        /// alert.
        /// </summary>
        private void ShowEsito()
        {
            try
            {
                if (curEstrazione.vincita)
                {
                    if (esitoActivity == null)
                    {
                        esitoActivity = EsitoActivity.NewInstance(curEstrazione.premioDescrizioneGiocata, curEstrazione.premioValore);
                        
                        var tr = this.SupportFragmentManager.BeginTransaction();

                        // The handler is attached before Show, so the fragment's termination
                        // reaches this activity.
                        esitoActivity.OnTerminate += EsitoActivity_OnTerminate;
                        esitoActivity.Show(tr, "esitoActivity");                       
                    }
                }
                else
                {
                    SendData<WSConfermaGrattata>();
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);

                this.ShowAlert(GetString(Resource.String.erroreGrattata),
                    RequestServicesErrors.ErroreGrattata.ToString());
            }
        }
    }
}
