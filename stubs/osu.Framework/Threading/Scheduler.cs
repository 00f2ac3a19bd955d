// Stand-in for the osu! framework: a per-drawable queue of work run on the update thread.
using System;
using System.Collections.Generic;

namespace osu.Framework.Threading
{
    public class ScheduledDelegate
    {
        public readonly Action Task;
        public bool Cancelled { get; private set; }
        public bool Completed { get; private set; }

        public ScheduledDelegate(Action task)
        {
            Task = task;
        }

        public void Cancel() => Cancelled = true;

        public void RunTask()
        {
            if (Cancelled) return;

            Task();
            Completed = true;
        }
    }

    /// <summary>Thread-safe: work may be added from any thread; <see cref="Update"/> runs it on the update thread.</summary>
    public class Scheduler
    {
        private readonly List<ScheduledDelegate> tasks = new List<ScheduledDelegate>();

        public ScheduledDelegate Add(Action task)
        {
            var scheduled = new ScheduledDelegate(task);
            lock (tasks) tasks.Add(scheduled);
            return scheduled;
        }

        /// <summary>Runs every task added so far; tasks added meanwhile wait for the next call. Returns how many ran.</summary>
        public int Update()
        {
            ScheduledDelegate[] due;

            lock (tasks)
            {
                due = tasks.FindAll(t => !t.Cancelled).ToArray();
                tasks.Clear();
            }

            foreach (var t in due)
                t.RunTask();

            return due.Length;
        }
    }
}
