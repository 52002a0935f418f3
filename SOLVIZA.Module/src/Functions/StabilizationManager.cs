/*
 * Runs registered stabilization tasks from one background thread that polls every 500 ms. The
 * single instance is created, and its thread started, on the first access to Entity. Add and
 * Remove lock the same list that the polling pass holds, so they wait for any pass in progress.
 * Dispose stops the thread and drops the instance, so the next access to Entity builds and starts
 * a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SOLVIZA.Core;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Module.Functions
{    
    /// <summary>
    /// 传感器稳定性管理
    /// </summary>
    public class StabilizationManager : IDisposable
    {

        #region Instance

        static StabilizationManager _Entity = null;
        public static StabilizationManager Entity
        {
            get
            {
                // Double-checked locking makes sure that concurrent first callers create only one
                // instance.
                if (_Entity == null)
                {
                    lock (_SyncObj)
                    {
                        if (_Entity == null)
                        {
                            _Entity = new StabilizationManager();
                            _Entity.Start();
                        }
                    }
                }

                return StabilizationManager._Entity;
            }
        }

        static object _SyncObj = new object();
        #endregion   


        #region 属性
        

        List<StabilzingTask> _TaskList = new List<StabilzingTask>();
        List<StabilzingTask> TaskList { get { return _TaskList; } }

        #endregion


        #region 接口函数
        StabilizationManager()
        {
        }
        Thread _StablizingThread = null;
        public void Add(StabilzingTask task)
        {
            lock (_TaskList)
            {
                TaskList.Add(task);
            }
        }

        public void Remove(StabilzingTask task)
        {
            lock (_TaskList)
            {
                TaskList.Remove(task);
            }
        }



        public void Start()
        {
            // Calling Start again while the thread exists does nothing.
            if (_StablizingThread == null)
            {
                _StablizingThread = new Thread(new ThreadStart(OnStabilizing));
                _StablizingThread.IsBackground = true;
                Helper.SetThreadAffinity(_StablizingThread);
                _StablizingThread.Start();
            }
        }

        void Stop()
        {
            if (_StablizingThread != null)
            {
                try
                {
                    // Aborts the thread and then waits up to 50 ms for it to end; exceptions from
                    // either call are swallowed.
                    _StablizingThread.Abort();
                    _StablizingThread.Join(50);
                }
                catch { }
                _StablizingThread = null;
            }
        }
        void OnStabilizing()
        {
            while (true)
            {
                Thread.Sleep(500);
                lock (_TaskList)
                {
                    // Tasks run one after another on this thread while the list lock is held, so a
                    // slow ExecuteHandle delays the other tasks and blocks Add and Remove.
                    foreach (var item in TaskList)
                    {
                        StabilzingTask task = item;
                        if (task != null)
                        {
                            bool isReady = true;
                            if (task.ReadyEvent != null)
                            {
                                // A zero timeout polls the event without blocking; a task with no
                                // ReadyEvent runs on every pass.
                                isReady = task.ReadyEvent.WaitOne(0, false);
                            }

                            if (isReady)
                                task.ExecuteHandle();
                        }
                    }

                }
            }
        }

        #endregion
        public void Dispose()
        {
            _Entity.Stop();
            _Entity = null;

        }
    }
}
