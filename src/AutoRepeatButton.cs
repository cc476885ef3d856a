/*
 * Repeats Click while the left mouse button is held down. A one-shot threading timer first fires
 * 350 ms after the press, then each tick reschedules itself 30 ms later, until the button is
 * released and the timer is stopped.
 */
using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;

public class AutoRepeatButton : Button
{
    private Timer repeatTimer;

    public AutoRepeatButton()
    {
        repeatTimer = new Timer(OnRepeatTick, null, Timeout.Infinite, 1000);
        repeatTimer.Change(-1, 0);
    }

    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        repeatTimer.Change(350, 0);
        base.OnPreviewMouseLeftButtonDown(e);
    }

    protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        repeatTimer.Change(-1, 0);
        base.OnPreviewMouseLeftButtonUp(e);
    }

    /// <summary>
    /// This runs on a thread-pool thread, so the click is raised through Dispatcher.Invoke, which
    /// waits until the UI thread has run it.
    /// </summary>
    private void OnRepeatTick(object state)
    {
        repeatTimer.Change(30, 0);
        Dispatcher.Invoke(new Action(RaiseClick));
    }

    private void RaiseClick()
    {
        base.OnClick();
    }
}
