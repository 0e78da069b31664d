/*
 * Plays sounds through one Android MediaPlayer, created on first use and reused for every sound,
 * from either a file path or a slice of an app asset. Each start resets the player, so a new sound
 * replaces the current one, unless StartPlayerFromAssets is asked not to interrupt. StopSound
 * halts playback but keeps the player; DisposeEx releases it, and the next start creates a new
 * one.
 */
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content.PM;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Content.Res;
using Android.Content;
using Android.Media;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    #region AUDIO MANAGER

    public class AudioManager
    {
        #region VARIABLES

        protected MediaPlayer player;

        #endregion

        //----------------------------------------------------------------------------------------------------------

        #region METHODS

        public void DisposeEx()
        {
            if (player != null)
            {
                player.Stop();
                player.Release();
                player = null;
            }
        }


        public void StartPlayer(string filePath)
        {
            if (player == null)
            {
                player = new MediaPlayer();
            }
            // Reset returns the player to its idle state, which SetDataSource requires after any
            // earlier playback.
            player.Reset();

            player.SetDataSource(filePath);
            // Prepare is synchronous, so this call blocks until the source is ready.
            player.Prepare();
            player.Start();

        }

        public void StartPlayerFromAssets(AssetFileDescriptor descriptor, bool loop, bool dontStop)
        {
            if (player == null)
            {
                player = new MediaPlayer();
            }

            // With dontStop set, a sound already playing keeps going and the new descriptor is
            // ignored.
            if (dontStop && player.IsPlaying)
            {
                return;
            }

            player.Reset();

            // The offset and length pick out this asset's bytes inside the package file that holds
            // it.
            player.SetDataSource(descriptor.FileDescriptor, descriptor.StartOffset, descriptor.Length);
            player.Prepare();

            player.Looping = loop;
            player.Start();
        }

        public void StopSound()
        {
            try
            {
                if (player != null)
                {
                    player.Stop();
                }
            }
            catch { }
        }

        #endregion
    }

    #endregion
}
