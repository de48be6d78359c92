/*
 * Shows the base explosion and keeps the damage, faction, sender and weapon type. After
 * StrikeDelay seconds it launches a square grid of mortar bullets from high above onto a grid
 * around its own position.
 */
using UnityEngine;

public class AirstrikeMaker : Explosion
{
    public float StrikeDelay = 3;
    public int MissileCount = 4;
    public float StartDistance = 10;
    public float TargetDistance = 5;

    private DestroybleObject.Faction _faction;
    private float _damage;
    private DestroybleObject _sender;
    private Weapon.WeaponType _weaponType; 
    
    public override void Show(Vector3 position, float damage, DestroybleObject.Faction faction, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        base.Show(position, damage, faction, sender, weaponType);
        _faction = faction;
        _damage = damage;
        _sender = sender;
        _weaponType = weaponType;
        // Called by name, so StartStrike must keep that name. The grid is centred where the object
        // is when the delay ends, not where it was shown.
        Invoke("StartStrike", StrikeDelay);
    }

    private void StartStrike()
    {
        var targetPos = transform.position;
        // Centres the grid. For MissileCount 4 this is 1.5, so column i % 4 maps to offsets 1.5,
        // 0.5, -0.5 and -1.5 times the spacing.
        var separator = (MissileCount - 1) / 2.0f;
        targetPos.y += 600;
        var missileAm = MissileCount * MissileCount;
        for (int i = 0; i < missileAm; i++)
        {
            // The height term i % 2 + 2 * (row % 2) cycles through 0 to 3, so neighbouring
            // missiles start at different altitudes.
            var startPos = targetPos + new Vector3((separator - i % MissileCount + Random.Range(-0.5f, 0.5f)) * StartDistance, (i % 2 + i / MissileCount % 2 * 2) * StartDistance * 2, (separator - i / MissileCount) * StartDistance);
            var targtPos = transform.position + new Vector3((separator - i % MissileCount ) * TargetDistance, (i % 2 + i / MissileCount % 2 * 2) * TargetDistance, (separator - i / MissileCount) * TargetDistance);
            startPos += new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f)) * StartDistance;
            targtPos += new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f)) * TargetDistance;
            BulletController.Launch(BulletController.BulletsType.MortarBullet, startPos, targtPos, _damage, _faction, 200, _sender, _weaponType);
        }
    }
}
