/*
 * Counts down named clocks in game time (Time.time). TimerManager keeps them by name, and its
 * Update ticks each running clock and drops stopped ones. A clock raises OnUpdate with the seconds
 * left at each step and OnComplete at each end, restarting for every remaining repeat.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Base;
using UnityEngine;

namespace Assets.Scripts.Core.Manager
{
    /// <summary>
    /// A named countdown in game time: OnUpdate gets the seconds left at every step, OnComplete
    /// runs when the time is up (and again for each repeat).
    /// </summary>
    public class TimerClock
    {
        public string Name;
        public event Action<float> OnUpdate;
        public event Action OnComplete;

        private float m_Seconds;
        private float m_Step;
        private int m_Repeat;
        private float m_EndTime;
        private float m_NextStep;
        internal bool Stopped;

        public TimerClock(string name, float seconds, int repeat, float step)
        {
            Name = name;
            m_Seconds = seconds;
            m_Repeat = repeat;
            m_Step = step;
            Begin();
        }

        private void Begin()
        {
            m_EndTime = Time.time + m_Seconds;
            m_NextStep = Time.time + m_Step;
        }

        public float LeftTime
        {
            get { return Mathf.Max(0f, m_EndTime - Time.time); }
        }

        public string LeftTimeString
        {
            get
            {
                // Seconds left are rounded up, so 59.2 s shows as 00:01:00 and 3725 s as 01:02:05;
                // hours are not wrapped at 24.
                TimeSpan left = TimeSpan.FromSeconds(Math.Ceiling(LeftTime));
                return string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
            }
        }

        public void Stop()
        {
            Stopped = true;
        }

        internal void Tick()
        {
            // At most one OnUpdate per Tick and none once the end is reached; after a long frame
            // the missed steps come one per later tick.
            if (Time.time >= m_NextStep && Time.time < m_EndTime)
            {
                m_NextStep += m_Step;
                if (OnUpdate != null)
                    OnUpdate(LeftTime);
            }
            if (Time.time < m_EndTime)
                return;
            // With repeat 2 a clock completes three times: 2 becomes 1, then 0, then 0 stops it.
            // OnComplete still runs after Stopped is set.
            if (m_Repeat > 0)
            {
                m_Repeat--;
                Begin();
            }
            else
            {
                Stopped = true;
            }
            if (OnComplete != null)
                OnComplete();
        }
    }

    public class TimerManager
    {
        private Dictionary<string, TimerClock> m_Clocks = new Dictionary<string, TimerClock>();

        public static TimerManager Instance
        {
            get { return SingletonProvider<TimerManager>.Instance; }
        }

        /// <summary>
        /// Starts a clock of the given seconds under a name, replacing a clock of that name. A
        /// repeat below one runs it once; OnUpdate comes every step × unitMs milliseconds.
        /// </summary>
        public TimerClock Add(string name, float seconds, int repeat, int step = 1, int unitMs = 1000)
        {
            Remove(name);
            // step and unitMs become seconds: step 1 with 1000 ms gives 1 s, step 5 with 100 ms
            // gives 0.5 s.
            TimerClock clock = new TimerClock(name, seconds, repeat, step * unitMs / 1000f);
            m_Clocks[name] = clock;
            return clock;
        }

        public void Remove(string name)
        {
            TimerClock clock;
            if (m_Clocks.TryGetValue(name, out clock))
            {
                clock.Stop();
                m_Clocks.Remove(name);
            }
        }

        public void Update()
        {
            // Iterates a copy so handlers may Add or Remove clocks during the loop.
            foreach (TimerClock clock in new List<TimerClock>(m_Clocks.Values))
            {
                if (!clock.Stopped)
                    clock.Tick();
                // The identity check keeps a newer clock under the same name from being removed
                // with the stopped one.
                if (clock.Stopped && m_Clocks.ContainsKey(clock.Name) && m_Clocks[clock.Name] == clock)
                    m_Clocks.Remove(clock.Name);
            }
        }
    }
}
