/*
 * Reflection collects each Timer-marked method of the target into a TimerInfo, and delayed actions
 * become Task records with absolute due times. Service must be called repeatedly, such as once per
 * frame. On each call it compares Unity's Time.time with every record and invokes the ones that
 * are due. Repeating timers stay listed, while one-time timers and executed tasks are removed.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

namespace DalriVex
{
    /// <summary>
    /// Runs methods of any visibility marked with Timer on the target, plus queued delayed actions,
    /// each time Service is called.
    /// </summary>
    public class TimersManager
    {
        private List<TimerInfo> timers;
        private List<Task> tasks;
        private object target;
        
        /// <summary>
        /// With no target, the manager scans itself, so a subclass can mark its own methods.
        /// </summary>
        public TimersManager()
        {
            Init(this);
        }
        
        public TimersManager(object target)
        {
            Init(target);
        }
        
        protected void Init(object target)
        {
            this.target = target;
            
            tasks = new List<Task>();
            timers = new List<TimerInfo>();
            
            // Methods of any visibility are scanned, and Service invokes them with no arguments, so
            // marked methods must take none.
            MethodInfo[] methodInfos = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (MethodInfo methodInfo in methodInfos)
            {
                object[] attrs = methodInfo.GetCustomAttributes(true);
                foreach (object attr in attrs)
                {
                    if (attr is Timer)
                    {
                        Timer timerAttr = attr as Timer;
                        // A repeating timer starts at -delay so it fires on the first Service; a
                        // one-time timer with delay 2 created at time 5 fires on the first Service
                        // at time 7 or later.
                        TimerInfo timerInfo = new TimerInfo
                        {
                            timer = timerAttr,
                            method = methodInfo,
                            lastCall = timerAttr.oneTime ? Time.time : -timerAttr.delay
                        };
                        timers.Add(timerInfo);
                    }
                }
            }
        }
        
        protected void ResetTimers()
        {
            // Rebuilds both lists, so pending tasks are dropped and one-time timers that already
            // fired return.
            Init(target);
        }
        
        public void AddUniqueTask(string key, float delay, System.Action task)
        {
            var taskInfo = tasks.FirstOrDefault(o => o.Key == key);
            // A null or empty key removes nothing, so the call acts like AddTask.
            if (!string.IsNullOrEmpty(key) && taskInfo != null)
            {
                tasks.Remove(taskInfo);
            }

            Add(delay, task, key);
        }
        
        public void AddTask(float delay, System.Action task)
        {
            Add(delay, task, null);
        }
        
        protected void Add(float delay, System.Action task, string key)
        {
            Task taskInfo = new Task
            {
                Key = key,
                Action = task,
                CallTime = Time.time + delay
            };
            tasks.Add(taskInfo);
        }
        
        public virtual void Service()
        {
            for (int i = 0; i < timers.Count; i++)
            {
                TimerInfo timerInfo = timers[i];
                if (Time.time - timerInfo.lastCall < timerInfo.timer.delay)
                {
                    continue;
                }
                // The interval counts from this call, not the due time, so a late Service shifts
                // later firings.
                timerInfo.lastCall = Time.time;
                timerInfo.method.Invoke(target, null);
                if (timerInfo.timer.oneTime)
                {
                    timers.Remove(timerInfo);
                    // Step back so the entry that shifted into slot i is not skipped.
                    i--;
                }
            }
            // Iterating a copy lets the loop remove entries; tasks that actions add wait at least
            // until the next Service.
            foreach (Task taskInfo in tasks.ToArray())
            {
                if (Time.time >= taskInfo.CallTime)
                {
                    tasks.Remove(taskInfo);
                    try
                    {
                        taskInfo.Action();
                    }
                    catch(Exception e)
                    {
                        // A failing action is logged and the remaining due tasks still run.
                        Debug.LogException(e);
                    }
                }
            }
        }

        /// <summary>
        /// AllowMultiple lets one method carry several timers, each tracked and fired separately.
        /// </summary>
        [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
        public class Timer : Attribute
        {
            public float delay;
            public bool oneTime;

            public Timer(float delay, bool oneTime = false)
            {
                this.delay = delay;
                this.oneTime = oneTime;
            }
        }

        private class TimerInfo
        {
            public Timer timer;
            public MethodInfo method;
            public float lastCall;
        }
        
        private class Task
        {
            public string Key { get; set; }
            public float CallTime { get; set; }
            public System.Action Action { get; set; }
        }
    }
}
