/*
 * Extension methods that lazily yield dates from the start date's midnight up to and including
 * end, one year or one day apart. The sequences are non-generic, so each item comes back as a
 * boxed DateTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ixnenex
{
    public static class MyExtensions
    {
        public static IEnumerable EachYear(this DateTime start, DateTime end)
        {
            DateTime currentDay = new DateTime(start.Year, start.Month, start.Day);

            while (currentDay <= end)
            {
                yield return currentDay;
                // Stepping from February 29 lands on February 28 of the next year, and every later
                // step stays on the 28th.
                currentDay = currentDay.AddYears(1);
            }
        }
        public static IEnumerable EachDay(this DateTime start, DateTime end)
        {
            DateTime currentDay = new DateTime(start.Year, start.Month, start.Day);

            while (currentDay <= end)
            {
                yield return currentDay;
                currentDay = currentDay.AddDays(1);
            }
        }

    }
}
