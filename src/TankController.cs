/*
 * Drives a tank's game-side behaviour: health, damage from collisions, flips and hazards, pickups,
 * and the smoke and fire effects that show damage. Init must run before use; it sets up the skin,
 * then TankPhysics and WeaponController in either player-UI mode (a FightUI and camera are given)
 * or targeting mode (null UI plus a targeting transform). Every damage path funnels into the
 * four-argument-plus-sound Hit, which refreshes the effects and raises OnHealthChange. Border
 * triggers share _returnFromBorder and _leaveBorder with the ReturnFromBorder coroutine and with
 * OnTriggerExit, which clears them only for the same border.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TankController : MapActiveObject
{
    public Transform CameraPosition;

    public Transform CameraRotatePoint;

    public ParticleSystem Smoke;

    public ParticleSystem Fire;

    /// <summary>
    /// Raised with the current health after each damage or heal; Init replaces it with a new
    /// instance, so earlier subscribers are dropped on every Init.
    /// </summary>
    public Event<float> OnHealthChange;

    /// <summary>
    /// Layer indices compared against collider.gameObject.layer in the trigger handlers.
    /// </summary>
    private const int _COLLECTABLEITEMLAYER = 17;

    private const int _WORLDBORDERLAYER = 18;

    private const int _WAYPOINTSLAYER = 13;

    private TankPhysics _physics;

    private WeaponController _weapons;

    /// <summary>
    /// True while touching WorldController.Ground; set by the collision callbacks and read by the
    /// flip check in FixedUpdate.
    /// </summary>
    private bool _grounded = false;

    private ParticleSystem.EmissionModule _smokeEmission;

    private ParticleSystem.MainModule _fireMainModule;

    /// <summary>
    /// Return-type border the tank is currently inside; the ReturnFromBorder loop runs while this
    /// is non-null.
    /// </summary>
    private WorldBorder _returnFromBorder;

    /// <summary>
    /// Leave-type border whose warning is showing, kept so that exiting a different border does not
    /// hide the warning.
    /// </summary>
    private WorldBorder _leaveBorder;

    private Coroutine _returnFromBorderCoroutine;

    private FightUI _fightUI;

    private TankSkinController _tankSkin;

    /// <summary>
    /// Seconds spent upside down; flip damage starts once this passes 1.5.
    /// </summary>
    private float _tankRevertTimer;

    private Transform _targettingTransform;

    /// <summary>
    /// Targeting-mode overload: stores the aim transform, then runs the main Init with no FightUI
    /// or camera, so the physics and weapons take their targeting-transform branches.
    /// </summary>
    public void Init(Transform targetingTransform, TankPhysics.GetMoveDirection moveControl, List<int> equipedCards)
    {
        _targettingTransform = targetingTransform;
        Init(null, moveControl, null, equipedCards);
    }

    /// <summary>
    /// MaxHealth is assigned before base.Init runs, scaled by the tank-health bonus, e.g. a bonus
    /// of 1.2 gives 1.2 times TANK_MAX_HEALTH. The method also resets per-life state (velocity,
    /// grounded flag, effects, border tracking, flip timer) so a tank object can be initialized
    /// again.
    /// </summary>
    public void Init(FightUI fightUi, TankPhysics.GetMoveDirection moveControl, TankCameraControll cameraControll, List<int> equipedCards)
    {
        MaxHealth = Constants.TANK_MAX_HEALTH * GameController.BonusManager.GetBonus(Bonus.BonusType.Tank_Health);
        base.Init();
        _fightUI = fightUi;
        _tankSkin = GetComponent<TankSkinController>();
        _tankSkin.Init(equipedCards);
        _physics = GetComponent<TankPhysics>();
        if (fightUi != null)
        {
            _physics.Init(moveControl, cameraControll, _tankSkin);
        }
        else
        {
            // No UI: physics aims using the stored targeting transform instead of a camera.
            _physics.Init(moveControl, _tankSkin, _targettingTransform);
        }
        _physics.Rigidbody.velocity = Vector3.zero;
        _weapons = GetComponent<WeaponController>();
        if (_fightUI == null)
        {
            _weapons.Init(_targettingTransform, this, _tankSkin);
        }
        else
        {
            _weapons.Init(fightUi, this, cameraControll, _tankSkin);
        }
        _grounded = false;
        Smoke.gameObject.SetActive(false);
        _smokeEmission = Smoke.emission;
        Fire.gameObject.SetActive(false);
        _fireMainModule = Fire.main;
        OnHealthChange = new Event<float>();
        _returnFromBorder = null;
        // A return-from-border loop left over from an earlier life is stopped here.
        if (_returnFromBorderCoroutine != null)
        {
            StopCoroutine(_returnFromBorderCoroutine);
        }
        _tankRevertTimer = 0f;
    }

    private void OnCollisionEnter(Collision collision)
    {

        if (collision.collider == WorldController.Ground)
        {
            _grounded = true;
            // Impact is the collision impulse scaled down by RAM_DAMAGE_KOEF; only the part above
            // FALL_DAMAGE_DAMPING hurts, e.g. 10 units above it costs the tank 3 health on
            // landing.
            float impact = collision.impulse.magnitude / Constants.RAM_DAMAGE_KOEF;
            if (impact > Constants.FALL_DAMAGE_DAMPING)
            {
                Hit((impact - Constants.FALL_DAMAGE_DAMPING) * 0.3f, collision.contacts[0].point, collision.impulse, string.Empty, this, Weapon.WeaponType.None);
            }
        }
        else
        {
            DestroybleObject dest = collision.gameObject.GetComponent<DestroybleObject>();
            if (dest != null)
            {
                float impact = collision.impulse.magnitude / Constants.RAM_DAMAGE_KOEF;
                bool destroyed = false;
                // Only non-friendly objects without their own rigidbody take ram damage.
                if (dest.faction != DestroybleObject.Faction.Friend && dest.rigidbody == null)
                {
                    // Destroyed means the object was active before the hit and inactive after it,
                    // so hitting an already-dead object does not count.
                    destroyed = dest.isActive;
                    
                    dest.Hit(impact, collision.contacts[0].point, collision.impulse * -1f, this, Weapon.WeaponType.Ram);

                    destroyed = destroyed && !dest.isActive;
                    if (destroyed)
                    {
                        // Breaking through pushes the tank back with 0.8 of the reversed impulse.
                        _physics.Rigidbody.AddForce(collision.impulse * -0.8f, ForceMode.Impulse);
                    }
                }
                if (impact > Constants.FALL_DAMAGE_DAMPING)
                {
                    // Self-damage from ramming is 0.2 of the excess impact, dropping to 0.08 when
                    // the rammed object was destroyed; the rammed object is passed as the sender.
                    Hit((impact - Constants.FALL_DAMAGE_DAMPING) * (destroyed == false ? 0.2f : 0.08f), collision.contacts[0].point, collision.impulse, string.Empty, dest, Weapon.WeaponType.Ram);
                }
            }
            else
            {
                float impact = collision.impulse.magnitude / Constants.RAM_DAMAGE_KOEF;
                if (impact > Constants.FALL_DAMAGE_DAMPING)
                {
                    Hit((impact - Constants.FALL_DAMAGE_DAMPING) * 0.3f, collision.contacts[0].point, collision.impulse, string.Empty);
                }
            }
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.collider == WorldController.Ground)
        {
            _grounded = false;
        }
    }

    private void FixedUpdate()
    {
        // Upside down (up vector points below horizontal) and either airborne or not rising counts
        // as flipped.
        if ((transform.up.y < 0f) && ((_grounded == false) || (rigidbody.velocity.y < 0.1f)))
        {
            if (Type == ObjectType.CurrentPlayer)
            {
                TankRecover.NeedHelp = true;
            }
            _tankRevertTimer += Time.fixedDeltaTime;
            if (_tankRevertTimer > 1.5f)
            {
                // Damage is per-second rate times step length, so it accrues smoothly once the 1.5
                // s grace period ends.
                Hit(Constants.FLIP_DAMAGE_PER_SECOND * Time.fixedDeltaTime, transform.position, Vector3.zero, string.Empty, this);
            }
        }
        else
        {
            // Nearly on its side and almost stopped: a torque about the world Z axis, signed by
            // which way the right vector tilts, pushes the tank back upright.
            if (transform.up.y < 0.15f && rigidbody.velocity.magnitude < 1)
            {
                rigidbody.AddTorque(0, 0, 1000 * Mathf.Sign(transform.right.y));
            }
            _tankRevertTimer = 0f;
        }
    }

    /// <summary>
    /// Inactive tanks ignore damage. Passing an empty hitSound plays nothing; the override below
    /// supplies the default sound.
    /// </summary>
    public void Hit(float damage, Vector3 point, Vector3 direction, string hitSound, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        if (!isActive)
        {
            return;
        }
        // During the tutorial ordinary damage is rescaled to damage times 0.1 times health, e.g.
        // 50 damage at health 0.8 becomes 4; kill-level hits of 10000 or more, such as the 1000000
        // used by death borders, pass through unscaled.
        if (PolygonTutorial.isActive && damage < 10000f)
        {
            base.Hit(damage * 0.1f * health, point, direction, sender, weaponType);
        }
        else
        {
            base.Hit(damage, point, direction, sender, weaponType);
        }
        if (_fightUI != null)
        {
            _fightUI.HitWarning.ShowHitByDirection(direction.normalized);
        }
        if (hitSound != string.Empty)
        {
            Dordevel.SoundManager.Play(hitSound, point);
        }
        // Health is clamped at zero and the destroy explosion is shown at the tank's center,
        // crediting the sender and weapon type.
        if (_health <= 0f)
        {
            _health = 0f;
            ExplosionController.Show(DestroyExplosion, center, 0f, faction, sender, weaponType);
        }
        CheckSmoke();
        if (OnHealthChange != null)
        {
            OnHealthChange.Invoke(health);
        }
    }

    /// <summary>
    /// Routes base-class hits through the tank version with the "tank_damage" sound.
    /// </summary>
    public override void Hit(float damage, Vector3 point, Vector3 direction, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        Hit(damage, point, direction, "tank_damage", sender, weaponType);
    }

    /// <summary>
    /// Smoke appears below 0.65 health and thickens as health falls: rate is 30 minus 13 times
    /// health, e.g. 23.5 at 0.5. Fire appears below 0.3 and grows: start size is 3 minus health
    /// divided by 0.1, e.g. 1 at 0.2 and 2 at 0.1. Objects are toggled only when their state
    /// changes.
    /// </summary>
    private void CheckSmoke()
    {
        if (health < 0.65f)
        {
            if (!Smoke.gameObject.activeSelf)
            {
                Smoke.gameObject.SetActive(true);
            }
            _smokeEmission.rateOverTime = 30 - health * 13f;
        }
        else
        {
            if (Smoke.gameObject.activeSelf)
            {
                Smoke.gameObject.SetActive(false);
            }
        }
        if (health < 0.3f)
        {
            if (!Fire.gameObject.activeSelf)
            {
                Fire.gameObject.SetActive(true);
            }
            _fireMainModule.startSize = 3f - health / 0.1f;
        }
        else
        {
            if (Fire.gameObject.activeSelf)
            {
                Fire.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Inactive tanks do not collect items or react to borders.
    /// </summary>
    protected override void OnTriggerEnter(Collider collider)
    {
        if (!isActive)
        {
            return;
        }
        if (collider.gameObject.layer == _COLLECTABLEITEMLAYER)
        {
            CollectableItem item = collider.GetComponent<CollectableItem>();
            if (item != null)
            {
                switch (item.Type)
                {
                    case CollectableItem.CollectableType.Health:
                        // Healing is capped at MaxHealth, then effects and listeners are refreshed
                        // the same way as after damage.
                        _health += item.Value;
                        if (_health > MaxHealth)
                        {
                            _health = MaxHealth;
                        }
                        CheckSmoke();
                        if (OnHealthChange != null)
                        {
                            OnHealthChange.Invoke(health);
                        }
                        if (Type == ObjectType.CurrentPlayer)
                        {
                            PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.CollectHealth, 1f);
                        }
                        break;
                    case CollectableItem.CollectableType.Money:
                        GameController.GameStatsCounter.Add(GameStatsCounter.StatType.MoneyGain, item.Value);
                        if (Type == ObjectType.CurrentPlayer)
                        {
                            PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.CollectCoin, 1f);
                        }
                        break;
                }
                // Every recognised pickup is hidden after use, whatever its type.
                item.Hide();
            }
        }
        else if (collider.gameObject.layer == _WORLDBORDERLAYER)
        {
            WorldBorder border = collider.GetComponent<WorldBorder>();
            if (border != null)
            {
                switch (border.Type)
                {
                    case WorldBorder.BorderType.Death:
                        Hit(1000000f, transform.position, Vector3.zero, string.Empty);
                        break;
                    case WorldBorder.BorderType.Return:
                        // Re-entering restarts the loop so only one ReturnFromBorder coroutine
                        // runs at a time.
                        _returnFromBorder = border;
                        if (_returnFromBorderCoroutine != null)
                        {
                            StopCoroutine(_returnFromBorderCoroutine);
                        }
                        _returnFromBorderCoroutine = StartCoroutine("ReturnFromBorder");
                        break;
                    case WorldBorder.BorderType.Leave:
                        _leaveBorder = border;
                        if (_fightUI != null)
                        {
                            // Without a FightUI no warning is shown, so leaving the zone never
                            // kills a tank in targeting mode; with one, the tank dies if the 10
                            // second warning finishes.
                            _fightUI.WarningMessage.Show(Localizator.s("leavingTheZone"), 10f, () =>
                            {
                                Hit(1000000f, transform.position, Vector3.zero, string.Empty);
                            });
                        }
                        break;
                }
            }
        }

        // Checked separately from the chain above, so a waypoint is reported regardless of the
        // other layers.
        if (collider.gameObject.layer == _WAYPOINTSLAYER)
        {
            GameController.ObjectInWaypoint(this, collider, true);
        }
    }

    /// <summary>
    /// Border exits are handled here only; every other layer is passed on to the base class.
    /// </summary>
    protected override void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.layer == _WORLDBORDERLAYER)
        {
            WorldBorder border = collider.GetComponent<WorldBorder>();
            if (border != null)
            {
                switch (border.Type)
                {
                    case WorldBorder.BorderType.Return:
                        if (border == _returnFromBorder)
                        {
                            _returnFromBorder = null;
                        }
                        break;
                    case WorldBorder.BorderType.Leave:
                        if (border == _leaveBorder)
                        {
                            _leaveBorder = null;
                            if (_fightUI != null)
                            {
                                _fightUI.WarningMessage.Hide();
                            }
                        }
                        break;
                }
            }
        }
        else
        {
            base.OnTriggerExit(collider);
        }
    }

    /// <summary>
    /// Each second, steers the tank toward the border's return point for 2 s, so automatic steering
    /// stays on without gaps until OnTriggerExit clears _returnFromBorder.
    /// </summary>
    IEnumerator ReturnFromBorder()
    {
        WaitForSeconds delay = new WaitForSeconds(1f);
        while (_returnFromBorder != null)
        {
            _physics.MoveToPoint(2f, _returnFromBorder.ReturnPoint);
            yield return delay;
        }
    }
}
