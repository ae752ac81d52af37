/*
 * Stand-in for the Amib.Threading library (SmartThreadPool), which no registry serves. Only the
 * members that YouData calls, built on .NET's own ThreadPool: a pool that runs queued work items
 * and can wait until all of them have run, and work-item groups that limit how many of their items
 * run at once, can start suspended, and report each finished item and their own idleness.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Amib.Threading
{
    [Flags]
    public enum CallToPostExecute
    {
        WhenWorkItemCanceled = 1,
        WhenWorkItemNotCanceled = 2
    }

    public enum WorkItemPriority
    {
        Normal
    }

    /// <summary>
    /// Called after each item of a group has run, given that item's argument.
    /// </summary>
    public delegate void PostExecuteWorkItemCallback(object state);

    public delegate void WorkItemsGroupIdleHandler(IWorkItemsGroup workItemsGroup);

    public class STPStartInfo
    {
        public CallToPostExecute CallToPostExecute { get; set; }
        public int IdleTimeout { get; set; }
        public bool FillStateWithArgs { get; set; }
        public int MinWorkerThreads { get; set; }

        public STPStartInfo AsReadOnly()
        {
            return (STPStartInfo)MemberwiseClone();
        }
    }

    public class WIGStartInfo
    {
        public bool StartSuspended { get; set; }
        public WorkItemPriority WorkItemPriority { get; set; }
        public PostExecuteWorkItemCallback PostExecuteWorkItemCallback { get; set; }
    }

    public interface IWorkItemsGroup
    {
        event WorkItemsGroupIdleHandler OnIdle;
        void QueueWorkItem<T>(Action<T> action, T arg);
        void Start();
    }

    public class SmartThreadPool
    {
        readonly object m_lock = new object();
        int m_pending;

        /// <summary>
        /// The start info's settings are left to .NET's ThreadPool, which sizes itself.
        /// </summary>
        public SmartThreadPool(STPStartInfo stpStartInfo)
        {
        }

        public void QueueWorkItem<T>(Action<T> action, T arg)
        {
            lock (m_lock)
            {
                m_pending++;
            }
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    action(arg);
                }
                catch (Exception)
                {
                    // A failed work item ends only itself, not the process.
                }
                finally
                {
                    lock (m_lock)
                    {
                        m_pending--;
                        Monitor.PulseAll(m_lock);
                    }
                }
            });
        }

        public IWorkItemsGroup CreateWorkItemsGroup(int concurrency, WIGStartInfo wigStartInfo)
        {
            return new WorkItemsGroup(this, concurrency, wigStartInfo);
        }

        /// <summary>
        /// Blocks until every item queued on the pool has run.
        /// </summary>
        public void WaitForIdle()
        {
            lock (m_lock)
            {
                while (m_pending > 0)
                {
                    Monitor.Wait(m_lock);
                }
            }
        }

        class WorkItemsGroup : IWorkItemsGroup
        {
            readonly SmartThreadPool m_stp;
            readonly int m_concurrency;
            readonly WIGStartInfo m_startInfo;
            readonly Queue<Action> m_waiting = new Queue<Action>();
            bool m_suspended;
            int m_running;

            public WorkItemsGroup(SmartThreadPool stp, int concurrency, WIGStartInfo startInfo)
            {
                m_stp = stp;
                m_concurrency = concurrency;
                m_startInfo = startInfo;
                m_suspended = startInfo.StartSuspended;
            }

            public event WorkItemsGroupIdleHandler OnIdle;

            public void QueueWorkItem<T>(Action<T> action, T arg)
            {
                lock (m_waiting)
                {
                    m_waiting.Enqueue(() =>
                    {
                        try
                        {
                            action(arg);
                        }
                        finally
                        {
                            if (m_startInfo.PostExecuteWorkItemCallback != null)
                            {
                                m_startInfo.PostExecuteWorkItemCallback(arg);
                            }
                        }
                    });
                }
                Dispatch();
            }

            public void Start()
            {
                lock (m_waiting)
                {
                    m_suspended = false;
                }
                Dispatch();
            }

            // Hands waiting items to the pool while the group runs fewer than its concurrency.
            void Dispatch()
            {
                lock (m_waiting)
                {
                    while (!m_suspended && m_running < m_concurrency && m_waiting.Count > 0)
                    {
                        m_running++;
                        m_stp.QueueWorkItem<Action>(Run, m_waiting.Dequeue());
                    }
                }
            }

            void Run(Action item)
            {
                try
                {
                    item();
                }
                finally
                {
                    bool idle;
                    lock (m_waiting)
                    {
                        m_running--;
                        idle = m_running == 0 && m_waiting.Count == 0;
                    }
                    Dispatch();
                    if (idle && OnIdle != null)
                    {
                        OnIdle(this);
                    }
                }
            }
        }
    }
}
