/*
 * A SimpleSQL row type for a circuit placed on one date of a scheduled routine, keyed by UID, with
 * its order in the day, repetitions and rest period.
 */
using UnityEngine;
using System;
using SimpleSQL;

public class ScheduledCircuit
{
    [PrimaryKey]
    public string UID { get; set; }
    public string CycleId { get; set; }
    public string ScheduledProgramID { get; set; }
    public int OrderInDay { get; set; }
    public int Repetitions { get; set; }
    public int RestPeriod { get; set; }
    public DateTime ScheduledDate { get; set; }


    public ScheduledCircuit()
    {
    }
}
