/*
 * Delegate signature for handlers of scanner controller state changes.
 */
namespace Vision.CheckImaging.Interface
{
    public delegate void StateChangedEventHander(object sender, StateChangedEventArgs e);
}
