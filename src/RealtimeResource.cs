/*
 * Holds a named counter that charges over time. Unity serialises its private fields, and other
 * code reads them through properties.
 */
using System;
using Extensions.System;
using UnityEngine;

[Serializable]
public class RealtimeResource
{
    [SerializeField]
    private string name;
    [SerializeField]
    private int currentValue;
    [SerializeField]
    private int secondsToCharge;
    [SerializeField]
    private int chargeInterval;
    [SerializeField]
    private int chargableMaximum;
    [SerializeField]
    private int obtainableMaximum;

    #region Properties

    public string Name
    {
        get { return name; }
    }

    public int CurrentValue
    {
        get { return currentValue; }
        // The value is clamped, so 25 with an obtainableMaximum of 20 becomes 20. It can therefore
        // go above chargableMaximum, which only decides IsCurrentlyChargable.
        internal set { currentValue = value.ClampTo(0, obtainableMaximum); }
    }

    public int SecondsToCharge
    {
        get { return secondsToCharge; }
        // Likewise clamped, into the range 0 to chargeInterval.
        internal set { secondsToCharge = value.ClampTo(0, chargeInterval); }
    }

    public int ChargeInterval
    {
        get { return chargeInterval; }
    }

    public int ChargableMaximum
    {
        get { return chargableMaximum; }
    }

    public int ObtainableMaximum
    {
        get { return obtainableMaximum; }
    }

    public bool IsCurrentlyChargable
    {
        get { return currentValue < chargableMaximum; }
    }

    #endregion
}
