/*
 * Turns frame time into numbered ticks: Update accumulates Time.deltaTime and raises the static
 * TickEvent with the next count for each whole interval reached; a zero or negative interval stops
 * ticking.
 */
using System;
using UnityEngine;

namespace ZalneLia.Timing
{
    public delegate void TickEventHandler(TickEventArgs e);

    public class TickEventArgs : EventArgs
    {
        public int tick;

        public TickEventArgs(int tick)
        {
            this.tick = tick;
        }
    }

    public class GameTick : MonoBehaviour
    {
        public float interval = 1f;

        public static event TickEventHandler TickEvent;

        double _elapsed;
        int _tick;

        void Update()
        {
            if (interval <= 0f)
            { return; }

            _elapsed += Time.deltaTime;
            // Tolerance so summed float frame times reach a whole interval.
            while (_elapsed >= interval - interval * 1e-5)
            {
                // Subtracting keeps the remainder: with interval 1 and _elapsed 2.3, two ticks
                // fire and 0.3 carries over.
                _elapsed -= interval;
                _tick++;
                TickEvent?.Invoke(new TickEventArgs(_tick));
            }
        }
    }
}
