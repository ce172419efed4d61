/*
 * Wraps Time.timeScale so Pause sets it to 0 and Run to 1. It also tracks the unscaled frame time
 * in RealTimeDelta, which keeps advancing while paused.
 */
using UnityEngine;

public class TimeController : SingletonBehaviour<TimeController>
{
    private static float PreviousRealTimeSinceStartup = 0;
	public static float RaceTime = 0;
    public float TimeScale
    {
        get { return Time.timeScale; }
        set { Time.timeScale = value; }
    }

    public float dt;
    public float realTime;

    private void Awake()
    {
        TimeScale = 1;
        RealTimeDelta = 0;
    }

    private void Start()
    {
        // Sets the baseline so the first delta is not the whole time since startup.
        PreviousRealTimeSinceStartup = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        // Real time between Updates, independent of timeScale.
        RealTimeDelta = Time.realtimeSinceStartup - PreviousRealTimeSinceStartup;
        PreviousRealTimeSinceStartup = Time.realtimeSinceStartup;
    }

    public static void Pause()
    {
        SingletonBehaviour<TimeController>.Instance.TimeScale = 0.0f;
    }

    public static void Run()
    {
        SingletonBehaviour<TimeController>.Instance.TimeScale = 1.0f;
    }

    public static float RealTimeDelta = 0;
}
