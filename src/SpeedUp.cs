/*
 * Serializable settings and live timers for the periodic speed boost driven by
 * GameManager.UpdateSpeed.
 */
using UnityEngine;

[System.Serializable]
public class SpeedUp
{
    public float BosstTime = 60;
    public float SpeedUpTime = 1;
    public float[] BoostFactor = new float[3] { .1f, .2f, .5f };

    public float _boostTimer;
    public float _speedUpTimer;
    public float CurrentSpeed;

}
