/*
 * Marks a weapon model with its card type, weapon type and muzzle point.
 */
using UnityEngine;

public class WeaponObject : MonoBehaviour {
	
	public Card.CardType Type;
    public Weapon.WeaponType WeaponType;
    public Transform FirePoint;

}
