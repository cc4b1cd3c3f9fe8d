/*
 * Carries a text message to handlers of scanner feedback events.
 */
using System;

namespace Vision.CheckImaging.Interface
{
    public class CheckFeedbackEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
