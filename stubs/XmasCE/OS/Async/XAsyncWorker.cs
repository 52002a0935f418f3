// Stand-in for the outside framework's XmasCE.OS.Async.XAsyncWorker: one thread that runs the
// queued calls in turn, can be paused or stopped, and drops a call once its runs or retries are used up
// or the list is cleared (also while the call runs).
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
        private bool paused;
        /// <summary>The call now running: clearing the list drops it too.</summary>
        private XAsyncCall running;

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

        /// <summary>Holds the queue after the running call until RestartThread.</summary>
        public void PauseThread()
        {
            lock (calls)
                paused = true;
        }

        public void RestartThread()
        {
            lock (calls)
                paused = false;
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
                    if (!paused && calls.Count > 0)
                    {
                        call = calls[0];
                        calls.RemoveAt(0);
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
                lock (calls)
                {
                    running = null;
                    if (call.RequiredToCall && Again(call, result) && thread == Thread.CurrentThread)
                        calls.Add(call);
                    else
                        call.RequiredToCall = false;
                }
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
                    return call.Times < 0 || ++call.Failures < call.Retries;
                default:
                    call.Failures = 0;
                    return call.Times < 0 || --call.Times > 0;
            }
        }
    }
}
