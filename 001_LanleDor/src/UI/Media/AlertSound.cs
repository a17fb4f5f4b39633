using System;
using LanleDor.Core.Data;

namespace LanleDor.UI.Media
{
    /// <summary>
    /// A sound played for one lightning alert level. It lives in the LanleDor assembly because the
    /// shared settings, which the service also loads, hold one for each level.
    /// </summary>
    public class AlertSound
    {
        public LightningAlert Alert { get; set; }

        public bool IsEnabled { get; set; }

        public int RepeatCount { get; set; }

        public bool RepeatIndefinitely { get; set; }

        public Uri SoundFileUri { get; set; }
    }
}
