/*
 * Holds the player's currencies, experience and medals in memory as SFloat values, saved to
 * SPlayerPrefs under keys like "PlayerInfo_Money". Init must run before any other call: it seeds
 * the starting amounts, loads every Param and creates OnParamChanged, which Set raises after
 * saving each change.
 */
using System.Collections.Generic;
using UnityEngine;


public static class PlayerInfo
{
    public enum Param
    {
        Money,
        PremiumMoney,
        Experience,
        MissionCompleteMedal,
    }
    public static Event<Param, float> OnParamChanged;
    private static Dictionary<Param, SFloat> _values;

    public static void Init()
    {
        SetDefaults();
        _values = new Dictionary<Param, SFloat>();
        // Each index is cast back to Param, so the enum members must keep their default values 0
        // to N-1.
        for (var i = 0; i < System.Enum.GetNames(typeof(Param)).Length; i++)
        {
            _values.Add((Param)i, new SFloat(SPlayerPrefs.GetFloat("PlayerInfo_" + (Param)i, 0)));         
        }
        OnParamChanged = new Event<Param, float>();
    }

    public static float Get(Param key)
    {
        return _values[key].Value;
    }

    public static void Set(Param key, float value)
    {
        SPlayerPrefs.SetFloat("PlayerInfo_" + key, value);
        _values[key].Value = value;
        if (OnParamChanged != null)
            OnParamChanged.Invoke(key, value);
    }
    public static void Add(Param key, float value)
    {
        float temp = _values[key].Value +  value;
        // Balances never go negative: 30 Money plus -50 gives 0, not -20.
        if (temp < 0)
            temp = 0;
        Set(key, temp);
    }
    public static bool Check(Param key, float value)
    {
        return _values[key].Value >= value;
    }

    public static void SetDefaults()
    {
        // Only missing keys are filled, so new players get 250 Money and 80 PremiumMoney and saved
        // balances are never overwritten.
        if (!SPlayerPrefs.HasKey("PlayerInfo_" + Param.Money))
            SPlayerPrefs.SetFloat("PlayerInfo_" + Param.Money, 250);
        if (!SPlayerPrefs.HasKey("PlayerInfo_" + Param.PremiumMoney))
            SPlayerPrefs.SetFloat("PlayerInfo_" + Param.PremiumMoney, 80);
    }

    public static void Add(Price price)
    {
        Add(price.Type, price.Value);
    }

    public static bool Check(Price price)
    {
        return Check(price.Type, price.Value);
    }
}
[System.Serializable]
public class Price
{
    public static Price operator -(Price x)
    {
        var price = new Price();
        price.Type = x.Type;
        price.Value = -x.Value;
        return price;
    }
    public PlayerInfo.Param Type;
    public float Value;
}
