/*
 * Drives an AI tank through IVehicleControl. Init caches components, hands TankController a
 * delegate that reads MoveDirection, resets every timer to the Stay state, and after one second
 * lets Move run. Each active physics step runs counters and logic in order. It counts down timers
 * and rescans for the nearest visible enemy. It turns health changes on either side into an
 * earlier behaviour check. It aims TargettingTransform with a drifting scatter. It picks a
 * behaviour with CheckBehavior and a destination with CheckMoveTarget, follows a NavMesh path in
 * Move, and fires in Shoot. The inputs live in _inputVector and are written through gasInput,
 * steerInput and brakeInput.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public class TankDuelist : MonoBehaviour, IVehicleControl
{

    /// <summary>
    /// Init adds one random skin value to this list, and only on its first call. SkinsList must
    /// therefore hold at least one entry.
    /// </summary>
    public List<int> EqupedCards = new List<int> { 0, 1 };
    public List<CardName> SkinsList;

    public Transform TargettingTransform;
    public Transform FrontRaycast;

    public float SeekDistance = 400;
    public float AttackDistance = 250;
    /// <summary>
    /// Aim scatter is scaled by (1 - Difficulty). At 0.8 the offset is at most ±1.7 horizontally
    /// and ±0.17 vertically.
    /// </summary>
    public float Difficulty = 0.8f;

    public enum DuelistBehavior
    {
        AggresiveAttack,
        SemiAttack,
        MoveAndAttack,
        MoveAround,
        Stay,
        MoveFree,
        RandomyRun,
        FastRun,
        HealthRun
    }

    private TankPhysics _tankPhysics;
    private TankController _tankController;
    private TankSkinController _tankSkin;
    private WeaponController _weaponController;
    private Transform _moveTarget;

    private Vector2 _inputVector;
    private float _brakeInput;
    private float _nearSpeedKoef;
    private float _normalSpeedKoef;
    private bool _stopped;

    private float _checkAttackTargetTimer;
    private float _checkBehaviorTimer;
    private float _checkMoveTimer;
    private float _hitTime;
    private float _lastTargetTime;

    private bool _initialized;

    private MapActiveObject _currentAttackTarget;
    private Vector3 _lastTargetPosition;
    private DuelistBehavior _behaviorState;
    private StaticNavigation _staticNavigation;

    private float _lastTargetHealth;
    private float _lastMyHealth;
    private float _mainShootDelay;

    /// <summary>
    /// Set when the main gun fires. It is cleared when the target's health moves by more than 0.01,
    /// or after 3 s with no such change; in the second case the machine gun is forced for 3 s.
    /// </summary>
    private bool _shootHitCheck; //попыка стрелять из пушки и пострадать при этом
    private float _lastShootTimer;
    private float _machinegunTimer; 

    private Vector3 _shootScatter, _shootScatterNew;
    private float _shootScatterTimer;

    public void Init()
    {
        // Components and the extra skin card are set up once. Later Init calls only reset the
        // state below.
        if (!_initialized)
        {
            _tankController = GetComponent<TankController>();
            _tankPhysics = GetComponent<TankPhysics>();
            _weaponController = GetComponent<WeaponController>();
            _staticNavigation = GetComponent<StaticNavigation>();
            _tankSkin = GetComponent<TankSkinController>();
            EqupedCards.Add((int)SkinsList[Random.Range(0, SkinsList.Count)]);
            _initialized = true;
        }

        _inputVector = Vector2.zero;
        // A delegate is passed so that the controller reads the current input each time it calls
        // it, not a copy taken now.
        _tankController.Init(TargettingTransform, () => MoveDirection, EqupedCards);

        if (_moveTarget == null)
        {
            // The helper transform is made once and then moved around as the destination.
            _moveTarget = new GameObject(gameObject.name + "_moveTarget").transform;
        }

        _nearSpeedKoef = 1;
        _normalSpeedKoef = 0.7f;
        _checkAttackTargetTimer = 1; //поиск цели
        _checkBehaviorTimer = 0;
        _lastTargetHealth = 1;
        _currentAttackTarget = null;
        _mainShootDelay = 0.5f;

        _behaviorState = DuelistBehavior.Stay;

        // gasInput multiplies by direction, so 1 keeps forward gas positive.
        direction = 1;

        _lastMyHealth = 1;

        _shootScatterTimer = 1; //разброс стрельбы
        _shootScatter = Vector3.zero;
        _shootScatterNew = Vector3.zero;

        _stopped = true;
        _hitTime = 1; //урон
        _shootHitCheck = false;
        _lastShootTimer = 0;
        _lastTargetTime = 5f; //последнее появление цели
        _checkMoveTimer = 1;
        _machinegunTimer = 0; //таймер перезарядки пулемета


        // Until this DOTween call fires a second later, _stopped stays true and Move is skipped.
        DOVirtual.DelayedCall(1, StartAction);
    }

    private void FixedUpdate()
    {
        // While the tank is inactive, every timer below stays frozen.
        if (!_tankController.isActive) return;

        _hitTime += Time.fixedDeltaTime;
        _checkBehaviorTimer -= Time.fixedDeltaTime;
        _checkMoveTimer -= Time.fixedDeltaTime;
        _machinegunTimer -=Time.fixedDeltaTime;

        speed = _tankController.rigidbody.velocity.magnitude;
        {
            float distanceToMoveTarget = (transform.position - _moveTarget.position).magnitude;

            //скорость сближения с целью
            if (distanceToMoveTarget < 20 && _behaviorState != DuelistBehavior.Stay)
            {
                CheckMoveTarget();
            }

            _checkAttackTargetTimer -= Time.fixedDeltaTime;//раз в сек поиск активной цели

            // The timer is reset only when a target is found, so while nothing is visible the
            // search runs every physics step.
            if (_checkAttackTargetTimer < 0)
            {
                _currentAttackTarget = GetAttackTarget();

                if (_currentAttackTarget != null)
                {
                    _checkAttackTargetTimer = 1;
                }
            }

            if (_currentAttackTarget != null)
            {
                _lastTargetPosition = _currentAttackTarget.center;

                // Damage brings the next behaviour check forward. Example: the target loses 0.1
                // health, so the behaviour timer drops by 2 s.
                if (Mathf.Abs(_lastTargetHealth - _currentAttackTarget.health) > 0.005f)
                {
                    //сменить состояние на более агресивное, если случился урон, по врагу
                    _checkBehaviorTimer -= Mathf.Abs(_lastTargetHealth - _currentAttackTarget.health) * 20;
                }

                if (_shootHitCheck
                    && Mathf.Abs(_lastTargetHealth - _currentAttackTarget.health) > 0.01f)
                {
                    _shootHitCheck = false;
                }

                _lastTargetHealth = _currentAttackTarget.health;
                // Seconds since the target was last seen. Under 5, the tank aims and steers using
                // the last position; over 1, shooting stops; under 0.2, the machine gun is
                // allowed.
                _lastTargetTime = 0;
            }
            else
            {
                //последнее появление цели
                _lastTargetTime += Time.fixedDeltaTime;
            }

            if (Mathf.Abs(_lastMyHealth - _tankController.health) > 0.005f)
            {
                //смена состояния, на случай атаки в лоб
                _checkBehaviorTimer -= Mathf.Abs(_lastMyHealth - _tankController.health) * 20;
                // _hitTime goes back to 0 only when own health falls, not on healing.
                // BehaviorCalculate reads it.
                if (_tankController.health < _lastMyHealth) _hitTime = 0;
            }

            _lastMyHealth = _tankController.health;


            _shootScatterTimer += Time.fixedDeltaTime;

            if (_shootScatterTimer > 1)
            {
                // A new offset is picked each second. The Lerp factor below rises from 0 to about
                // 1 over that second, so the aim slides from the old offset to the new one.
                _shootScatterNew = new Vector3(Random.Range(-8.5f, 8.5f),
                    Random.Range(-0.85f, 0.85f), Random.Range(-8.5f, 8.5f)) * (1 - Difficulty);

                _shootScatterTimer = 0;
            }

            _shootScatter = Vector3.Lerp(_shootScatter, _shootScatterNew, _shootScatterTimer);

            if (_shootHitCheck)
            {
                _lastShootTimer += Time.fixedDeltaTime;

                if (_lastShootTimer > 3)
                {
                    _shootHitCheck = false;
                    _machinegunTimer = 3;
                }
            }

            // For 5 s after losing the target, the tank keeps aiming at its last known position.
            // After that it aims 200 units straight ahead.
            if (_lastTargetTime < 5)
            {
                TargettingTransform.rotation =
                    Quaternion.LookRotation(_lastTargetPosition + _shootScatter - TargettingTransform.position,
                        transform.up);
            }
            else
            {
                TargettingTransform.rotation = 
                    Quaternion.LookRotation(transform.position + transform.forward * 200 - TargettingTransform.position, transform.up);                        
            }
                //смена состояния, на новое
            if (_checkBehaviorTimer < 0)
            {
                var oldState = _behaviorState;
                _behaviorState = CheckBehavior();
                Debug.Log("Duelist current behavior: " + _behaviorState);

                // A change of state forces a new destination in this same step.
                if (oldState != _behaviorState)
                {
                    _checkMoveTimer = 0;
                }

                // A moving state is kept for 12 s unless damage shortens the timer. Stay is
                // checked again after 2 s.
                if (_behaviorState != DuelistBehavior.Stay)
                {
                    _checkBehaviorTimer = 12; //таймер следующей смены состояния
                }
                else
                {
                    _checkBehaviorTimer = 2;
                }
            }

            //смена цели прибытия
            if (_checkMoveTimer <= 0)
            {
                CheckMoveTarget();
            }
            //использование мувта
            if (!_stopped)
            {
                Move();
            }

            //Тут стрельба
            if (_lastTargetTime > 1)
            {
                _mainShootDelay = 0.5f;
            }
            else
            {
                _mainShootDelay -= Time.fixedDeltaTime;

                if (_mainShootDelay <= 0f)
                {                        
                    Shoot();
                }
            }
        }
    }

    private void Move()
    {
        NavMeshPath navMeshPath = new NavMeshPath();

        // Passes area mask 1. With no path, or with fewer than two corners, the tank brakes fully
        // with no gas or steer.
        if (!NavMesh.CalculatePath(transform.position, _moveTarget.position,
            1, navMeshPath) || navMeshPath.corners.Length < 2)
        {
            gasInput = 0;
            steerInput = 0;
            brakeInput = 1f;
            return;
        }

        //плавное замедление при подходе к цели
        float distanceToMoveTarget = (transform.position - _moveTarget.position).magnitude;

        if (distanceToMoveTarget < 20)
        {
            // Slows down over the last 15 units. At 15 the factor is 1, at 9 it is 0.5, and at 3
            // or less it is 0. Values above 1, between 15 and 20, are capped by the Min below.
            _nearSpeedKoef = (distanceToMoveTarget - 3) / 12;

            if (_nearSpeedKoef < 0)
            {
                _nearSpeedKoef = 0;
            }
        }
        else
        {
            _nearSpeedKoef = 1;
        }

        // Gas is the cosine between forward and the next path corner, so a corner behind the tank
        // gives negative gas. Steer is the same dot product taken against right.
        gasInput = Vector3.Dot(transform.forward,
        (navMeshPath.corners[1] - transform.position).normalized) * Mathf.Min(_nearSpeedKoef, _normalSpeedKoef);

        steerInput = Vector3.Dot(transform.right,
            (navMeshPath.corners[1] - transform.position).normalized);

        // The brake setter scales the gas already stored, so it must come after gasInput. Example:
        // gas 0.7 gives brake 0.3, and stored y becomes 0.7 × 0.7 = 0.49.
        brakeInput = 1 - gasInput;
    }

    private void Shoot()
    {
        //если цель дальше, чем дистанция
        float distanceToTarget = (transform.position - _lastTargetPosition).magnitude;
        if (distanceToTarget > AttackDistance) return;

        // Both are cosines of unit vectors. 0.98 is about 11.5° and 0.8 is about 36.9°. Between
        // those two angles neither weapon fires unless the machine gun is forced by
        // _machinegunTimer.
        float gunDirection = Vector3.Dot(TargettingTransform.forward, _tankSkin.MaingunPoint.forward);
        float machinegunDirection = Vector3.Dot(TargettingTransform.forward, _tankSkin.MachinegunPoint.forward);

        //если боты смотрит в сторону цели        
        if (gunDirection > 0.98f && _machinegunTimer <= 0)
        {
            _weaponController.ShotSpecial();

            if (!_shootHitCheck)
            {
                _shootHitCheck = true;
                _lastShootTimer = 0;
            }
        }
        else if(gunDirection < 0.8f || _machinegunTimer > 0)
        {
            //or пушка не работает
                if (machinegunDirection > 0.98f && _lastTargetTime < 0.2f)
                {
                    _weaponController.ShotMachinegun();
                }
        }
    }   

    private void StartAction()
    {
        _stopped = false;
    }

    /// <summary>
    /// Same nearest-visible scan as ShootingEnemy.GetTarget, using SeekDistance as the range. The
    /// second ray is cast only when the first hits nothing.
    /// </summary>
    public MapActiveObject GetAttackTarget()
    {
        List<MapActiveObject> targets;
        switch (_tankController.faction)
        {
            case DestroybleObject.Faction.Enemy:
                targets = WorldController.EnemyTargets;
                break;
            case DestroybleObject.Faction.Friend:
                targets = WorldController.PlayerTargets;
                break;
            default:
                targets = new List<MapActiveObject>();
                break;
        }

        MapActiveObject result = null;
        float nearestDist = SeekDistance;

        for (int i = 0; i < targets.Count; i++)
        {
            //проверяем активность
            if (targets[i].isActive)
            {
                //расстояние до цели
                Vector3 direction = targets[i].center - _tankController.center;

                if (direction.magnitude < SeekDistance)
                {
                    //проверка на видимость цели
                    RaycastHit hit;
                    if (Physics.Raycast(_tankController.center, direction, out hit, SeekDistance, Constants.TARGET_LAYER_MASK)
                        || Physics.Raycast(_tankController.center + direction.normalized * 5, direction, out hit, SeekDistance, Constants.TARGET_LAYER_MASK))
                    {
                        if (targets[i].HasCollider(hit.collider) && nearestDist > hit.distance)
                        {
                            result = targets[i];
                            nearestDist = hit.distance;
                        }
                    }
                }
            }
        }
        return (result);
    }

    public Vector3 RaycastFrontPositionWorld => FrontRaycast.position;

    public Vector3 RaycastFrontPositionLocal => FrontRaycast.localPosition;

    public Rigidbody rigidbody => _tankController.rigidbody;
    public int direction { get; set; }

    public bool CanMove => _tankController.isActive;
    public Vector3 forward => transform.forward;
    public float speed { get; private set; }

    #region Input
    public float gasInput
    {
        // The getter returns the magnitude and loses the sign applied by direction or by
        // reversing.
        get { return Mathf.Abs(_inputVector.y); }
        set { _inputVector.y = value * direction; }
    }

    public float steerInput
    {
        get { return _inputVector.x; }
        set { _inputVector.x = value; }
    }

    public float brakeInput
    {
        get { return _brakeInput; }
        set { _brakeInput = value; _inputVector.y *= (1 - value); }
    }

    public MapActiveObject MapActiveObject
    {
        get
        {
            // Fetched lazily so the property works before Init has run.
            if (_tankController == null)
            {
                _tankController = GetComponent<TankController>();
            }

            return _tankController;
        }
    }

    public Vector2 MoveDirection => _inputVector;

    #endregion

    /// <summary>
    /// Own health minus the target's last health, minus up to 0.2 if hit within the last second.
    /// Example: 0.4 − 0.9 − (1 − 0.5)/5 = −0.6, which gives HealthRun.
    /// </summary>
    private float BehaviorCalculate()
    {
        float weight = 0;
        weight += _tankController.health;
        weight -= _lastTargetHealth;

        if (_hitTime < 1)
        {
            weight -= ((1 - _hitTime) / 5);
        }

        return weight;
    }

    private DuelistBehavior CheckBehavior()
    {
        float weight = BehaviorCalculate();

        // The checks run in order, so each later branch only sees weights at or above the earlier
        // thresholds.
        if (weight < -0.55f || (_tankController.health < 0.3f && _lastTargetHealth > 0.3f))
        {
            return DuelistBehavior.HealthRun;
        }

        if (weight < -0.2f)
        {
            if (Random.value > 0.5f)
                return DuelistBehavior.FastRun;

            return DuelistBehavior.RandomyRun;
        }

        // With a 25% roll, a moderate weight and a health gap above 0.15, it picks MoveFree 38%,
        // Stay 7% or MoveAround 55%. If that fails, it falls through to the attack choices.
        if (weight < 0.3f && Mathf.Abs(_tankController.health - _lastTargetHealth) > 0.15f && Random.value > 0.75f)
        {
            if (weight <= 0 || Random.Range(weight, 0.3f) < Random.Range(0, 0.3f))
            {
                var r = Random.value;
                if (r < 0.38f)
                    return DuelistBehavior.MoveFree;

                if (r < 0.45f)
                    return DuelistBehavior.Stay;

                return DuelistBehavior.MoveAround;
            }
        }

        if (weight < 0.6f)
        {
            if (Random.value > 0.5f)
                return DuelistBehavior.SemiAttack;

            return DuelistBehavior.MoveAndAttack;
        }

        return DuelistBehavior.AggresiveAttack;
    }

    /// <summary>
    /// Each state sets the destination and when to recompute it: 1 s for Stay and AggresiveAttack,
    /// 10 s otherwise. Stay does not change _normalSpeedKoef, so it keeps the previous state's
    /// value.
    /// </summary>
    private void CheckMoveTarget()
    {
        switch (_behaviorState)
        {
            case DuelistBehavior.Stay:
                _moveTarget.position = transform.position;
                _checkMoveTimer = 1;

                return;

            case DuelistBehavior.AggresiveAttack:
                _normalSpeedKoef = 1;

                _moveTarget.position = _lastTargetPosition;
                _checkMoveTimer = 1;

                return;


            //если аптечка, то идет за ней
            case DuelistBehavior.HealthRun:
                _normalSpeedKoef = 1;

                if (CollectableItemsController.ActiveItems.Count > 0)
                {
                    var thingsPositions = new List<Vector3>();
                    for (int i = 0; i < CollectableItemsController.ActiveItems.Count; i++)
                    {
                        thingsPositions.Add(CollectableItemsController.ActiveItems[i].transform.position);
                    }
                    int nearestIndex = 0;

                    // Each item is scored by own distance to it, minus the enemy's distance to it
                    // while the enemy was seen recently. Items further from the enemy score lower
                    // and are preferred.
                    float nearestDistance = (transform.position - thingsPositions[0]).magnitude;

                    for (int i = 0; i < thingsPositions.Count; i++)
                    {
                        float distanceToThing = (transform.position - thingsPositions[i]).magnitude;

                        if (_lastTargetTime < 5)
                        {
                            distanceToThing -= (_lastTargetPosition - thingsPositions[i]).magnitude;
                        }

                        if (distanceToThing < nearestDistance)
                        {
                            nearestIndex = i;
                            nearestDistance = distanceToThing;
                        }
                    }
                    
                    _moveTarget.position = thingsPositions[nearestIndex];
                    _checkMoveTimer = 10;
                }
                else
                {
                    // With no items on the map, the state itself changes to FastRun, and that case
                    // is run to set the destination.
                    _behaviorState = DuelistBehavior.FastRun;
                    CheckMoveTarget();
                }

                return;

            case DuelistBehavior.FastRun:
                _normalSpeedKoef = 1;

                // Declared here and reused by the later cases, which share the switch's scope.
                Vector3 direction;

                if (_lastTargetTime < 5)
                {
                    // Runs away from the enemy. If the enemy has not been seen for 5 s, it runs
                    // away from the navigation centre instead.
                    direction = transform.position - _lastTargetPosition;
                }
                else
                {
                    direction = transform.position - _staticNavigation.Center.position;
                }

                direction = _staticNavigation.GetFreePoint(20, 80, direction, 0.7f);
                _moveTarget.position = direction;
                _checkMoveTimer = 10;
                break;

            case DuelistBehavior.RandomyRun:
                _normalSpeedKoef = 1;

                if (_lastTargetTime < 5)
                {
                    direction = transform.position - _lastTargetPosition;
                }
                else
                {
                    direction = transform.position - _staticNavigation.Center.position;
                }

                // Same as FastRun except for the last GetFreePoint argument, 0.55 in place of 0.7.
                direction = _staticNavigation.GetFreePoint(20, 80, direction, 0.55f);
                _moveTarget.position = direction;
                _checkMoveTimer = 10;
                break;

            case DuelistBehavior.MoveFree:
                _normalSpeedKoef = 0.75f;

                direction = _staticNavigation.GetFreePoint(20, 80, transform.forward, Random.Range(0.4f, 0.9f));
                _moveTarget.position = direction;
                _checkMoveTimer = 10;
                break;

            case DuelistBehavior.MoveAround:
                _normalSpeedKoef = 0.75f;

                direction = _staticNavigation.GetRound(20, 200, transform.forward, 0.75f);
                _moveTarget.position = direction;
                _checkMoveTimer = 10;
                break;

            case DuelistBehavior.MoveAndAttack:
                _normalSpeedKoef = 0.8f;

                if (_lastTargetTime < 5)
                {
                    // The attack states pass a direction toward the enemy, or toward the centre
                    // when the enemy is not seen.
                    direction = _lastTargetPosition - transform.position;
                }
                else
                {
                    direction = _staticNavigation.Center.position - transform.position;
                }

                direction = _staticNavigation.GetRound(20, 200, direction, 0.65f);
                _moveTarget.position = direction;
                _checkMoveTimer = 10;
                break;

            case DuelistBehavior.SemiAttack:
                _normalSpeedKoef = 0.8f;

                if (_lastTargetTime < 5)
                {
                    direction = _lastTargetPosition - transform.position;
                }
                else
                {
                    direction = _staticNavigation.Center.position - transform.position;
                }

                direction = _staticNavigation.GetFreePoint(20, 80, direction, 0.4f);
                _moveTarget.position = direction;
                _checkMoveTimer = 10;
                break;
        }
    }

}
