using System;
using System.Linq;
using System.Threading;

public class StaActionQueue
{
    static int mOutCount = 0;

    static System.Collections.Concurrent.ConcurrentDictionary<int, StaActionQueue> mAllSync = new System.Collections.Concurrent.ConcurrentDictionary<int, StaActionQueue>();

    Action<int> mRunAfter;

    public StaActionQueue(Action<int> action)
    {
        mRunAfter = action;
    }

    private static object m_lock = new Object();

    static void RunAction()
    {
        // TryEnter lets only one thread drain the queue; the other threads exit at once and leave
        // their entries to that drain loop. The drainer looks again after releasing the lock, so
        // an entry added between its last check and the release is not left waiting.
        while (mAllSync.Count() > 0 && Monitor.TryEnter(m_lock))
        {
            try
            {
                while (mAllSync.Count() > 0)
                {
                    int next = mAllSync.Keys.Min();
                    // The entry is removed only after its callback returns, so Min keeps picking
                    // the same callback until it finishes.
                    mAllSync[next].mRunAfter(next);

                    StaActionQueue temp;
                    mAllSync.TryRemove(next, out temp);
                }
            }
            finally
            {
                Monitor.Exit(m_lock);
            }
        }
    }

    public void RunOnStaThread()
    {
        // Ids start at 0 and always increase, so the smallest key is the oldest waiting callback.
        var outId = Interlocked.Increment(ref mOutCount) - 1;
        mAllSync.AddOrUpdate(outId, this, (a, b) => this);
        
        var t = new Thread(()=> {RunAction(); });
        t.SetApartmentState(ApartmentState.STA);
        t.IsBackground = true;
        t.Start();
    }
}
