/*
 * Sums percentage bonuses once, at construction, from equipped cards and player level, and returns
 * them as multipliers. Weapon bonus types are kept per weapon place and the other types as one
 * total each. StaticData, CardList and WeaponList must be loaded first, and later equipment or
 * level changes only show up in a new instance.
 */
using System.Collections.Generic;

public class BonusManager {
    private Dictionary<Bonus.BonusType, float> _bonuses;
    private Dictionary<Bonus.BonusType, Dictionary<Weapon.WeaponPlace, float>> _weaponBonuses;

    public BonusManager() {
        _bonuses = new Dictionary<Bonus.BonusType, float>();
        _weaponBonuses = new Dictionary<Bonus.BonusType, Dictionary<Weapon.WeaponPlace, float>>();

        // Casting i to the enum works because BonusType and WeaponPlace run 0..n-1 as declared;
        // every key exists up front, so the += updates below always find their key.
        int enumLength = System.Enum.GetValues(typeof(Bonus.BonusType)).Length;
        for (int i =0; i < enumLength; i++) {
            if (Bonus.IsWeapon((Bonus.BonusType)i)) {
                Dictionary<Weapon.WeaponPlace, float> weaponParams = new Dictionary<Weapon.WeaponPlace, float>();
                int weaponPlaceEnumLength = System.Enum.GetValues(typeof(Weapon.WeaponPlace)).Length;
                for (int k = 0; k < weaponPlaceEnumLength; k++) {
                    weaponParams.Add((Weapon.WeaponPlace)k, 0);
                }

                _weaponBonuses.Add((Bonus.BonusType)i, weaponParams);
            } else {
                _bonuses.Add((Bonus.BonusType)i, 0);
            }
        }


        for (int i = 0; i < StaticData.EquipedCards.Count; i++) {
            Card card = CardList.Cards[StaticData.EquipedCards[i]];
            for (int k = 0; k < CardList.Cards[StaticData.EquipedCards[i]].Bonuses.Length; k++) {
                // The place comes from the card's WeaponType and is used only for weapon bonus
                // types.
                AddBonus(card.Bonuses[k], StaticData.CardsCollection[StaticData.EquipedCards[i]].Level, WeaponList.Items[card.WeaponType].Place);
            }
        }

        // Player level 4 adds 3 points to each of these four tank stats, which GetBonus returns as
        // 1.03.
        int level = StaticData.PlayerLevel.Value - 1;
        _bonuses[Bonus.BonusType.Tank_Health] += level;
        _bonuses[Bonus.BonusType.Tank_Acceleration] += level;
        _bonuses[Bonus.BonusType.Tank_AutotargetDistance] += level;
        _bonuses[Bonus.BonusType.Tank_Speed] += level;
    }
    
    public float GetBonus(Bonus.BonusType type, Weapon.WeaponPlace weaponPlace = Weapon.WeaponPlace.Machinegun) {
        if (Bonus.IsWeapon(type)) {
            // Totals are percent points: 9 points gives 1.09, and 0 gives 1.
            return 1 + _weaponBonuses[type][weaponPlace] / 100;
        }

        return 1 + _bonuses[type] / 100;
    }

    private void AddBonus(Bonus bonus, int cardLevel, Weapon.WeaponPlace weaponPlace = Weapon.WeaponPlace.Machinegun) {
        if (Bonus.IsWeapon(bonus.Type)) {
            // A card bonus with Value 5 and Increment 2 at card level 3 adds 5 + 2 * 2 = 9 points.
            _weaponBonuses[bonus.Type][weaponPlace] += bonus.Value + bonus.Increment * (cardLevel - 1);
        } else {
            _bonuses[bonus.Type] += bonus.Value + bonus.Increment * (cardLevel - 1);
        }
    }
}
