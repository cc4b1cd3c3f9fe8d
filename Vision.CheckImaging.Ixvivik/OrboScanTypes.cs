/// <summary>
/// Status of a mapped scan; Success is zero, so it is also the default value.
/// </summary>
public enum OrboScanResultStatus
{
    Success = 0,
    Error
}

namespace Vision.CheckImaging.Ixvivik
{
    public delegate void ExecutionCompleteEventHandler(object sender, ExecutionCompleteEventArgs e);
    public delegate void OrboFeedbackEventHandler(object sender, OrboFeedbackEventArgs args);
}
