/*
 * Models a destructible building as the sum of its BuildingPart children. Init splits MaxHealth
 * among the parts by HealthKoef and links each part back to this building. Parts take hits first
 * and forward the damage they absorbed here. The building dies only once no part is still active,
 * and it hits its child trees as it goes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Building : MapActiveObject {
    private List<BuildingPart> _buildingParts;
    private List<Tree> _childTrees;
    private ShootingEnemy _shootingScript;

    public override void Init() {
        _buildingParts = Utils.GetListOf<BuildingPart>(transform);
        _childTrees = Utils.GetListOf<Tree>(transform, false);
        _shootingScript = GetComponent<ShootingEnemy>();
        if (_shootingScript != null) {
            _shootingScript.Init();
        }

        float totalHealthKoef = 0;
        for (int i = 0; i < _buildingParts.Count; i++) {
            totalHealthKoef += _buildingParts[i].HealthKoef;
        }
        for (int i = 0; i < _buildingParts.Count; i++) {
            // Each part's share is proportional to its HealthKoef: with MaxHealth 400 and koefs 1,
            // 1 and 2, the parts get 100, 100 and 200.
            _buildingParts[i].Init(_buildingParts[i].HealthKoef / totalHealthKoef * MaxHealth, this);
        }

        for (int i = 0; i < _childTrees.Count; i++) {
            _childTrees[i].Init();
        }

        base.Init();
    }

    public override void Hide() {
        base.Hide();

        for (int i = 0; i < _buildingParts.Count; i++) {
            _buildingParts[i].Hide();
        }
    }

    public override void Hit(float damage, Vector3 point, Vector3 direction, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) {
        if (!isActive) {
            return;
        }

        // _health is only tracked here; death is decided by the parts loop below, not by health
        // reaching zero.
        _health -= damage;

        bool destroyAll = true;
        for (int i = 0; i < _buildingParts.Count; i++) {
            if (_buildingParts[i].isActive) {
                destroyAll = false;
                break;
            }
        }

        if (destroyAll) {
            for (int i = 0; i < _childTrees.Count; i++) {
                _childTrees[i].Hit(MaxHealth, _childTrees[i].transform.position, Vector3.zero, sender, weaponType);
            }
            Die(sender, weaponType);
        }
    }
}
