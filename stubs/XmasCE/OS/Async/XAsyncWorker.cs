// Stand-in for the outside framework's XmasCE.OS.Async.XAsyncWorker: one thread that runs the
// queued calls in turn (a call that runs again after a short pause), can be paused (the calls queued
// then wait; those added after still run) or stopped, and drops a call once its runs or retries are
// used up or the list is cleared (also while the call runs).
using System;
using System.Collections.Generic;
using System.Threading;

namespace XmasCE.OS.Async
{
    public class XAsyncWorker
    {
        private readonly List<XAsyncCall> calls = new List<XAsyncCall>();
        private readonly ThreadPriority priority;
        private Thread thread;
        /// <summary>The call now running: clearing the list drops it too.</summary>
        private XAsyncCall running;
        /// <summary>The pause after a call that stays in the queue, in ms.</summary>
        private const int RepeatPause = 20;

        public XAsyncWorker() : this(ThreadPriority.Normal)
        {
        }

        public XAsyncWorker(ThreadPriority priority)
        {
            this.priority = priority;
        }

        public void Start()
        {
            lock (calls)
            {
                if (thread != null)
                    return;
                thread = new Thread(Run) { IsBackground = true, Priority = priority, Name = "XAsyncWorker" };
                thread.Start();
            }
        }

        public void Add(XAsyncCall call)
        {
            lock (calls)
                calls.Add(call);
            Start();
        }

        public void ClearList()
        {
            lock (calls)
            {
                calls.ForEach(c => c.RequiredToCall = false);
                if (running != null)
                    running.RequiredToCall = false;
                calls.Clear();
            }
        }

        /// <summary>Ends the thread after the running call and drops the queue; Add or Start starts it again.</summary>
        public void Stop()
        {
            lock (calls)
                thread = null;
            ClearList();
        }

        /// <summary>
        /// Holds the calls now queued or running (the background reads) until RestartThread; the calls
        /// added after it run meanwhile: the caller pauses the reads to send its own (HartService's SDC
        /// commands, a fieldbus edit's reads). Clearing the list drops the held calls too.
        /// </summary>
        public void PauseThread()
        {
            lock (calls)
            {
                calls.ForEach(c => c.Held = true);
                if (running != null)
                    running.Held = true;
            }
        }

        public void RestartThread()
        {
            lock (calls)
            {
                calls.ForEach(c => c.Held = false);
                if (running != null)
                    running.Held = false;
            }
        }

        private void Run()
        {
            while (true)
            {
                XAsyncCall call = null;
                lock (calls)
                {
                    if (thread != Thread.CurrentThread)
                        return;
                    call = calls.Find(c => !c.Held);
                    if (call != null)
                    {
                        calls.Remove(call);
                        running = call;
                    }
                }
                if (call == null)
                {
                    Thread.Sleep(20);
                    continue;
                }
                XAsyncCallResult result;
                try
                {
                    call.CallBack(call, out result);
                }
                catch (Exception)
                {
                    result = XAsyncCallResult.Error;
                }
                bool again;
                lock (calls)
                {
                    running = null;
                    again = call.RequiredToCall && Again(call, result) && thread == Thread.CurrentThread;
                    if (again)
                        calls.Add(call);
                    else
                        call.RequiredToCall = false;
                }
                // A call that runs again (a value read over and over) gives the other threads a
                // turn: its screen updates must not flood the UI thread's queue.
                if (again)
                    Thread.Sleep(RepeatPause);
            }
        }

        private static bool Again(XAsyncCall call, XAsyncCallResult result)
        {
            switch (result)
            {
                case XAsyncCallResult.Stop:
                case XAsyncCallResult.Abort:
                case XAsyncCallResult.RemoveFromList:
                    return false;
                case XAsyncCallResult.Completed:
                case XAsyncCallResult.None:
                case XAsyncCallResult.Null:
                    if (call.Times == XAsyncCall.UntilDone)
                        return false;
                    break;
                case XAsyncCallResult.Execute:
                case XAsyncCallResult.Processing:
                case XAsyncCallResult.NotExecuted:
                    return true;
                case XAsyncCallResult.Error:
                case XAsyncCallResult.Failed:
                case XAsyncCallResult.Failure:
                case XAsyncCallResult.Faliure:
                case XAsyncCallResult.FAULT:
                case XAsyncCallResult.NG:
                case XAsyncCallResult.IncorrectFormat:
                    return call.Times <= 0 || ++call.Failures < call.Retries;
            }
            call.Failures = 0;
            return call.Times <= 0 || --call.Times > 0;
        }
    }
}
