namespace Tools
{
    /// <summary>
    /// The last traffic speeds of the playing stream (one value an engine state read) for the
    /// traffic graph and the format info panel.
    /// </summary>
    public static class SpeedArchive
    {
        public const int SIZE = 120;
        private static readonly int[] g_Values = new int[SIZE];
        private static int g_Index;
        private static int g_Count;
        private static readonly object g_Sync = new object();

        /// <summary>
        /// The traffic lost (dropped) so far on the playing stream.
        /// </summary>
        public static long LastErrorValue;

        public static void OnSetChannel()
        {
            lock (g_Sync)
            {
                System.Array.Clear(g_Values, 0, SIZE);
                g_Index = g_Count = 0;
                LastErrorValue = 0;
            }
        }

        /// <summary>
        /// Adds the current speed of a state read; no state counts as speed 0.
        /// </summary>
        public static void OnUpdate(BaseEngine.SignalInfo s, bool force)
        {
            lock (g_Sync)
            {
                g_Values[g_Index] = s == null ? 0 : s.m_TrafficSpeedCurrent;
                g_Index = (g_Index + 1) % SIZE;
                if (g_Count < SIZE)
                    g_Count++;
                LastErrorValue = s == null ? LastErrorValue : s.m_DroppedTraffic;
            }
        }

        /// <summary>
        /// A copy of the ring of values; index is where the next value goes (the oldest one).
        /// </summary>
        public static int[] GetSpeedArchive(out int index)
        {
            lock (g_Sync)
            {
                index = g_Index;
                return (int[])g_Values.Clone();
            }
        }

        /// <summary>
        /// The mean of the last count values.
        /// </summary>
        public static long GetMiddleLastSpeedValue(int count)
        {
            lock (g_Sync)
            {
                int n = System.Math.Min(count, g_Count);
                if (n <= 0)
                    return 0;
                long sum = 0;
                for (int i = 1; i <= n; i++)
                    sum += g_Values[(g_Index - i + SIZE) % SIZE];
                return sum / n;
            }
        }
    }
}
