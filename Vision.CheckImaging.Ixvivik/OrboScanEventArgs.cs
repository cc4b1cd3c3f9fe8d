using System;

namespace Vision.CheckImaging.Ixvivik
{
    /// <summary>
    /// Carries the recognition result of one check.
    /// </summary>
    public class ExecutionCompleteEventArgs : EventArgs
    {
        public IxvivikResult Result { get; set; }
    }

    /// <summary>
    /// Carries a progress or error message.
    /// </summary>
    public class OrboFeedbackEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
