/*
 * Delegate signature for feedback events, receiving the sender and a message argument.
 */
namespace Vision.CheckImaging.Interface
{
    public delegate void CheckFeedbackEventHandler(object sender, CheckFeedbackEventArgs args);
}
