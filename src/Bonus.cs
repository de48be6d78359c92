/*
 * Describes one card bonus as a type, a base value and a per-level increment, and sorts bonus
 * types into weapon-bound and general ones.
 */
using System;

[Serializable]
public class Bonus {
    public BonusType Type;

    public float Value;
    public float Increment;

    /// <summary>
    /// BonusManager also keys these four types by weapon place.
    /// </summary>
    public static bool IsWeapon(BonusType type) {
        switch (type) {
            case BonusType.Weapon_BulletSpeed:
            case BonusType.Weapon_Damage:
            case BonusType.Weapon_Reload:
            case BonusType.Weapon_RotateSpeed:
                return true;
            default:
                return false;
        }
    }

    public enum BonusType {
        Tank_Speed,
        Tank_Health,
        Tank_Acceleration,
        Tank_AutotargetDistance,

        Weapon_Reload,
        Weapon_Damage,
        Weapon_BulletSpeed,
        Weapon_RotateSpeed,

        MoneyGain,
        ExperienceGain,
    }
}
