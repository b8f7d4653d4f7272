/*
 * One bucket of a statistic: a value, an optional label and the date of the day, week or month it
 * covers. DateString formats that date for list rows, and GraphLabel gives a shorter axis label;
 * both switch on DateInterval and take month and day names from the localization dictionary.
 */
using UnityEngine;
using System;
using dranevel.Localization;

public class StatisticsData
{
    public enum Interval 
    { 
        DAILY,
        WEEKLY,
        MONTHLY
    }

    public string Clarifier;        // "labels" the value. ex: exercise = "Jumping Jacks"
    public int Value;

    public Interval DateInterval;   // the time scale on which this datum applies

    public DateTime Date;           // Label it with a day, week, or month

    public StatisticsData(Interval interval)
    {
        Clarifier = String.Empty;
        Value = 0;

        DateInterval = interval;
        // The default DateTime, 1 January of year 1, until StatisticsSet assigns the real bucket
        // date.
        Date = new DateTime();
    }

    public virtual string DateString()
    {
        switch(DateInterval) 
        {  
            case Interval.DAILY:
                return Date.ToShortDateString();

            case Interval.WEEKLY:
                return Date.StartOfWeek().MonthDayString() + " - " + Date.EndOfWeek().MonthDayString();
            
            // MONTHLY and any other value land here and show the full month name.
            default:
                return LocalizationDictionary.Instance.DateInfo.GetMonthName(Date.Month);
        }
    }

    public virtual string GraphLabel()
    {
        switch(DateInterval) 
        {  
            case Interval.DAILY:
                string dayLabel = LocalizationDictionary.Instance.DateInfo.GetAbbreviatedDayName(Date.DayOfWeek);
                // Capitalizes only the first letter of the localized short name and keeps the rest
                // as given.
                return dayLabel.Substring(0, 1).ToUpper() + dayLabel.Substring(1, dayLabel.Length - 1);

            case Interval.WEEKLY:
                return Date.MonthDayString();
            
            default:
                string monthLabel = LocalizationDictionary.Instance.DateInfo.GetAbbreviatedMonthName(Date.Month);
                return monthLabel.Substring(0, 1).ToUpper() + monthLabel.Substring(1, monthLabel.Length - 1);
        }
    }
}
