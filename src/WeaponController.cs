/*
 * Fires a tank's equipped weapons and runs its special action, keyed by weapon place. Init builds
 * the per-place weapon table from the skin's equipped weapon cards and caches bonus-scaled speed,
 * damage and reload values, so it must run before any shot or action call. Each shot launches
 * bullets through BulletController from that place's fire point, restarts the place's countdown in
 * _currentDelay, shows the muzzle effect and plays the sound. FixedUpdate counts every countdown
 * down once per physics step.
 */
using UnityEngine;
using System.Collections.Generic;
using Dordevel;
using DG.Tweening;

	public class WeaponController : MonoBehaviour
    {
        /// <summary>
        /// Holds one entry per weapon place; a place with no equipped weapon maps to null, which
        /// every shot method checks first.
        /// </summary>
        public Dictionary<Weapon.WeaponPlace, Weapon> CurrentWeapons { get; private set; }
        public Sprite CameraCursor;
        private TankSkinController _tankSkin;
        private DestroybleObject _machine;

        /// <summary>
        /// _shotDelay is each place's full reload time and _currentDelay the time left; a place can
        /// fire only when its _currentDelay is zero or below.
        /// </summary>
        private Dictionary<Weapon.WeaponPlace, float> _shotDelay;
        private Dictionary<Weapon.WeaponPlace, float> _currentDelay;
        /// <summary>
        /// One muzzle effect per place, kept inactive until a shot moves it and enables it; only
        /// places with an equipped weapon get a key here.
        /// </summary>
        private Dictionary<Weapon.WeaponPlace, GameObject> _shootEffect;
        private Dictionary<Weapon.WeaponPlace, float> _weaponBulletSpeed;
        private Dictionary<Weapon.WeaponPlace, float> _weaponDamage;
        private FightUI _fightUi;
        private Rigidbody _machineRigidbody;
        private TankCameraControll _cameraControll;
        private Tween _actionTween;
        private Transform _targetingTransform;
        private bool _initialized;

        /// <summary>
        /// Returns the share of the reload still left, e.g. 0.5 s left of a 2 s reload gives 0.25.
        /// FixedUpdate keeps subtracting past zero, so a ready weapon gives zero or a negative
        /// value.
        /// </summary>
        public float ShotDelay(Weapon.WeaponPlace place)
        {
            
            return _currentDelay[place] / _shotDelay[place];
        }

        private bool _binocularsZoomed;

        /// <summary>
        /// Setup without a fight UI or camera; when there is no fight UI, ShotSpecial uses the
        /// stored targeting transform to find an auto target.
        /// </summary>
        public void Init(Transform targetingTransform, DestroybleObject machine, TankSkinController tankSkin)
        {
            _targetingTransform = targetingTransform;
            Init(null, machine, null, tankSkin);
        }

        public void Init(FightUI fightUi, DestroybleObject machine, TankCameraControll cameraControl, TankSkinController tankSkin)
        {
            _fightUi = fightUi;
            _machine = machine;
            _tankSkin = tankSkin;

            _machineRigidbody = _machine.rigidbody;
            _cameraControll = cameraControl;

            CurrentWeapons = new Dictionary<Weapon.WeaponPlace, Weapon>();
            // Keys are made by casting 0..count-1 to WeaponPlace, so this loop and the later index
            // loops rely on the enum values running consecutively from zero.
            for (var i = 0; i < Weapon.WeaponPlace.GetValues(typeof (Weapon.WeaponPlace)).Length; i++)
            {
                CurrentWeapons.Add((Weapon.WeaponPlace) i, null);
            }
            // Only weapon cards fill a place; if two equipped cards name weapons for the same
            // place, the later card wins.
            for (var i = 0; i < _tankSkin.EquipedCards.Count; i++)
            {
                var card = CardList.Cards[_tankSkin.EquipedCards[i]];
                if (card.Type == Card.CardType.Weapon)
                {
                    CurrentWeapons[WeaponList.Items[card.WeaponType].Place] = WeaponList.Items[card.WeaponType];
                }
            }

            if (_fightUi != null)
            {
	            // Both cursors share this green, partly transparent tint. A cursor is set only
	            // when the skin has a model for that place and a weapon is equipped there.
	            Color weaponColor = new Color(0.2f, 1, 0, 0.772f);
	            if (
		            _tankSkin.WeaponObject[Weapon.WeaponPlace.Machinegun] != null &&
		            CurrentWeapons[Weapon.WeaponPlace.Machinegun] != null)
		            _fightUi.SetWeaponCursor(_tankSkin.WeaponObject[Weapon.WeaponPlace.Machinegun].FirePoint,
			            CurrentWeapons[Weapon.WeaponPlace.Machinegun].CursorIcon, weaponColor);

	            if (_tankSkin.WeaponObject[Weapon.WeaponPlace.SpecialGun] != null &&
	                CurrentWeapons[Weapon.WeaponPlace.SpecialGun] != null)
		            _fightUi.SetWeaponCursor(_tankSkin.WeaponObject[Weapon.WeaponPlace.SpecialGun].FirePoint,
			            CurrentWeapons[Weapon.WeaponPlace.SpecialGun].CursorIcon, weaponColor);
            }
            _shotDelay = new Dictionary<Weapon.WeaponPlace, float>();
            _currentDelay = new Dictionary<Weapon.WeaponPlace, float>();
            _shootEffect = new Dictionary<Weapon.WeaponPlace, GameObject>();
            _weaponBulletSpeed = new Dictionary<Weapon.WeaponPlace, float>();
            _weaponDamage = new Dictionary<Weapon.WeaponPlace, float>();
            // Auto-targeting is switched back on here, then switched off again below if any
            // equipped weapon asks for it to be disabled.
            if (_cameraControll != null)
                _cameraControll.AutoTargetDisable = false;
            // Empty places keep zero speed, damage and delay. A filled place takes the weapon's
            // base value times the bonus for that place, e.g. a 2 s reload with a 0.8 bonus
            // becomes 1.6 s.
            for (var i = 0; i < CurrentWeapons.Count; i++)
            {
                _weaponBulletSpeed.Add((Weapon.WeaponPlace) i, 0);
                _weaponDamage.Add((Weapon.WeaponPlace) i, 0);
                _shotDelay.Add((Weapon.WeaponPlace) i, 0);
                _currentDelay.Add((Weapon.WeaponPlace) i, 0); 
                if (CurrentWeapons[(Weapon.WeaponPlace)i] != null)
                {
                    _weaponBulletSpeed[(Weapon.WeaponPlace) i] = CurrentWeapons[(Weapon.WeaponPlace) i].BaseSpeed *
                                                                 GameController.BonusManager.GetBonus(
                                                                     Bonus.BonusType.Weapon_BulletSpeed,
                                                                     (Weapon.WeaponPlace) i);
                    _weaponDamage[(Weapon.WeaponPlace) i] = CurrentWeapons[(Weapon.WeaponPlace) i].BaseDamage *
                                                            GameController.BonusManager.GetBonus(
                                                                Bonus.BonusType.Weapon_Damage,
                                                                (Weapon.WeaponPlace) i);
                    _shotDelay[(Weapon.WeaponPlace)i] = CurrentWeapons[(Weapon.WeaponPlace) i].ReloadSpeed *
                                                               GameController.BonusManager.GetBonus(
                                                                   Bonus.BonusType.Weapon_Reload,
                                                                   (Weapon.WeaponPlace) i);
                    if (CurrentWeapons[(Weapon.WeaponPlace) i].AutoTargetDisable &&
                        _cameraControll != null)
                    {
                        _cameraControll.AutoTargetDisable = true;
                    }
                    if (CurrentWeapons[(Weapon.WeaponPlace) i].ShootEffect != null)
                    {
                        // The effect is instantiated once here and reused for every shot from this
                        // place.
                        _shootEffect.Add((Weapon.WeaponPlace) i,
                            Instantiate(CurrentWeapons[(Weapon.WeaponPlace) i].ShootEffect));
                        _shootEffect[(Weapon.WeaponPlace) i].SetActive(false);
                    }
                    else
                    {
                        _shootEffect.Add((Weapon.WeaponPlace) i, null);
                    }
                }
            }
            _binocularsZoomed = false;
            // FixedUpdate counts delays down only after this flag is set.
            _initialized = true;
        }

        public void ShotMachinegun()
        {
            // Does nothing while reloading, when no machine gun is equipped, or when the machine
            // is inactive.
            if (_currentDelay[Weapon.WeaponPlace.Machinegun] > 0 || CurrentWeapons[Weapon.WeaponPlace.Machinegun] == null ||
                !_machine.isActive)
                return;
            var firePoint = _tankSkin.WeaponObject[Weapon.WeaponPlace.Machinegun].FirePoint;
            var weaponType = CurrentWeapons[Weapon.WeaponPlace.Machinegun].Type;
            switch (weaponType)
            {
                case Weapon.WeaponType.Shotgun:
                    // Nine pellets, one per cell of a 3x3 grid in the fire point's right/up plane.
                    var pelletGrid = new Vector2[]
                    {
                        new Vector2(0, 0), //center
                        new Vector2(1, 0), //center right
                        new Vector2(-1, 0), //center left
                        new Vector2(0, 1), //mid up
                        new Vector2(1, 1), //mid up right
                        new Vector2(-1, 1), //mid up left
                        new Vector2(0, -1), //mid down
                        new Vector2(1, -1), //mid down right
                        new Vector2(-1, -1) //mid down left
                    };

                    // Edge pellets start one step ahead along forward and corner pellets two steps
                    // ahead; a step is 1.3 times the bullet speed multiplied by the physics time
                    // step.
                    var forwardStep = _weaponBulletSpeed[Weapon.WeaponPlace.Machinegun] * Time.fixedDeltaTime*1.3f;
                    
                    for (var i = 0; i < pelletGrid.Length; i++)
                    {
                        // Cells sit 0.2 apart and the grid is centred 0.2 above the fire point,
                        // e.g. cell (1, -1) starts 0.2 to the right at the fire point's own
                        // height.
                        var pos = pelletGrid[i].x*firePoint.right + (pelletGrid[i].y + 1)*firePoint.up;
                        pos *= 0.2f;
                        pos += firePoint.position;
                        float x, y;
                        // The centre pellet may scatter anywhere in the square from -1 to 1 on
                        // both axes.
                        if (pelletGrid[i].x == 0 && pelletGrid[i].y == 0)
                        {
                            x = Random.Range(-1.0f, 1.0f);
                            y = Random.Range(-1.0f, 1.0f);
                        }
                        else if (pelletGrid[i].x == 0)
                        {
                            // Edge pellets such as (0, 1) aim into the wedge where the grid axis
                            // dominates and keeps the cell's sign, so each edge pellet covers its
                            // own sector.
                            x = Random.Range(-1.0f, 1.0f);
                            //restrict line case y cannot be lesser than x
                            y = Random.Range(Mathf.Abs(x), 1.0f)*Mathf.Sign(pelletGrid[i].y);
                            pos += firePoint.forward*forwardStep;
                        }
                        else if (pelletGrid[i].y == 0)
                        {
                            y = Random.Range(-1.0f, 1.0f);
                            //restrict line case x cannot be lesser than y
                            x = Random.Range(Mathf.Abs(y), 1.0f)*Mathf.Sign(pelletGrid[i].x);
                            pos += firePoint.forward*forwardStep;
                        }
                        else
                        {
                            // Corner pellets scatter only into their own quadrant, e.g. cell (1,
                            // -1) draws x from 0 to 1 and y from -1 to 0.
                            x = Random.Range(pelletGrid[i].x != 1 ? -1.0f : 0.0f, pelletGrid[i].x != -1 ? 1.0f : 0.0f);
                            y = Random.Range(pelletGrid[i].y != 1 ? -1.0f : 0.0f, pelletGrid[i].y != -1 ? 1.0f : 0.0f);
                            pos += firePoint.forward*forwardStep*2;
                        }


                        // The aim point is one unit ahead of the spawn point, pushed sideways by
                        // the random x and y scaled by SHOTGUN_SCATTER.
                        var offset = x*Constants.SHOTGUN_SCATTER*firePoint.right + y*Constants.SHOTGUN_SCATTER*firePoint.up;
                        BulletController.Launch(CurrentWeapons[Weapon.WeaponPlace.Machinegun].BulletsType, pos,
                            pos + firePoint.forward + offset, _weaponDamage[Weapon.WeaponPlace.Machinegun],
                            _machine.faction, _weaponBulletSpeed[Weapon.WeaponPlace.Machinegun], _machine, CurrentWeapons[Weapon.WeaponPlace.Machinegun].Type);
                    }
                    break;
                case Weapon.WeaponType.Laser:
                    // While the previous laser bullet is still active it is launched again from
                    // the fire point instead of spawning another. That call passes null and
                    // WeaponType.None where a fresh launch passes the machine and the weapon type.
                    if (_activeBullet != null && _activeBullet.isActive)
                    {
                        _activeBullet.Launch(firePoint.position,
                            firePoint.position + firePoint.forward, _weaponDamage[Weapon.WeaponPlace.Machinegun],
                            _machine.faction, _weaponBulletSpeed[Weapon.WeaponPlace.Machinegun], null, Weapon.WeaponType.None);
                    }
                    else
                    {
                        _activeBullet = BulletController.Launch(CurrentWeapons[Weapon.WeaponPlace.Machinegun].BulletsType,
                            firePoint.position,
                            firePoint.position + firePoint.forward, _weaponDamage[Weapon.WeaponPlace.Machinegun],
                            _machine.faction, _weaponBulletSpeed[Weapon.WeaponPlace.Machinegun], _machine,
                            CurrentWeapons[Weapon.WeaponPlace.Machinegun].Type);
                    }
                    break;
                default:
                    
                    BulletController.Launch(CurrentWeapons[Weapon.WeaponPlace.Machinegun].BulletsType, firePoint.position,
                        firePoint.position +
                        firePoint.forward, _weaponDamage[Weapon.WeaponPlace.Machinegun],
                        _machine.faction, _weaponBulletSpeed[Weapon.WeaponPlace.Machinegun], _machine, CurrentWeapons[Weapon.WeaponPlace.Machinegun].Type);
                    break;
            }


            // Every branch restarts the reload here, so the shotgun's nine pellets count as a
            // single shot.
            _currentDelay[Weapon.WeaponPlace.Machinegun] = _shotDelay[Weapon.WeaponPlace.Machinegun];
            ShootEffect(Weapon.WeaponPlace.Machinegun, firePoint);
            SoundManager.Play(CurrentWeapons[Weapon.WeaponPlace.Machinegun].ShootSounds, firePoint.position, false);
        }

        /// <summary>
        /// The laser bullet is kept between calls so that later calls can reuse it while it stays
        /// active.
        /// </summary>
        private BulletBase _activeBullet;

        public void ShotSpecial()
        {
            if (_currentDelay[Weapon.WeaponPlace.SpecialGun] > 0 || CurrentWeapons[Weapon.WeaponPlace.SpecialGun] == null ||
                !_machine.isActive)
                return;

            var firePoint = _tankSkin.WeaponObject[Weapon.WeaponPlace.SpecialGun].FirePoint;
            // Auto-targeting weapons aim at the fight UI's current player target or, without a
            // fight UI, at whatever the targeting transform finds for this faction. With no target
            // they fire straight ahead, like other special guns.
            if (CurrentWeapons[Weapon.WeaponPlace.SpecialGun].Autotarget)
            {
                MapActiveObject target = null;
                if (_fightUi != null)
                {
                    target = _fightUi.AutoTargetController.PlayerCurrentTarget;
                }
                else
                {
                    target = AutoTargetController.CheckTargetByTransform(_targetingTransform, _machine.faction);
                }
                if (target != null)
                {
                    
                    BulletController.Launch(CurrentWeapons[Weapon.WeaponPlace.SpecialGun].BulletsType, firePoint.position, target,
                        _weaponDamage[Weapon.WeaponPlace.SpecialGun],
                        _machine.faction, _weaponBulletSpeed[Weapon.WeaponPlace.SpecialGun], _machine, CurrentWeapons[Weapon.WeaponPlace.SpecialGun].Type);
                }
                else
                {
                    BulletController.Launch(CurrentWeapons[Weapon.WeaponPlace.SpecialGun].BulletsType, firePoint.position, firePoint.position + firePoint.forward,
                        _weaponDamage[Weapon.WeaponPlace.SpecialGun],
                        _machine.faction, _weaponBulletSpeed[Weapon.WeaponPlace.SpecialGun], _machine, CurrentWeapons[Weapon.WeaponPlace.SpecialGun].Type);
                }
            }
            else
            {
                BulletController.Launch(CurrentWeapons[Weapon.WeaponPlace.SpecialGun].BulletsType, firePoint.position, firePoint.position + firePoint.forward,
                    _weaponDamage[Weapon.WeaponPlace.SpecialGun],
                    _machine.faction, _weaponBulletSpeed[Weapon.WeaponPlace.SpecialGun], _machine, CurrentWeapons[Weapon.WeaponPlace.SpecialGun].Type);
            }

            _currentDelay[Weapon.WeaponPlace.SpecialGun] = _shotDelay[Weapon.WeaponPlace.SpecialGun];
            ShootEffect(Weapon.WeaponPlace.SpecialGun, firePoint);
            // Only the special gun applies recoil to the hull.
            AfterShot(firePoint, CurrentWeapons[Weapon.WeaponPlace.SpecialGun]);
            SoundManager.Play(CurrentWeapons[Weapon.WeaponPlace.SpecialGun].ShootSounds, firePoint.position, false);

        }

        public void SpecialAction()
        {
            if (_currentDelay[Weapon.WeaponPlace.Action] > 0 || CurrentWeapons[Weapon.WeaponPlace.Action] == null ||
                !_machine.isActive)
                return;

            // A running zoom tween is stopped before any action type runs, so two zoom tweens
            // never drive CameraZoom at once.
            if (_actionTween != null)
                _actionTween.Kill();
            Weapon.WeaponType weaponType = CurrentWeapons[Weapon.WeaponPlace.Action].Type;

            switch (weaponType)
            {
                // The Action place's damage value is used as the zoomed-in camera zoom; each press
                // switches between that value and 1 over one second.
                case Weapon.WeaponType.Binoculars:
                    if (_cameraControll == null)
                        break;
                    if (_binocularsZoomed)
                    {
                        _actionTween = DOTween.To(() => _cameraControll.CameraZoom, x => _cameraControll.CameraZoom = x,
                            1.0f, 1);
                    }
                    else
                    {
                        _actionTween = DOTween.To(() => _cameraControll.CameraZoom, x => _cameraControll.CameraZoom = x,
                             _weaponDamage[Weapon.WeaponPlace.Action], 1);
                        
                    }

                    // After the switch, zooming in blocks the next press for 0.25 s and zooming
                    // out for 0.5 s. Without a camera the case exits early, sets no delay, and
                    // only the sound plays.
                    _binocularsZoomed = !_binocularsZoomed;
                    _currentDelay[Weapon.WeaponPlace.Action] = !_binocularsZoomed ? 0.5f : 0.25f;
                    break;
                case Weapon.WeaponType.EMS:
                    // For EMS, centred on this controller's position, the bullet-speed value is
                    // the radius and the damage value is the power-off duration.
                    CheckPowerOff(transform.position, _weaponBulletSpeed[Weapon.WeaponPlace.Action],
                        _weaponDamage[Weapon.WeaponPlace.Action], _machine.faction);
                    ShootEffect(Weapon.WeaponPlace.Action, transform);
                    _currentDelay[Weapon.WeaponPlace.Action] = _shotDelay[Weapon.WeaponPlace.Action];
                    break;
                case Weapon.WeaponType.ForceField:
                // Without a spawned force-field effect nothing happens and no reload starts,
                // though the sound below still plays.
                if (_shootEffect[Weapon.WeaponPlace.Action] != null)
                {
                    _shootEffect[Weapon.WeaponPlace.Action].gameObject.SetActive(false);
                    // The force field is given the damage value and scaled evenly on all three
                    // axes by the bullet-speed value, anchored to this controller's transform.
                    _shootEffect[Weapon.WeaponPlace.Action].GetComponent<ForceField>().Show(transform,
                        _weaponDamage[Weapon.WeaponPlace.Action],
                        new Vector3(_weaponBulletSpeed[Weapon.WeaponPlace.Action],
                            _weaponBulletSpeed[Weapon.WeaponPlace.Action],
                            _weaponBulletSpeed[Weapon.WeaponPlace.Action]));
                    _currentDelay[Weapon.WeaponPlace.Action] = _shotDelay[Weapon.WeaponPlace.Action];
                }
                break;
                case Weapon.WeaponType.AirStrike:
                // Air strikes fire from the machine gun model if the skin has one, otherwise from
                // the special gun, and that gun must also have finished reloading.
                var place = _tankSkin.WeaponObject[Weapon.WeaponPlace.Machinegun] != null
                    ? Weapon.WeaponPlace.Machinegun
                    : Weapon.WeaponPlace.SpecialGun;
                    // Returning here instead of breaking also skips the sound at the end.
                    if (_currentDelay[place] > 0) return;
                    var firePoint = _tankSkin.WeaponObject[place].FirePoint;
                BulletController.Launch(CurrentWeapons[Weapon.WeaponPlace.Action].BulletsType, firePoint.position, firePoint.position + firePoint.forward,
                    _weaponDamage[Weapon.WeaponPlace.Action],
                    _machine.faction, _weaponBulletSpeed[Weapon.WeaponPlace.Action], _machine, CurrentWeapons[Weapon.WeaponPlace.Action].Type);
                _currentDelay[Weapon.WeaponPlace.Action] = _shotDelay[Weapon.WeaponPlace.Action];
                // Both the action and the borrowed gun start reloading, so that gun can't fire
                // until its own delay runs out.
                _currentDelay[place] = _shotDelay[place];
                    
                    break;
                case Weapon.WeaponType.RadarImpulse:
                // Each active object in the mission's main and secondary target groups gets a
                // radar-impulse explosion carrying the damage value and this machine's faction.
                for (var i = 0; i < GameController.instance.WorldMissionController.Targets.Length; i++)
                {
                    for (var j = 0; j < GameController.instance.WorldMissionController.Targets[i].Target.Length; j++)
                    {
                        if (GameController.instance.WorldMissionController.Targets[i].Target[j].isActive)
                            ExplosionController.Show(ExplosionController.ExplosionType.RadarImpulse, GameController.instance.WorldMissionController.Targets[i].Target[j].transform,
                                _weaponDamage[Weapon.WeaponPlace.Action],
                                _machine.faction, false);
                    }
                    
                }
                for (var i = 0; i < GameController.instance.WorldMissionController.SecondaryTargets.Length; i++)
                {
                    for (var j = 0; j < GameController.instance.WorldMissionController.SecondaryTargets[i].Target.Length; j++)
                    {
                        if (GameController.instance.WorldMissionController.SecondaryTargets[i].Target[j].isActive)
                            ExplosionController.Show(ExplosionController.ExplosionType.RadarImpulse, GameController.instance.WorldMissionController.SecondaryTargets[i].Target[j].transform,
                                _weaponDamage[Weapon.WeaponPlace.Action],
                                _machine.faction, false);
                    }

                }
                _currentDelay[Weapon.WeaponPlace.Action] = _shotDelay[Weapon.WeaponPlace.Action];
                    break;
            }

            // Played for every action that reaches here, including types with no case above and a
            // binoculars press that exited early.
            SoundManager.Play(CurrentWeapons[Weapon.WeaponPlace.Action].ShootSounds, _machineRigidbody.transform.position, false);
        }


        /// <summary>
        /// Applies the power-off to every building, vehicle and the player machine in range; it is
        /// static and reads no controller state.
        /// </summary>
        public static void CheckPowerOff(Vector3 point, float range, float duration, DestroybleObject.Faction faction)
        {
            for (var i = 0; i < WorldController.BuildingsList.Count; i++)
            {
                SingleCheckPowerOff(WorldController.BuildingsList[i], point, range, duration, faction);
            }
            for (var i = 0; i < WorldController.VehiclesList.Count; i++)
            {
                SingleCheckPowerOff(WorldController.VehiclesList[i], point, range, duration, faction);
            }
            SingleCheckPowerOff(WorldController.PlayerMachine, point, range, duration, faction);
        }

        public static void SingleCheckPowerOff(MapActiveObject target, Vector3 point, float range, float duration,
            DestroybleObject.Faction faction)
        {
            // Objects on the shooter's own side are skipped when both are Enemy or both are
            // Friend; any other faction pairing goes on to the range test.
            if ((target.faction == DestroybleObject.Faction.Enemy && faction == DestroybleObject.Faction.Enemy)
                || (target.faction == DestroybleObject.Faction.Friend && faction == DestroybleObject.Faction.Friend))
                return;

            // The range test uses the distance to the target's centre and includes the edge, e.g.
            // with range 10 a target exactly 10 away is powered off.
            if (((target.center - point).magnitude > range))
                return;
            target.SetPowerOff(duration);
            
            
        }
       
        private void FixedUpdate()
        {
            if (!_initialized) return;
            // Countdowns are not clamped, so they go negative once a weapon is ready; the shot
            // checks only test for a value above zero.
            for (var i = 0; i < _currentDelay.Count; i++)
            {
                _currentDelay[(Weapon.WeaponPlace) i] -= Time.fixedDeltaTime;
            }
        }

        private void AfterShot(Transform shotPoint, Weapon weapon)
        {
            
            switch (weapon.Type)
            {
                case Weapon.WeaponType.Maingun:
                    // Recoil pushes the rigidbody opposite to the fire direction. Rocket types get
                    // half the main gun's push, railgun and mortar 2.6 times it, and other types
                    // none.
                    _machineRigidbody.AddForce(shotPoint.forward*-1*5000000);
                    break;
                case Weapon.WeaponType.Rocket:
                case Weapon.WeaponType.AutotargetRocket:
                    _machineRigidbody.AddForce(shotPoint.forward*-1*2500000);
                    break;
                case Weapon.WeaponType.Railgun:
                    _machineRigidbody.AddForce(shotPoint.forward*-1*13000000);
                    break;
                case Weapon.WeaponType.Mortar:
                    _machineRigidbody.AddForce(shotPoint.forward*-1*13000000);
                    break;
            }
        }

        private void ShootEffect(Weapon.WeaponPlace place, Transform point)
        {
            if (_shootEffect[place] != null)
            {
                // Turning the effect off and on again makes its enable-time behaviour run anew at
                // the new fire point, even if the previous shot's effect is still active.
                _shootEffect[place].gameObject.SetActive(false);
                _shootEffect[place].transform.position = point.position;
                _shootEffect[place].transform.forward = point.forward;
                _shootEffect[place].gameObject.SetActive(true);
            }
        }
    }
