using System;
using LanleDor.Core.Data;

namespace LanleDor.UI.Media
{
    /// <summary>
    /// The sound played for one lightning alert level, as kept in the BeltaBex settings.
    /// </summary>
    public class AlertSound
    {
        public LightningAlert Alert { get; set; }

        public bool IsEnabled { get; set; }

        public int RepeatCount { get; set; }

        public bool RepeatIndefinitely { get; set; }

        /// <summary>
        /// The sound file, or null when none is chosen.
        /// </summary>
        public Uri SoundFileUri { get; set; }
    }
}
