/*
 * Keeps one pool of BulletBase objects per BulletsType and launches shots from them through static
 * methods. Load fills each parent transform via Utils.GenerateObjects, collects its BulletBase
 * children into a ListIteratorBehaivor and hides them all. Init then hands this controller to each
 * bullet and hides it again. Because _items is static, callers can use Launch without a reference,
 * but Load has to run before Hide or Init, which iterate it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletController : MonoBehaviour
{
    [HideInInspector]
    public ExplosionController ExplosionController;

    /// <summary>
    /// Each parent holds the pooled objects of one BulletsType; ParticleParent instead receives
    /// every bullet's trail in BulletBase.Init.
    /// </summary>
    public Transform BulletsParent;
    public Transform BigBulletsParent;
    public Transform RocketsParent;
    public Transform RailgunBulletParent;
    public Transform MortarBulletParent;
    public Transform ExplosiveBulletParent;
    public Transform LaserParent;
    public Transform GraviBulletParent;
    public Transform AirstrikeDrotikParent;
    public Transform GaussBulletParent;
    public Transform ParticleParent;

    /// <summary>
    /// Shared by all instances; null until Load runs.
    /// </summary>
    static Dictionary<BulletsType, ListIteratorBehaivor<BulletBase>> _items;

    public enum BulletsType
    {
        Bullet,
        BigBullet,
        Rocket,
        RailgunBullet,
        MortarBullet,
        ExplosiveBullet,
        Laser,
        GraviBullet,
        AirstrikeDrotik,
        GaussBullet,
    }

    public void Load()
    {
        // Counts passed per parent range from 50 for Bullet down to 5 for AirstrikeDrotik.
        Utils.GenerateObjects(BulletsParent, 50);
        Utils.GenerateObjects(BigBulletsParent, 10);
        Utils.GenerateObjects(RocketsParent, 10);
        Utils.GenerateObjects(RailgunBulletParent, 10);
        Utils.GenerateObjects(MortarBulletParent, 20);
        Utils.GenerateObjects(ExplosiveBulletParent, 20);
        Utils.GenerateObjects(LaserParent, 10);
        Utils.GenerateObjects(GraviBulletParent, 20);
        Utils.GenerateObjects(AirstrikeDrotikParent, 5);
        Utils.GenerateObjects(GaussBulletParent, 10);

        // Maps each BulletsType to the BulletBase components found under its parent; a type
        // missing here makes Launch return null.
        _items = new Dictionary<BulletsType, ListIteratorBehaivor<BulletBase>>()
        {
            {BulletsType.Bullet, new ListIteratorBehaivor<BulletBase>(Utils.GetListOf<BulletBase>(BulletsParent))},
            {BulletsType.BigBullet, new ListIteratorBehaivor<BulletBase>(Utils.GetListOf<BulletBase>(BigBulletsParent))},
            {BulletsType.Rocket, new ListIteratorBehaivor<BulletBase>(Utils.GetListOf<BulletBase>(RocketsParent))},
            {BulletsType.RailgunBullet, new ListIteratorBehaivor<BulletBase>(Utils.GetListOf<BulletBase>(RailgunBulletParent))},
            {BulletsType.MortarBullet, new ListIteratorBehaivor<BulletBase>(Utils.GetListOf<BulletBase>(MortarBulletParent))},
            {BulletsType.ExplosiveBullet, new ListIteratorBehaivor<BulletBase>(Utils.GetListOf<BulletBase>(ExplosiveBulletParent))},
            {BulletsType.Laser, new ListIteratorBehaivor<BulletBase>(Utils.GetListOf<BulletBase>(LaserParent))},
            {BulletsType.GraviBullet, new ListIteratorBehaivor<BulletBase>(Utils.GetListOf<BulletBase>(GraviBulletParent))},
            {BulletsType.AirstrikeDrotik, new ListIteratorBehaivor<BulletBase>(Utils.GetListOf<BulletBase>(AirstrikeDrotikParent))},
            {BulletsType.GaussBullet, new ListIteratorBehaivor<BulletBase>(Utils.GetListOf<BulletBase>(GaussBulletParent))},
        };

        // Disables every pooled bullet right after the pools are built.
        Hide();
    }

    public static void Hide()
    {
        foreach (var list in _items.Values)
        {
            foreach (var item in list.list)
            {
                item.Hide();
            }
        }
    }

    public void Init(ExplosionController explosionController)
    {
        this.ExplosionController = explosionController;
        foreach (var list in _items.Values)
        {
            foreach (var item in list.list)
            {
                // BulletBase.Init reparents each trail under ParticleParent, so ParticleParent
                // must be assigned before this runs.
                item.Init(this);
                item.Hide();
            }
        }
    }

    static public BulletBase Launch(BulletsType type, Vector3 startPos, Vector3 targetPos, float damage, DestroybleObject.Faction senderFaction, float speed = 300f, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        // Returns null instead of throwing when Load has not run or the type has no pool.
        if (_items == null || !_items.ContainsKey(type))
        {
            return null;
        }

        // Reuses a pooled object; BulletBase.Launch overwrites its per-shot state before it flies.
        BulletBase clone = _items[type].nextInactive;

        clone.Launch(startPos, targetPos, damage, senderFaction, speed, sender, weaponType);
        return clone;
    }

    static public BulletBase Launch(BulletsType type, Vector3 startPos, MapActiveObject target, float damage, DestroybleObject.Faction senderFaction, float speed = 300f, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        if (_items == null || !_items.ContainsKey(type))
        {
            return null;
        }

        BulletBase clone = _items[type].nextInactive;

        // In this homing variant the bullet steers toward target every physics step.
        clone.Launch(startPos, target, damage, senderFaction, speed, sender, weaponType);
        return clone;
    }
}
