/*
 * A damageable piece of a Building that holds its own share of the building's health, swaps its
 * normal model for a destroyed one when it dies, and brings down the parts and trees nested under
 * it. Each hit lowers this part's health and is then passed on to BaseBuilding, capped at what the
 * part had left, so the building's pool drains in step with its parts. Init is called by
 * Building.Init, which supplies the health share and the owning building.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingPart : MapActiveObject {
    public GameObject NormalObject;
    public GameObject DestroyedObject;
    public bool ForseFaction;
    public Faction ForsedFaction;
    public float HealthKoef = 1f;

    private List<BuildingPart> _childParts;

    [HideInInspector]
    public Building BaseBuilding;
    private List<Tree> _childTrees;
    private ShootingEnemy _shootingScript;

    public void Init(float health, Building baseBuilding) {
        MaxHealth = health;
        BaseBuilding = baseBuilding;

        if (DestroyedObject != null) {
            DestroyedObject.gameObject.SetActive(false);
        }
        if (NormalObject == null) {
            Debug.LogError(gameObject.name + ".BuildingPart: Missing NormalObject");
        }
        NormalObject.gameObject.SetActive(true);

        _childParts = Utils.GetListOf<BuildingPart>(transform, false);
        _childTrees = Utils.GetListOf<Tree>(transform, false);

        // Faction comes from the building unless ForseFaction overrides it. Colliders are
        // registered with the building after base.Init, so hits on this part also map to the
        // building.
        MyFaction = ForseFaction ? ForsedFaction : BaseBuilding.faction;
        Type = BaseBuilding.Type;
        base.Init();


        for (int i = 0; i < _colliders.Count; i++) {
            BaseBuilding.AddCollider(_colliders[i]);
        }
        for (int i = 0; i < _childTrees.Count; i++) {
            _childTrees[i].Init();
        }

        _shootingScript = GetComponent<ShootingEnemy>();
        if (_shootingScript != null) {
            _shootingScript.Init();
        }
    }

    public override void Hit(float damage, Vector3 point, Vector3 direction, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) {
        if (!isActive) {
            return;
        }

        // The cap is taken before base.Hit lowers _health: a part with 30 left, hit for 50, passes
        // 30 to the building. base.Hit runs first, so if it kills the part, this part is already
        // inactive when Building.Hit checks for surviving parts.
        float hitDamage = _health > damage ? damage : _health;
        base.Hit(damage, point, direction, sender, weaponType);
        BaseBuilding.Hit(hitDamage, point, direction, sender, weaponType);
    }

    protected override void Die(DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) {
        _active = false;
        NormalObject.SetActive(false);
        if (DestroyedObject != null) {
            DestroyedObject.SetActive(true);
        }

        for (int i = 0; i < _childParts.Count; i++) {
            _childParts[i].Hide(sender, weaponType);
        }
        for (int i = 0; i < _childTrees.Count; i++) {
            _childTrees[i].Hit(MaxHealth, _childTrees[i].transform.position, Vector3.zero, sender, weaponType);
        }

        ExplosionController.Show(DestroyExplosion, center, 0, faction, sender, weaponType);

        if (StopAnimations != null) {
            for (int i = 0; i < StopAnimations.Length; i++) {
                StopAnimations[i].Stop();
            }
        }

        // Only parts with a forced faction report their own destruction; the others are counted
        // through the building's own death.
        if (ForseFaction) {
            GameController.ObjectDestroyed(this, sender, weaponType);
        }

        Dordevel.SoundManager.Play("explosion_building", center);
    }

    public void Hide(DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) {
        if (isActive) {
            // The part's remaining health is credited to the building before it dies, so the
            // building's pool also drops for parts destroyed through a parent part.
            if (_health > 0) {
                BaseBuilding.Hit(_health, base.transform.position, Vector3.zero, sender, weaponType);
            }
            Die(sender, weaponType);
        }

        if (DestroyedObject != null) {
            DestroyedObject.SetActive(false);
        }
    }
}
