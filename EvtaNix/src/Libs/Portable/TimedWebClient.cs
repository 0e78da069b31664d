/*
 * A WebClient that gives each request a one-shot deadline. Whenever WebClient builds a request,
 * GetWebRequest first starts a System.Threading.Timer for Timeout milliseconds and clears
 * IsInTimeout. If that timer fires before StopTimeoutTimer runs, CheckStatus sets IsInTimeout and
 * cancels any async operation still in progress. The timer and its callback share the nested
 * TimerState holder, which StopTimeoutTimer clears and Dispose also calls.
 */
using System;
using System.Threading;
using System.Net;


namespace EvtaNix.Libs.Portable
{
    public class TimedWebClient : WebClient
    {
        #region VARIABLES

        /// <summary>
        /// Holds the pending timer; it is null after StopTimeoutTimer and recreated when the next
        /// request starts.
        /// </summary>
        private TimerState timerState;

        /// <summary>
        /// Deadline in milliseconds, read when each request starts, so a change takes effect from
        /// the next request.
        /// </summary>
        public int Timeout
        { get; set; } = 30000; /* 30000 = 30 seconds */
        
        #endregion

        //-------------------------------------------------------------------------------------------------------------

        #region CONSTRUCTOR

        public TimedWebClient(int Timeout = 30000)
        {
            this.Timeout = Timeout;

            timerState = new TimerState();
        }

        #endregion

        //-------------------------------------------------------------------------------------------------------------

        #region PROPERTIES

        public bool IsInTimeout
        {
            // Set to true when the deadline passes; reset to false at the start of each request.
            get;
            private set;
        }

        #endregion

        //-------------------------------------------------------------------------------------------------------------

        #region GENERAL METHODS

        protected override void Dispose(bool disposing)
        {
            // On explicit disposal the pending timer is stopped before the base client is
            // released.
            if (disposing)
            {
                StopTimeoutTimer();
            }
            base.Dispose(disposing);
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            // The deadline counts from here, once for every request this client builds.
            StartTimeoutTimer();
            return base.GetWebRequest(address);
        }

        private void StartTimeoutTimer()
        {
            // StopTimeoutTimer clears the state, so a request after it starts a new one.
            if (timerState == null)
                timerState = new TimerState();

            // The timer of an earlier request on this client is stopped, so it cannot act on this one.
            if (timerState.timeoutTimer != null)
                timerState.timeoutTimer.Dispose();

            // An infinite period makes the timer fire only once, Timeout ms from now.
            timerState.timeoutTimer = new Timer(CheckStatus, timerState, Timeout, System.Threading.Timeout.Infinite);
            this.IsInTimeout = false;
        }

        public void StopTimeoutTimer()
        {
            try
            {
                if (timerState != null && timerState.timeoutTimer != null)
                {
                    timerState.timeoutTimer.Dispose();
                    timerState.timeoutTimer = null;
                }

                timerState = null;
            }
            catch (Exception ex) { }
        }

        private void CheckStatus(Object state)
        {
            try
            {
                // Returns when StopTimeoutTimer has already cleared the state or the timer.
                if (timerState == null || timerState.timeoutTimer == null)
                    return;

                timerState.timeoutTimer.Dispose();
                timerState.timeoutTimer = null;
                IsInTimeout = true;
                // CancelAsync affects only an async operation in progress; a blocking call keeps
                // running, though IsInTimeout has already been set.
                if (base.IsBusy)
                    base.CancelAsync();
            }
            catch (Exception ex) { }
        }

        #endregion

        //-------------------------------------------------------------------------------------------------------------

        #region PRIVATE CLASSES

        private class TimerState
        {
            #region VARIABLES

            public Timer timeoutTimer = null;
            
            #endregion
        }

        #endregion
    }
}
