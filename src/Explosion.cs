/*
 * Places the effect at a point, applies scaled force and damage through ExplosionController, plays
 * its sounds, then deactivates itself after HideDelay seconds, meanwhile optionally tracking a
 * transform each physics step.
 */
using UnityEngine;
using Dordevel;
using Debug = System.Diagnostics.Debug;


public class Explosion : MonoBehaviour
{
    public SoundName[] SoundName;
    public float ExplosionForce;
    public float ExplosionDamage;

    private Transform _followTarget;

    public float HideDelay = 2.0f;

    public virtual void Show(Vector3 position, float damage, DestroybleObject.Faction faction, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        transform.position = position;
        // Cleared so a reused instance stops following an earlier target.
        _followTarget = null;
        if (ExplosionForce > 0)
        {
            // Both values scale by damage, so damage 10 with force 2 and damage factor 3 gives 20
            // and 30; the call is skipped entirely when ExplosionForce is not positive.
            ExplosionController.MakeExplosion(position, damage * ExplosionForce,damage * ExplosionDamage, faction, sender, weaponType);
        }
        
        
        SoundManager.Play(SoundName,position);
        gameObject.SetActive(true);
        Invoke("Hide", HideDelay);
    }


    public virtual void Show(Transform target, float damage, DestroybleObject.Faction faction, bool follow = false, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        Show(target.position,  damage, faction, sender, weaponType);
        if (follow)
        {
            // Set after the point overload, because that overload clears it.
            _followTarget = target;
        }

    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    private void FixedUpdate()
    {
        if (_followTarget != null)
        {
            transform.position = _followTarget.position;
        }
    }
}
