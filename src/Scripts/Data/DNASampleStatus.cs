/*
 * Pairs a sample stage with a timestamp; a new instance starts at Unknown and DateTime.MinValue.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using AlreDex;
using AlreDex.Utils;

public class DNASampleStatus
{
    public enum State
    {
        Unknown,
        Registered,
        SampleInLab,
        SampleInTransit,
        ReportComplete
    }
    public State state;
    public DateTime statusTime;
}
