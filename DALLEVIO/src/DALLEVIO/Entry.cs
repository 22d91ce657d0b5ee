/*
 * Keeps a process-wide list of Task objects and stops them when the application domain unloads or
 * the process exits. Entry's static constructor hooks both events. Each handler checks
 * PendingTasks and, if a task is still running, calls StopAllTasks. That method sends BeginStop to
 * every listed task, then polls PendingTasks until it reports false or time runs out. One static
 * lock guards the list, and the pending check also drops non-running tasks from its front.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace DALLEVIO
{
    class TaskManager
    {
        private TaskManager()
        {
            _tasks = new List<Task>();
        }

        public void Add(Task task)
        {
            Debug.Assert(task != null);

            // The Contains check keeps each task in the list at most once, and every access to the
            // list takes this same static _sync lock.
            Monitor.Enter(_sync);

            try
            {
                if (!_tasks.Contains(task))
                    _tasks.Add(task);
            }
            finally
            {
                Monitor.Exit(_sync);
            }
        }

        public void Remove(Task task)
        {
            Debug.Assert(task != null);

            Monitor.Enter(_sync);

            try
            {
                if (_tasks.Contains(task))
                    _tasks.Remove(task);
            }
            finally
            {
                Monitor.Exit(_sync);
            }
        }

        public void StopAllTasks(int timeoutMilliseconds)
        {
            // Stop requests are sent while holding the lock, but the lock is released before
            // polling so Add and Remove calls from other threads can proceed during the wait.
            Monitor.Enter(_sync);

            try
            {
                foreach (Task task in _tasks)
                    task.BeginStop();
            }
            finally
            {
                Monitor.Exit(_sync);
            }

            long time;

            // A zero timeout maps to Int64.MaxValue, which is always above the current ticks.
            if (timeoutMilliseconds == 0)
            {
                time = Int64.MaxValue;
            }
            else
            {
                time = DateTime.Now.AddMilliseconds(timeoutMilliseconds).Ticks;
            }

            // A negative timeout yields a time already past, so no polling happens at all.
            if (time > DateTime.Now.Ticks)
            {
                // Polls every 100 ms while any listed task still reports Running, until the time
                // has passed.
                while (PendingTasks)
                {
                    Thread.Sleep(100);

                    // The deadline is checked only after each sleep, so a 2000 ms timeout can run
                    // about 100 ms past it.
                    if (time < DateTime.Now.Ticks)
                        break;
                }
            }
        }

        public static TaskManager Instance
        {
            get
            {
                return _instance;
            }
        }

        public bool PendingTasks
        {
            get
            {
                Monitor.Enter(_sync);

                try
                {
                    // Only the head is tested: for [stopped, running, stopped] the first is
                    // removed and true returned, leaving the last one listed until the running
                    // task stops.
                    while (_tasks.Count > 0)
                    {
                        if (_tasks[0].Running)
                            return true;
                        else
                            _tasks.RemoveAt(0);
                    }

                    return false;
                }
                finally
                {
                    Monitor.Exit(_sync);
                }
            }
        }

        private List<Task> _tasks;

        private static object _sync = new object();

        private static TaskManager _instance = new TaskManager();
    }

    public class Entry
    {
        static Entry()
        {
            // The handlers are attached when this static constructor runs, which is on first use
            // of Entry.
            AppDomain.CurrentDomain.DomainUnload += OnDomainUnload;
            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
        }

        public bool PendingTasks()
        {
            return TaskManager.Instance.PendingTasks;
        }

        public void StopAllTasks()
        {
            TaskManager.Instance.StopAllTasks(2000);
        }

        public static void OnDomainUnload(object source, EventArgs e)
        {
            if (TaskManager.Instance.PendingTasks)
                TaskManager.Instance.StopAllTasks(2000);
        }

        public static void OnProcessExit(object source, EventArgs e)
        {
            // Passing zero means the wait has no deadline and lasts while any task keeps running.
            if (TaskManager.Instance.PendingTasks)
                TaskManager.Instance.StopAllTasks(0);
        }
    }
}
