// Stand-in for the osu! framework: a per-drawable queue of work run on the update thread.
using System;
using System.Collections.Generic;

namespace osu.Framework.Threading
{
    public class ScheduledDelegate
    {
        public readonly Action Task;
        public double ExecutionTime { get; internal set; }
        public double RepeatInterval { get; internal set; } = -1;
        public bool Cancelled { get; private set; }
        public bool Completed { get; private set; }

        public ScheduledDelegate(Action task, double executionTime = 0, double repeatInterval = -1)
        {
            Task = task;
            ExecutionTime = executionTime;
            RepeatInterval = repeatInterval;
        }

        public void Cancel() => Cancelled = true;

        public void RunTask()
        {
            if (Cancelled) return;

            Task();
            if (RepeatInterval < 0) Completed = true;
        }
    }

    /// <summary>Thread-safe: work may be added from any thread; <see cref="Update"/> runs it on the update thread.</summary>
    public class Scheduler
    {
        private readonly Func<double> getTime;
        private readonly List<ScheduledDelegate> tasks = new List<ScheduledDelegate>();

        public Scheduler(Func<double> getTime = null)
        {
            this.getTime = getTime ?? (() => 0);
        }

        public bool HasPendingTasks
        {
            get
            {
                lock (tasks) return tasks.Count > 0;
            }
        }

        public ScheduledDelegate Add(Action task) => Add(new ScheduledDelegate(task, double.NegativeInfinity));

        public ScheduledDelegate Add(ScheduledDelegate task)
        {
            lock (tasks) tasks.Add(task);
            return task;
        }

        public ScheduledDelegate AddDelayed(Action task, double timeUntilRun, bool repeat = false)
            => Add(new ScheduledDelegate(task, getTime() + timeUntilRun, repeat ? timeUntilRun : -1));

        public void CancelDelayedTasks()
        {
            lock (tasks)
            {
                foreach (var t in tasks)
                    if (t.ExecutionTime > double.NegativeInfinity) t.Cancel();
                tasks.RemoveAll(t => t.Cancelled);
            }
        }

        /// <summary>Runs every task that is due; tasks added meanwhile wait for the next call. Returns how many ran.</summary>
        public int Update()
        {
            double now = getTime();
            ScheduledDelegate[] due;

            lock (tasks)
            {
                tasks.RemoveAll(t => t.Cancelled);
                due = tasks.FindAll(t => t.ExecutionTime <= now).ToArray();
                foreach (var t in due)
                    if (t.RepeatInterval < 0) tasks.Remove(t);
            }

            foreach (var t in due)
            {
                t.RunTask();
                if (t.RepeatInterval >= 0) t.ExecutionTime = Math.Max(t.ExecutionTime + t.RepeatInterval, now);
            }

            return due.Length;
        }
    }
}
