/*
 * Hands out the clock-based IDs of new rows. The local clock moves on only every few milliseconds,
 * so an ID is the clock's tick count or, where that is not above the last ID handed out, one more
 * than it. A caller that numbers further rows from its ID asks for a block of them.
 */
using System;
using System.Threading;

namespace Models
{
    public static class ClockID
    {
        private static long last;

        /// <summary>Returns the first of count IDs that no earlier call handed out.</summary>
        public static long Next(int count = 1)
        {
            long previous, first;
            do
            {
                previous = Interlocked.Read(ref last);
                first = Math.Max(DateTime.Now.Ticks, previous + 1);
            }
            while (Interlocked.CompareExchange(ref last, first + count - 1, previous) != previous);
            return first;
        }
    }
}
