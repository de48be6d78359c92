/*
 * Keeps pools of explosion effects per ExplosionType, and applies area force and damage from a
 * blast to trees, building parts, vehicles, duelist objects and the player machine. Load must run
 * before anything else: it fills each parent with pooled children, builds the static type-to-pool
 * map, sets the static instance and hides everything. Show then takes the next inactive effect
 * from the matching pool. MakeExplosion sets the shared static blast range and passes each object
 * through MakeExplosionSingle, which reads that range.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ExplosionController : MonoBehaviour
{
    public enum ExplosionType
    {
        Bullet,
        BigBullet,
        Normal,
        Big,
        Tree,
        TreeLeaf,
        Railgun,
        None,
        GraviExplosion,
        AirstrikeSmoke,
        RadarImpulse,
        Building,
        SmallBuilding,
        Vechicle
    }

    public Transform BulletExplParent;
    public Transform BigBulletExplParent;
    public Transform NormalExplParent;
    public Transform BigExplParent;
    public Transform TreeExplParent;
    public Transform TreeLeafExplParent;
    public Transform RailgunExplParent;
    public Transform GraviExplParent;
    public Transform AirstrikeSmokeParent;
    public Transform RadarImpulsesParent;
    public Transform BuildingExplParent;
    public Transform SmallBuildingExplParent;
    public Transform VechicleExplParent;

    /// <summary>
    /// Static so the static Show and Hide methods can reach the pools. It is filled only by Load,
    /// with one entry for every type except None.
    /// </summary>
    private static Dictionary<ExplosionType, ListIteratorBehaivor<Explosion>> _items; 
    private static ExplosionController instance;
    /// <summary>
    /// Shared between MakeExplosion, which sets it, and MakeExplosionSingle, which reads it.
    /// Calling MakeExplosionSingle or the list methods directly uses whatever range the last
    /// MakeExplosion left.
    /// </summary>
    private static float ExplosionRange;

	public void Load()
	{
        // The children must exist before the GetListOf calls below, since each pool is built from
        // the Explosion children a parent has at that moment.
        Utils.GenerateObjects(BulletExplParent, 25);
        Utils.GenerateObjects(BigBulletExplParent, 12);
        Utils.GenerateObjects(NormalExplParent, 10);
        Utils.GenerateObjects(BigExplParent, 12);
        Utils.GenerateObjects(RailgunExplParent, 7);
        Utils.GenerateObjects(TreeExplParent, 15);
        Utils.GenerateObjects(TreeLeafExplParent, 15);
        Utils.GenerateObjects(GraviExplParent, 20);
        Utils.GenerateObjects(AirstrikeSmokeParent, 5);
        Utils.GenerateObjects(RadarImpulsesParent, 15);
        Utils.GenerateObjects(BuildingExplParent, 15);
        Utils.GenerateObjects(SmallBuildingExplParent, 15);
        Utils.GenerateObjects(VechicleExplParent, 10);
        instance = this;
        _items = new Dictionary<ExplosionType, ListIteratorBehaivor<Explosion>>();
        _items.Add(ExplosionType.Bullet, new ListIteratorBehaivor<Explosion>(BulletExplParent.GetListOf<Explosion>()));
        _items.Add(ExplosionType.BigBullet, new ListIteratorBehaivor<Explosion>(BigBulletExplParent.GetListOf<Explosion>()));
        _items.Add(ExplosionType.Normal, new ListIteratorBehaivor<Explosion>(NormalExplParent.GetListOf<Explosion>()));
        _items.Add(ExplosionType.Big, new ListIteratorBehaivor<Explosion>(BigExplParent.GetListOf<Explosion>()));
        _items.Add(ExplosionType.Tree, new ListIteratorBehaivor<Explosion>(TreeExplParent.GetListOf<Explosion>()));
        _items.Add(ExplosionType.TreeLeaf, new ListIteratorBehaivor<Explosion>(TreeLeafExplParent.GetListOf<Explosion>()));
        _items.Add(ExplosionType.Railgun, new ListIteratorBehaivor<Explosion>(RailgunExplParent.GetListOf<Explosion>()));
        _items.Add(ExplosionType.GraviExplosion, new ListIteratorBehaivor<Explosion>(GraviExplParent.GetListOf<Explosion>()));
        _items.Add(ExplosionType.AirstrikeSmoke, new ListIteratorBehaivor<Explosion>(AirstrikeSmokeParent.GetListOf<Explosion>()));
        _items.Add(ExplosionType.RadarImpulse, new ListIteratorBehaivor<Explosion>(RadarImpulsesParent.GetListOf<Explosion>()));
        _items.Add(ExplosionType.Building, new ListIteratorBehaivor<Explosion>(BuildingExplParent.GetListOf<Explosion>()));
        _items.Add(ExplosionType.SmallBuilding, new ListIteratorBehaivor<Explosion>(SmallBuildingExplParent.GetListOf<Explosion>()));
        _items.Add(ExplosionType.Vechicle, new ListIteratorBehaivor<Explosion>(VechicleExplParent.GetListOf<Explosion>()));
        Hide();
	}

	public static void Hide()
	{
	    foreach (var children in _items.Values)
	    {
	        foreach (var explosion in children.list)
	        {
	            explosion.Hide();
	        }
	    }
    }

	/// <summary>
	/// Does the same hiding as the static Hide, but as an instance method; it also needs Load to
	/// have run first.
	/// </summary>
	public void Init()
	{
		foreach (var children in _items.Values)
		{
			foreach (var explosion in children.list)
			{
				explosion.Hide();
			}
		}
	}

    public static void Show(ExplosionType type, Vector3 position, float damage = 0, DestroybleObject.Faction faction = DestroybleObject.Faction.Friend, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        // Returns silently before Load sets the instance or after OnDestroy clears it. None has no
        // pool, so it is filtered here to avoid a missing-key lookup.
        if (instance == null || type == ExplosionType.None)
            return;
        _items[type].nextInactive.Show(position, damage, faction, sender, weaponType);
    }

    public static void Show(ExplosionType type, Transform target, float damage = 0, DestroybleObject.Faction faction = DestroybleObject.Faction.Friend, bool follow = false, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        if (instance == null || type == ExplosionType.None)
            return;
        _items[type].nextInactive.Show(target, damage, faction, follow, sender, weaponType);
    }

    public static void MakeExplosion(Vector3 position, float force, float damage = 0, DestroybleObject.Faction faction = DestroybleObject.Faction.Friend, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        // Zero force means no blast at all, even when damage is non-zero.
        if (force == 0)
            return;
        // The range grows linearly with force, and mortar blasts get 70 times the usual range.
        ExplosionRange = force * Constants.EXPLOSION_FORCE_DAMPING;
        if (weaponType == Weapon.WeaponType.Mortar)
        {
            ExplosionRange *= 70;
        }

        // Trees are measured from their transform position, and the other lists from each object's
        // center.
        MakeExplosionOnListDestroyble(WorldController.TreeList, position, force, damage, faction, sender, weaponType);
        MakeExplosionOnListMapActive(WorldController.BuildingsPartsList, position, force, damage, faction, sender, weaponType);
        MakeExplosionOnListMapActive(WorldController.VehiclesList, position, force, damage, faction, sender, weaponType);
        MakeExplosionOnListMapActive(WorldController.TankDuelistMapActiveList, position, force, damage, faction, sender, weaponType);

        MakeExplosionSingle(WorldController.PlayerMachine, WorldController.PlayerMachine.center, position, force, damage, faction, sender, weaponType);
    }

    public static void MakeExplosionOnListMapActive<T>(List<T> destroybleObjects, Vector3 position, float force, float damage = 0, DestroybleObject.Faction faction = DestroybleObject.Faction.Friend, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) where T : MapActiveObject
    {
        for (int i = 0; i < destroybleObjects.Count; i++)
        {
            var target = destroybleObjects[i];
            MakeExplosionSingle(target, target.center, position, force, damage, faction, sender, weaponType);
        }
    }

    public static void MakeExplosionOnListDestroyble<T>(List<T> destroybleObjects, Vector3 position, float force, float damage = 0, DestroybleObject.Faction faction = DestroybleObject.Faction.Friend, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) where T : DestroybleObject
    {
        for (int i = 0; i < destroybleObjects.Count; i++)
        {
            var target = destroybleObjects[i];
            MakeExplosionSingle(target, target.transform.position, position, force, damage, faction, sender, weaponType);
        }
    }

    public static void MakeExplosionSingle<T>(T target, Vector3 targetPosition, Vector3 position, float force, float damage = 0, DestroybleObject.Faction faction = DestroybleObject.Faction.Friend, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) where T : DestroybleObject
    {
        // The vector points from the blast to the target and is also passed to Hit.
        var direction = targetPosition - position;
        if (direction.magnitude < ExplosionRange)
        {
            // Force is applied before the faction check, so same-side objects are still pushed
            // even though they take no damage.
            if (target.rigidbody != null)
            {
                target.rigidbody.AddExplosionForce(force, position, ExplosionRange);
            }
            if (damage > 0)
            {
                // Only Friend-on-Friend and Enemy-on-Enemy hits are skipped; any other pairing of
                // factions takes damage.
                if ((target.faction == DestroybleObject.Faction.Friend && faction == DestroybleObject.Faction.Friend) ||
                    (target.faction == DestroybleObject.Faction.Enemy && faction == DestroybleObject.Faction.Enemy))
                    return;
                // Damage falls linearly to zero at the range edge. At range 10 and distance 4,
                // damage 50 becomes 50 * (1 - 0.4) = 30. The hit point is the target's transform
                // position, even for objects measured by center.
                target.Hit(damage * (1 - direction.magnitude / ExplosionRange), target.transform.position, direction, sender, weaponType);
            }
        }
    }

    private void OnDestroy()
    {
        // Clearing the instance turns later Show calls into no-ops, though the static pools stay
        // referenced.
        instance = null;
    }

}
