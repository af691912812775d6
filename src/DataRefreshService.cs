/*
 * Broadcasts an app-wide "data refreshed" signal with a null sender, raised whenever
 * NotifyDataRefreshed is called.
 */
using System;

namespace Ixnenex
{
    public static class DataRefreshService
    {
        public static event EventHandler DataRefreshed;

        public static void NotifyDataRefreshed()
        {
            DataRefreshed?.Invoke(null, EventArgs.Empty);
        }
    }
}
