using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using LanleDor.Core.Data;

namespace LanleDor.UI.Media
{
    /// <summary>
    /// Plays the sound of one alert level on the sound card. Play is called again and again with
    /// the current level; a sound starts only when the level changes, so a sound that was stopped
    /// or has played its RepeatCount times stays silent until another level is played. Setting
    /// IsEnabled, or a time outside AllowedTimes, forgets the level, so the next Play starts afresh.
    /// </summary>
    public class AlertSoundController
    {
        private readonly MediaPlayer player = new MediaPlayer();
        private LightningAlert? playedAlert;
        private AlertSound playingSound;
        private int timesPlayed;
        private bool isEnabled;

        public AlertSoundController()
        {
            this.AllowedTimes = new List<DaySpan>();
            this.Sounds = new List<AlertSound>();
            this.player.MediaEnded += this.player_MediaEnded;
        }

        public bool IsEnabled
        {
            get { return this.isEnabled; }
            set { this.isEnabled = value; this.playedAlert = null; }
        }

        /// <summary>
        /// The times in which sounds may play; when empty, sounds may play at any time.
        /// </summary>
        public List<DaySpan> AllowedTimes { get; private set; }

        public List<AlertSound> Sounds { get; private set; }

        public void Play(LightningAlert alert)
        {
            if (!this.IsEnabled || !this.IsAllowedNow())
            {
                this.Stop();
                this.playedAlert = null;
                return;
            }

            if (this.playedAlert == alert)
            {
                return;
            }

            this.Stop();
            this.playedAlert = alert;

            lock (this.Sounds)
            {
                this.playingSound = this.Sounds.FirstOrDefault(s => s.Alert == alert && s.SoundFileUri != null);
            }

            if (this.playingSound != null)
            {
                this.timesPlayed = 0;
                this.player.Open(this.playingSound.SoundFileUri);
                this.player.Play();
            }
        }

        public void Stop()
        {
            this.playingSound = null;
            this.player.Stop();
            this.player.Close();
        }

        private bool IsAllowedNow()
        {
            lock (this.AllowedTimes)
            {
                return this.AllowedTimes.Count == 0 || this.AllowedTimes.Any(span => span.Contains(DateTime.Now));
            }
        }

        private void player_MediaEnded(object sender, EventArgs e)
        {
            this.timesPlayed++;

            if (this.playingSound != null &&
                (this.playingSound.RepeatIndefinitely || this.timesPlayed < this.playingSound.RepeatCount))
            {
                this.player.Position = TimeSpan.Zero;
                this.player.Play();
            }
            else
            {
                this.Stop();
            }
        }
    }
}
