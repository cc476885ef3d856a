/*
 * Makes a button that keeps clicking while the left mouse button is held down. A threading timer
 * starts disabled; a press arms it to fire once after 350 ms, and each tick re-arms a 30 ms
 * one-shot before raising Click on the UI thread. Releasing the button disables the timer again.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
public class AutoClickButton : Button
{
    Timer repeatTimer;
    public AutoClickButton()
    {
        // A due time of -1 means the timer is created without starting; the 1000 ms period is
        // dropped by the next call.
        repeatTimer = CreateTimer(new TimerCallback(OnRepeatTimer), null, -1, 1000);
        // Period 0 makes every later arming a one-shot, so the callback alone decides when the
        // next tick comes.
        ChangeTimer(repeatTimer, -1, 0);
    }
    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        // The 350 ms delay lets an ordinary short press produce only the normal single click.
        ChangeTimer(repeatTimer, 350, 0);
        base.OnPreviewMouseLeftButtonDown(e);
    }
    protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        // Disarming happens before the base handler, so no later tick is scheduled once the button
        // is released.
        ChangeTimer(repeatTimer, -1, 0);
        base.OnPreviewMouseLeftButtonUp(e);
    }
    void OnRepeatTimer(object state)
    {
        // Re-arming before the Invoke means the 30 ms interval counts from the start of this tick,
        // not from the end of the click handler.
        ChangeTimer(repeatTimer, 30, 0);
        // The callback runs on a thread-pool thread, so the click must be marshalled to the
        // button's dispatcher; Invoke blocks this thread until the handler finishes.
        InvokeOnDispatcher(GetDispatcher(this), new System.Action(RaiseClick));
    }
    void RaiseClick()
    {
        base.OnClick();
    }
    internal static Timer CreateTimer(TimerCallback callback, object state, int dueTime, int period)
    {
        return new Timer(callback, state, dueTime, period);
    }
    internal static bool ChangeTimer(Timer timer, int dueTime, int period)
    {
        return timer.Change(dueTime, period);
    }
    internal static System.Windows.Threading.Dispatcher GetDispatcher(System.Windows.Threading.DispatcherObject source)
    {
        return source.Dispatcher;
    }
    internal static void InvokeOnDispatcher(System.Windows.Threading.Dispatcher dispatcher, System.Action action)
    {
        dispatcher.Invoke(action);
    }
}
