/*
 * Holds the serializable settings for one weapon: damage, speed, reload, slot, icons, bullet type,
 * effects and sounds. WeaponList keys these settings by Type, and quests refer to weapons by the
 * same enum. Type values must be unique within the list, since WeaponList adds each one as a
 * dictionary key.
 */
using System;
using UnityEngine;

[Serializable]
public class Weapon
{
    public string Name;
    public string Description;
    public WeaponType Type;
    public float BaseDamage;
    public float BaseSpeed;
    public float ReloadSpeed;
    public WeaponPlace Place;
    public Sprite ButtonIcon;
    public bool Autotarget;
    public Sprite CursorIcon;
    public BulletController.BulletsType BulletsType;
    public GameObject ShootEffect;
    public bool EndlessAmmo;
    public bool AutoTargetDisable;
    public bool ShowButtonDelay;
    public SoundName[] ShootSounds;

    public enum WeaponPlace
    {
        Machinegun,
        SpecialGun,
        Action
    }

    /// <summary>
    /// None is the default that Quest uses when no weapon applies; QuestList.DestroyObject also
    /// uses it when no weapon is given.
    /// </summary>
    public enum WeaponType
    {
        Machingun,
        Maingun,
        ExplosiveMachingun,
        Shotgun,
        Rocket,
        AutotargetRocket,
        Bomb,
        EMS,
        AirStrike,
        Binoculars,
        Railgun,
        Mortar,
        Laser,
        GravitationGun,
        ForceField,
        RadarImpulse,
        None,
        Ram,
        Gauss
    }
}
