/*
 * Dresses a tank model from a list of equipped card IDs. A skin card swaps the body texture,
 * weapon cards spawn models at per-slot mount points, bonus cards spawn models at the bonus point,
 * and armor cards switch the body mesh. Init builds the slot dictionaries and clones the shared
 * body material, then calls Refresh. Refresh needs Init to have run, and calling it again after
 * EquipedCards changes adds and removes objects incrementally. ChangeMaterial swaps the shared
 * body material for the clone so texture changes reach only this tank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TankSkinController : MonoBehaviour {

    /// <summary>
    /// When false, switching the body mesh also resets the body's rotation for preview. When true,
    /// the rotation is left as it is.
    /// </summary>
    public bool inGame = false;

    public GameObject TankObject;
    public Material TankBodyMaterial;
    public UnityEngine.Texture DefaultTexture;
    public MeshFilter TankBody;
    public Mesh DefaultTankBody, ArmoredTankBody;

    public Transform MachinegunPoint, MaingunPoint, ActionPoint, BonusPoint;

    public Dictionary<Weapon.WeaponPlace, Transform> WeaponRotatePoint;
    public Dictionary<Weapon.WeaponPlace, WeaponObject> WeaponObject;
    /// <summary>
    /// Per-slot flags cleared and set during Refresh. A slot still false afterwards loses its
    /// weapon model.
    /// </summary>
    Dictionary<Weapon.WeaponPlace, bool> _haveWeapon;
    /// <summary>
    /// Spawned bonus models keyed by card ID.
    /// </summary>
    public Dictionary<int, Transform> BonusObjects;

    Material _currentBodyMaterial;
    /// <summary>
    /// Holds the caller's list itself, so changes the caller makes to it are seen by the next
    /// Refresh.
    /// </summary>
    public List<int> EquipedCards;

    public void Init(List<int> equipedCards)
    {
        EquipedCards = equipedCards;
        WeaponRotatePoint = new Dictionary<Weapon.WeaponPlace, Transform>();
        WeaponRotatePoint.Add(Weapon.WeaponPlace.Machinegun, MachinegunPoint);
        WeaponRotatePoint.Add(Weapon.WeaponPlace.SpecialGun, MaingunPoint);
        WeaponRotatePoint.Add(Weapon.WeaponPlace.Action, ActionPoint);
        WeaponObject = new Dictionary<Weapon.WeaponPlace, WeaponObject>();
        WeaponObject.Add(Weapon.WeaponPlace.Machinegun, null);
        WeaponObject.Add(Weapon.WeaponPlace.SpecialGun, null);
        WeaponObject.Add(Weapon.WeaponPlace.Action, null);

        _haveWeapon = new Dictionary<Weapon.WeaponPlace, bool>();
        _haveWeapon.Add(Weapon.WeaponPlace.Machinegun, false);
        _haveWeapon.Add(Weapon.WeaponPlace.SpecialGun, false);
        _haveWeapon.Add(Weapon.WeaponPlace.Action, false);

        BonusObjects = new Dictionary<int, Transform>();

        // The clone is made only once, so a repeated Init reuses it. Renderers under this
        // transform that use TankBodyMaterial are pointed at the clone.
        if (_currentBodyMaterial == null)
        {
            _currentBodyMaterial = new Material(TankBodyMaterial);
            ChangeMaterial(this.transform, TankBodyMaterial, _currentBodyMaterial);
        }

        Refresh();
    }

    public void Refresh()
    {
        // Starts with every spawned bonus ID. Each equipped bonus is struck off, and the leftovers
        // are destroyed after the loop.
        List<int> unusedBonuses = BonusObjects.Keys.ToList();
        bool newTexture = false;
        _haveWeapon[Weapon.WeaponPlace.Machinegun] = false;
        _haveWeapon[Weapon.WeaponPlace.SpecialGun] = false;
        _haveWeapon[Weapon.WeaponPlace.Action] = false;
        for (int i = 0; i < EquipedCards.Count; i++)
        {
            switch (CardList.Cards[EquipedCards[i]].Type)
            {
                case Card.CardType.Skin:
                    // If several skin cards are equipped, the last one in the list wins.
                    _currentBodyMaterial.mainTexture = CardList.Cards[EquipedCards[i]].TankTexture;
                    newTexture = true;
                    break;
                case Card.CardType.Weapon:
                    Weapon.WeaponPlace place = WeaponList.WeaponPlace(CardList.Cards[EquipedCards[i]].WeaponType);
                    _haveWeapon[place] = true;
                    if (CardList.Cards[EquipedCards[i]].Object != null)
                    {
                        if (WeaponObject[place] != null)
                        {
                            // A model of the same weapon type is kept. continue moves to the next
                            // card and skips the respawn.
                            if (WeaponObject[place].WeaponType == CardList.Cards[EquipedCards[i]].WeaponType)
                                continue;

                            UnityEngine.Object.Destroy(WeaponObject[place].gameObject);
                            WeaponObject[place] = null;
                        }
                        // Spawned under the mount, then InitGameObject zeroes the local position
                        // and rotation and sets unit scale so the model sits exactly on the mount.
                        GameObject weapon = UnityEngine.Object.Instantiate(CardList.Cards[EquipedCards[i]].Object, WeaponRotatePoint[place]);
                        InitGameObject(weapon, WeaponRotatePoint[place]);
                        WeaponObject[place] = weapon.GetComponent<WeaponObject>();
                        // The new model's renderers get the clone, so the current skin texture
                        // covers the weapon too.
                        ChangeMaterial(weapon.transform, TankBodyMaterial, _currentBodyMaterial);
                    }
                    break;
                case Card.CardType.Bonus:
                    if (unusedBonuses.Contains(EquipedCards[i]))
                        unusedBonuses.Remove(EquipedCards[i]);
                    // The ContainsKey check means a card ID equipped twice spawns only one bonus
                    // object.
                    if (!BonusObjects.ContainsKey(EquipedCards[i]) && CardList.Cards[EquipedCards[i]].Object != null)
                    {
                        GameObject bonus = UnityEngine.Object.Instantiate(CardList.Cards[EquipedCards[i]].Object, BonusPoint);
                        InitGameObject(bonus, BonusPoint);
                        BonusObjects.Add(EquipedCards[i], bonus.transform);
                    }
                    break;
            }
        }
        foreach (var item in _haveWeapon)
        {
            if (!item.Value && WeaponObject[item.Key] != null)
            {
                UnityEngine.Object.Destroy(WeaponObject[item.Key].gameObject);
                WeaponObject[item.Key] = null;
            }
        }
        for (int i = 0; i < unusedBonuses.Count; i++)
        {
            UnityEngine.Object.Destroy(BonusObjects[unusedBonuses[i]].gameObject);
            BonusObjects.Remove(unusedBonuses[i]);
        }
        // With no skin card equipped, the texture reverts to DefaultTexture.
        if (!newTexture) _currentBodyMaterial.mainTexture = DefaultTexture;

        List<int> armorCards = new List<int>();

        for (int i = 0; i < EquipedCards.Count; i++)
        {
            if (CardList.ArmorCards.Contains(EquipedCards[i])) armorCards.Add(EquipedCards[i]);
        }

        if (armorCards.Count == 0)
        {
            TankBody.sharedMesh = DefaultTankBody;
            if (!inGame)
            {
                // The default mesh is previewed rotated -90 degrees about z, while the armored
                // mesh below uses zero rotation.
                TankBody.transform.localEulerAngles = new Vector3(0, 0, -90);
            }
        }
        else
        {
            TankBody.sharedMesh = ArmoredTankBody;
            if (!inGame)
            {
                TankBody.transform.localEulerAngles = Vector3.zero;
            }
            // Walks CardList.ArmorCards in order; the first equipped one is kept and the other
            // equipped armor cards' bonus objects are destroyed. For example, with ArmorCards [7,
            // 9] and 9 and 7 equipped, 7 is found first and BonusObjects[9] is destroyed. Each of
            // the others must have a bonus object, or the indexer throws.
            for (int i = 0; i < CardList.ArmorCards.Count; i++)
            {
                if (armorCards.Contains(CardList.ArmorCards[i]))
                {
                    for (int j = 0; j < armorCards.Count; j++)
                    {
                        if (armorCards[j] != CardList.ArmorCards[i])
                        {
                            UnityEngine.Object.Destroy(BonusObjects[armorCards[j]].gameObject);
                            BonusObjects.Remove(armorCards[j]);
                        }
                    }
                    break;
                }
            }
        }
    }

    private void InitGameObject(GameObject item, Transform point)
    {
        item.transform.parent = point;
        item.transform.localPosition = Vector3.zero;
        item.transform.localEulerAngles = Vector3.zero;
        item.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Compares materials by reference and replaces only exact matches in the renderers' first
    /// material slot. It uses sharedMaterial so Unity makes no per-renderer copy.
    /// </summary>
    public static void ChangeMaterial(Transform target, Material oldMaterial, Material newMaterial)
    {
        List<MeshRenderer> meshRenderers = Utils.GetListOf<MeshRenderer>(target);
        for (int i = 0; i < meshRenderers.Count; i++)
        {
            if (meshRenderers[i].sharedMaterial == oldMaterial)
                meshRenderers[i].sharedMaterial = newMaterial;
        }
    }
}
