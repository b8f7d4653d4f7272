/*
 * Keeps a rolling seven-bucket history of one statistic at daily, weekly and monthly scale, with
 * slot 6 (LAST_ITEM) holding the current day, week or month and slot 0 the oldest. The constructor
 * dates every bucket back from today. Update(int) then runs the three Update* methods, which roll
 * a window forward when its period has changed and either open the newest bucket with the value or
 * add to it. Update(int) leaves TotalAmount and LifeTimeTotal alone; Update(StatisticsSet) copies
 * them.
 */
using UnityEngine;

public class StatisticsSet
{
    private const int DAYS_IN_WEEK = 7;
    private const int SET_LENGTH = DAYS_IN_WEEK;

    public const int LAST_ITEM = 6;

    public int TotalAmount;
    public int LifeTimeTotal;

    public StatisticsData[] DailyData;
    public StatisticsData[] WeeklyData;
    public StatisticsData[] MonthlyData;


    public StatisticsSet()
    {
        TotalAmount = 0;
        LifeTimeTotal = 0;

        DailyData = new StatisticsData[SET_LENGTH];
        WeeklyData = new StatisticsData[SET_LENGTH];
        MonthlyData = new StatisticsData[SET_LENGTH];

        for (int i = 0; i < SET_LENGTH; ++i)
        {
            DailyData[i] = new StatisticsData(StatisticsData.Interval.DAILY);
            WeeklyData[i] = new StatisticsData(StatisticsData.Interval.WEEKLY);
            MonthlyData[i] = new StatisticsData(StatisticsData.Interval.MONTHLY);
        }

        // daily
        System.DateTime today = System.DateTime.Now.Date;

        for (int i = 0; i < DailyData.Length; ++i)
        {
            // Slot i is today minus (6 - i) days: slot 0 is six days ago and slot 6 is today.
            DailyData[i].Date = today.AddDays(-(DailyData.Length - (i + 1)));
        }

        // weekly
        System.DateTime weekStart = DateTimeExtensions.StartOfWeek(today);

        for (int i = 0; i < WeeklyData.Length; ++i)
        {
            // Each slot steps back one whole week from this week's start, so slot 0 starts six
            // weeks earlier.
            WeeklyData[i].Date = weekStart.AddDays((WeeklyData.Length - (i + 1)) * -DAYS_IN_WEEK);
        }

        // monthly
        System.DateTime thisMonth = DateTimeExtensions.StartOfMonth(today);
        System.DateTime lastMonth = new System.DateTime();

        lastMonth = thisMonth;

        // Fills from the newest slot backwards; taking the day before each slot's StartOfMonth
        // date moves into the previous month, so no month lengths are counted.
        for (int i = (MonthlyData.Length - 1); i >= 0; --i)
        {
            MonthlyData[i].Date = DateTimeExtensions.StartOfMonth(lastMonth);
            lastMonth = DateTimeExtensions.StartOfMonth(lastMonth).AddDays(-1);
        }
    }


    /// <summary>
    /// One midnight date is shared by all three scales so they agree on which day it is.
    /// </summary>
    public void Update(int value)
    {
        System.DateTime today = System.DateTime.Now.Date;

        UpdateDaily(today, value);
        UpdateWeekly(today, value);
        UpdateMonthly(today, value);
    }


    /// <summary>
    /// Copies the totals and the bucket references into this set's existing arrays, so both sets
    /// then share the same StatisticsData objects; CopyTo needs each of set's arrays to be no
    /// longer than seven.
    /// </summary>
    public void Update(StatisticsSet set)
    {
        TotalAmount = set.TotalAmount;
        LifeTimeTotal = set.LifeTimeTotal;

        set.DailyData.CopyTo(DailyData, 0);
        set.WeeklyData.CopyTo(WeeklyData, 0);
        set.MonthlyData.CopyTo(MonthlyData, 0);
    }


    protected virtual void UpdateDaily(System.DateTime today, int value)
    {
        int i = 0;
        // Rounded because TotalDays is a double; with midnight dates, a newest bucket from two
        // days ago gives 2.
        int diff = Mathf.RoundToInt((float)(today - DailyData[LAST_ITEM].Date).TotalDays);
        
        if (today != DailyData[LAST_ITEM].Date)
        {
            // A gap of seven or more days, or a clock set back, leaves no bucket still in range,
            // so every older bucket is re-dated and zeroed.
            if (diff > LAST_ITEM || diff < 0)
            {
                // The loop stops before slot 6, which is set after the branch.
                for (i = 0; i < DailyData.Length - 1; ++i)
                {
                    DailyData[i].Date = today.AddDays(-(DailyData.Length - (i + 1)));
                    DailyData[i].Value = 0;
                }
            }

            else
            {
                // Shifts the window left by diff. With diff=2, diffStart=5: slots 2 to 6 move to
                // 0 to 4, the two oldest buckets wrap round to 5 and 6, and slot 5 is re-dated and
                // zeroed.
                int diffStart = DailyData.Length - diff;
                StatisticsData[] old = (StatisticsData[])DailyData.Clone();

                for (i = 0; i < DailyData.Length; ++i)
                {
                    // Rotation reuses the existing objects, so the buckets that fall off the front
                    // come back as the newest slots and must be cleared.
                    DailyData[i] = old[(i + diff) % DailyData.Length];
                }

                for (i = diffStart; i < DailyData.Length - 1; ++i)
                {
                    DailyData[i].Date = today.AddDays(-(DailyData.Length - (i + 1)));
                    DailyData[i].Value = 0;
                }
            }

            // A new day opens slot 6 with this value; on the same day the else branch adds to the
            // running count.
            DailyData[LAST_ITEM].Date = today;
            DailyData[LAST_ITEM].Value = value;
        }

        else
        {
            DailyData[LAST_ITEM].Value += value;
        }
    }


    protected virtual void UpdateWeekly(System.DateTime today, int value)
    {
        System.DateTime week = DateTimeExtensions.StartOfWeek(today);
        
        if (week != WeeklyData[LAST_ITEM].Date)
        {
            // The day count is rounded before the integer division by seven, so StartOfWeek dates
            // 14 days apart give 2.
            int diff = Mathf.RoundToInt((float)(week - WeeklyData[LAST_ITEM].Date).TotalDays) / DAYS_IN_WEEK;
            int i = 0;

            if (diff > LAST_ITEM || diff < 0)
            {
                for (i = 0; i < WeeklyData.Length - 1; ++i)
                {
                    WeeklyData[i].Date = week.AddDays((WeeklyData.Length - (i + 1)) * -DAYS_IN_WEEK);
                    WeeklyData[i].Value = 0;
                }
            }

            else
            {
                int diffStart = WeeklyData.Length - diff;
                StatisticsData[] old = (StatisticsData[])WeeklyData.Clone();

                for (i = 0; i < WeeklyData.Length; ++i)
                {
                    // With diff=1, slots 1 to 6 move down to 0 to 5 and the old slot 0 becomes
                    // slot 6; the re-dating loop starts at 6 and does nothing, leaving slot 6 to
                    // the lines below.
                    WeeklyData[i] = old[(i + diff) % WeeklyData.Length];
                }

                for (i = diffStart; i < WeeklyData.Length - 1; ++i)
                {
                    WeeklyData[i].Date = week.AddDays((WeeklyData.Length - (i + 1)) * -DAYS_IN_WEEK);
                    WeeklyData[i].Value = 0;
                }
            }

            WeeklyData[LAST_ITEM].Date = week;
            WeeklyData[LAST_ITEM].Value = value;
        }

        else
        {
            WeeklyData[LAST_ITEM].Value += value;
        }
    }


    protected virtual void UpdateMonthly(System.DateTime today, int value)
    {
        System.DateTime month = DateTimeExtensions.StartOfMonth(today);
        System.DateTime lastMonth;

        if (month != MonthlyData[LAST_ITEM].Date)
        {
            lastMonth = new System.DateTime();
            // The day before this month's start, so the re-dating loops begin with the previous
            // month.
            lastMonth = month.AddDays(-1);


            // Counted with the years, so a gap across a year boundary or of twelve months rolls too.
            int diff = (today.Year - MonthlyData[LAST_ITEM].Date.Year) * 12 + today.Month - MonthlyData[LAST_ITEM].Date.Month;
            int i = 0;

            if (diff > LAST_ITEM || diff < 0)
            {
                // When every bucket is out of range, or the clock was set back, the older buckets
                // are re-dated back from the previous month, starting at slot 5, and zeroed.
                for (i = MonthlyData.Length - 2; i >= 0; --i)
                {
                    MonthlyData[i].Date = DateTimeExtensions.StartOfMonth(lastMonth);
                    MonthlyData[i].Value = 0;
                    lastMonth = DateTimeExtensions.StartOfMonth(lastMonth).AddDays(-1);
                }
            }

            else
            {
                // With diff=3, diffStart is 4: slot 5 gets the previous month, slot 4 the month
                // before it, and slot 6 is set below.
                int diffStart = MonthlyData.Length - diff;
                StatisticsData[] old = (StatisticsData[])MonthlyData.Clone();

                for (i = 0; i < MonthlyData.Length; ++i)
                {
                    MonthlyData[i] = old[(i + diff) % MonthlyData.Length];
                }

                // Walks from slot 5 down to diffStart, assigning earlier months in turn while
                // lastMonth steps back.
                for (i = MonthlyData.Length - 2; i >= diffStart; --i)
                {
                    MonthlyData[i].Date = DateTimeExtensions.StartOfMonth(lastMonth);
                    MonthlyData[i].Value = 0;
                    lastMonth = DateTimeExtensions.StartOfMonth(lastMonth).AddDays(-1);
                }
            }

            MonthlyData[LAST_ITEM].Date = month;
            MonthlyData[LAST_ITEM].Value = value;
        }

        else
        {
            MonthlyData[LAST_ITEM].Value += value;
        }
    }
}
