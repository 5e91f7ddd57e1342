using System.Collections.Generic;
using System;
using System.Threading;

/// <summary>
/// Runs queued actions in parallel
/// </summary>
internal class ParallelManager
{
	/// <summary>
	/// Threadpoolmanager to use to run calculations
	/// </summary>
    private ThreadManager _tm;
    /// <summary>
    /// Threadcount
    /// </summary>
    private int _tc = 0;
    /// <summary>
    /// Number of currently running executions
    /// </summary>
    private int runningthreads;

    /// <summary>
    /// Created a parallel manager for executions
    /// </summary>
    public ParallelManager() :
        this(5) {

    }
    /// <summary>
    /// Create a parallel manager for executions
    /// </summary>
    /// <param name="threadcount">Threadcount, must be 1 or higher</param>
    public ParallelManager(int threadcount)
    {
        if (threadcount < 1)
        {
            throw new ArgumentOutOfRangeException("threadcount");
        }
        _tc = threadcount;

        _lstate = new ParallelState();
        _lstate.Manager = this;

        _tm = new ThreadManager();
        _tm.MaxThreads = _tc;
    }

    /// <summary>
    /// Returns if the manager cannot support more items
    /// </summary>
    /// <param name="morecount"></param>
    /// <returns></returns>
    public bool QueryIsFull(int morecount)
    {
        return _tm.QueryIsFull(morecount);
    }


    /// <summary>
    /// State to use 
    /// </summary>
    [ThreadStatic]
    private static ParallelState _pstate;
    /// <summary>
    /// Default state (not ThreadStatic)
    /// </summary>
    private ParallelState _lstate;

    /// <summary>
    /// State class used for singlethreads
    /// </summary>
    private class ParallelState
    {
        /// <summary>
        /// Associated ParallelManager
        /// </summary>
        public ParallelManager Manager;
        /// <summary>
        /// List of Actions for execution
        /// It might be null on latest state
        /// </summary>
        public List<Action<object>> Actions;
    }

    /// <summary>
    /// Gets the current state to use
    /// </summary>
    /// <returns></returns>
    private ParallelState GetCurrentState()
    {
        // Worker threads have their own thread-static state, so items queued from inside a running
        // action go to that worker's list rather than the shared default list. The manager check
        // stops state left by another ParallelManager on the same thread from being used.
        if (_pstate != null && _pstate.Manager == this)
        {
            return _pstate;
        }
        return _lstate;
    }

    /// <summary>
    /// Adds an action for execution
    /// </summary>
    /// <param name="action"></param>
    public void AddItem(Action<object> action)
    {
        var state = GetCurrentState();
        if (state.Actions == null)
        {
            state.Actions = new List<Action<object>>();
        }
        state.Actions.Add(action);
    }

    /// <summary>
    /// Adds an action with a given value
    /// </summary>
    /// <param name="action"></param>
    /// <param name="value"></param>
    public void AddItem<T>(Action<T> action, T value)
    {
        AddItem((_) =>
        {
            action(value);
        });
    }

	/// <summary>
	/// Processes the queue of the current waiting actions
	/// </summary>
    public void Continue()
    {
        var state = GetCurrentState();
        var actions = state.Actions;
        if (actions == null) return;

        // The list is detached before running, so actions added while this batch runs start a new
        // list and are handled by a later Continue call.
        state.Actions = null;

        // The calling thread counts as one running execution. With a thread count of 5, the caller
        // plus at most 4 background items run at once. With a count of 1, every item runs inline.
        Interlocked.Increment(ref runningthreads);
        try
        {
            List<NewThread> threads = null;

            for (var i = 0; i < actions.Count; i++)
            {
                var thread = RunAction(actions[i], true);
                if (thread != null)
                {
                    if (threads == null) threads = new List<NewThread>();
                    threads.Add(thread);
                }
            }

            if (threads != null)
            {
                Exception error = null;
                foreach (var thread in threads)
                {
                    // Every thread is waited for before any error is raised, so no action is still
                    // running when Continue returns or throws. Only the last error in list order
                    // is kept.
                    thread.WaitHandle.WaitOne();
                    thread.WaitHandle.Dispose();
                    if (thread.Error != null)
                    {
                        error = thread.Error;
                    }
                }
                if (error != null)
                {
                    // The original exception is passed on as the inner exception.
                    throw new Exception(error.Message, error);
                }
            }
        }
        finally
        {
            Interlocked.Decrement(ref runningthreads);
        }
    }

    /// <summary>
    /// Runs a action with a single parallel manager state
    /// </summary>
    /// <param name="action"></param>
    /// <param name="findmorethread"></param>
    /// <returns></returns>
    private NewThread RunAction(Action<object> action, bool findmorethread)
    {
        // When running executions already reach the thread count, the action runs inline on the
        // caller, and any exception propagates directly instead of being collected.
        if (!findmorethread || runningthreads >= _tc)
        {
            action(null);
            return null;
        }

        var nt = new NewThread();

        // The count is raised before queuing so later iterations of the Continue loop see the slot
        // as taken, even before the worker starts.
        Interlocked.Increment(ref runningthreads);

        _tm.RunThread((_) =>
        {

            try
            {
                _pstate = new ParallelState();
                _pstate.Manager = this;

                action(null);
            }
            catch (Exception ex)
            {
                nt.Error = ex;
            }
            finally
            {
                // Cleared because worker threads are reused, so the next action must not see this
                // state.
                _pstate = null;

                // The count is decremented before the handle is set, so the waiting caller sees
                // the slot already freed.
                Interlocked.Decrement(ref runningthreads);
                nt.WaitHandle.Set();
            }
        });

        return nt;
    }

    /// <summary>
    /// Class for threadblocks
    /// </summary>
    private class NewThread
    {
        /// <summary>
        /// Error, if any are thrown
        /// </summary>
        public Exception Error;
        /// <summary>
        /// Handle for the block
        /// </summary>
        public ManualResetEvent WaitHandle = new ManualResetEvent(false);
    }

	/// <summary>
	/// Threadpool for executions
	/// </summary>
    private class ThreadManager
    {
        /// <summary>
        /// Queue of actions waiting
        /// to run on a worker thread
        /// </summary>
        private Queue<Action<object>> _actions =
            new Queue<Action<object>>();

        /// <summary>
        /// MaxCount for threads to keep alive
        /// </summary>
        public int MaxThreads = 8;
        /// <summary>
        /// Number of threads currently alive
        /// </summary>
        private int _currcount = 0;
        /// <summary>
        /// Number of threads currently waiting for tasks
        /// </summary>
        private int _freecount = 0;

        public ThreadManager()
        {
            
        }

        /// <summary>
        /// Returns if the manager cannot support more items
        /// </summary>
        /// <param name="morecount"></param>
        /// <returns></returns>
        public bool QueryIsFull(int morecount)
        {
            // Capacity is MaxThreads minus live threads plus idle ones. For example, with 5 max, 3
            // alive and 1 idle, 3 more items fit.
            return MaxThreads - _currcount + _freecount < morecount;
        }

		/// <summary>
		/// Runs a given action in a thread
		/// </summary>
		/// <param name="action"></param>
        public void RunThread(Action<object> action)
        {
            lock (_actions)
            {
                _actions.Enqueue(action);
                // No new thread is started while idle workers outnumber queued items, or once
                // MaxThreads threads are alive. The item stays queued for an existing worker.
                if (_freecount - _actions.Count > 0 || _currcount >= MaxThreads)
                {
                    return;
                }
                // The new thread is counted as free until it dequeues its first item, which
                // matches ThreadFunc starting with free set to true.
                _freecount++;
                _currcount++;
            }

            // Threads get a 64 MB stack.
            var t = new Thread(new ThreadStart(ThreadFunc), 64 * 1024 * 1024);
            t.Start();
        }

		/// <summary>
		/// Actual thread function to execute and wait for new tasks
		/// </summary>
        private void ThreadFunc()
        {
            try
            {
                // Setting priority can throw on some platforms, so failure is ignored.
                Thread.CurrentThread.Priority = ThreadPriority.Lowest;
            }
            catch
            {

            }

            var free = true;
            var wc = 0;
            try
            {
                while (true)
                {
                    Action<object> ac = null;
                    lock (_actions)
                    {
                        if (_actions.Count != 0)
                        {
                            ac = _actions.Dequeue();
                            if (free)
                            {
                                _freecount -= 1;
                                free = false;
                            }
                        }
                        else
                        {
                            if (!free)
                            {
                                _freecount += 1;
                                free = true;
                            }

                            // The idle counter resets whenever an item runs. After more than 200
                            // consecutive empty polls the worker exits.
                            wc++;
                            if (wc > 200)
                            {
                                // The thread is exiting while marked free, so it leaves the free
                                // count and the live count under this lock; RunThread then starts
                                // a new thread for an item queued after this point.
                                _freecount--;
                                _currcount--;
                                return;
                            }
                        }
                    }
                    if (ac == null)
                    {
                        // The sleep grows from 1 to 5 ms as idle polls accumulate.
                        Thread.Sleep(Math.Min(5, wc));
                    }
                    else
                    {
                        wc = 0;
                        ac(null);
                    }
                }
            }
            finally
            {
                // The live count also drops when an action throws, so RunThread can start a
                // replacement. An idle exit (wc over 200) has lowered it already.
                lock (_actions)
                {
                    if (wc <= 200)
                        _currcount -= 1;
                }
            }
        }
    }
}
