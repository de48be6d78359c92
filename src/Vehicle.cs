/*
 * Drives a wheeled enemy vehicle with WheelColliders and switches it between waypoint driving,
 * chasing and holding still. Awake computes a ground-snapped start pose, and Init resets visuals,
 * wheels and pose and holds the brakes. One second later, StartMove enables the optional
 * RCC_AICarController. Input arrives through the gasInput, brakeInput and steerInput properties or
 * SetInput, which spread torque and steering over every wheel group. While a ShootingEnemy has a
 * target, FixedUpdate either freezes the vehicle or retargets the AI to chase, and
 * OnTargetPosition hands control back once the target is gone.
 */
using UnityEngine;

public class Vehicle : MapActiveObject, IVehicleControl
{
    public GameObject NormalObject;
    public GameObject BrokenObject;
    
    public RunDirection Direction;
    public RCC_AIWaypointsContainer Waypoints;

    public WheelCollider[] FrontWheels;
    public WheelCollider[] RearWheels;
    public AdditionSteerWheels[] AdditionWheels;

    /// <summary>
    /// A wheel group that steers at SteerKoef times the front-wheel angle and gets the same motor
    /// and brake torque as the main wheels.
    /// </summary>
    [System.Serializable]
    public class AdditionSteerWheels
    {
        public float SteerKoef;
        public WheelCollider[] Wheels;
    }

    public float Acceleration = 500;
    /// <summary>
    /// Sampled at speed divided by MaxSpeed; the default falls from 1 at rest to 0 at MaxSpeed, so
    /// drive torque fades out toward top speed.
    /// </summary>
    public AnimationCurve AccelerationCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
    public float MaxSpeed = 100;
    public float MaxWheelAngle = 45;
    public float BrakeForce = 500;

    public AgroBehavior Behavior;
    public float BehaviorKoef = 1.0f;

    private bool _readyToGo;
    private ShootingEnemy _shootingScript;
    private RCC_AICarController _aiCarController;

    private float _gasInput;
    private float _brakeInput;
    private float _steerInput;

    [HideInInspector]
    public int direction
    {
        get;
        set;
    }

    public bool CanMove
    {
        // False for the first second after Init, until StartMove runs.
        get { return isActive && !PowerOff && _readyToGo; }
    }

    public Vector3 forward
    {
        get { return transform.forward; }
    }

    public Vector3 RaycastFrontPositionWorld
    {
        get { return transform.TransformPoint(RaycastFrontPositionLocal); }
    }

    /// <summary>
    /// Average local position of the front wheels, or zero when there are none.
    /// </summary>
    public Vector3 RaycastFrontPositionLocal
    {
        get;
        private set;
    }

    public float speed
    {
        get;
        private set;
    }

    private Transform _targetObject;
    private Vector3 _vehicleStartPosition;
    private Vector3 _vehicleStartForward;

    public enum RunDirection
    {
        Stay,
        Circle,
        Return,
        OneWay,
    }

    public enum AgroBehavior
    {
        Passive,
        Agressive,
        Run,
    }

    protected override void Die(DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        if (_aiCarController != null)
        {
            _aiCarController.enabled = false;
        }

        NormalObject.SetActive(false);
        if (BrokenObject != null)
        {
            BrokenObject.SetActive(true);
        }

        // Brake is skipped here if a passive vehicle is already holding on a target.
        Brake(1.0f);
        for (int i = 0; i < RearWheels.Length; i++)
        {
            RearWheels[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < FrontWheels.Length; i++)
        {
            FrontWheels[i].gameObject.SetActive(false);
        }
        for (int j = 0; j < AdditionWheels.Length; j++)
        {
            for (int i = 0; i < AdditionWheels[j].Wheels.Length; i++)
            {
                AdditionWheels[j].Wheels[i].gameObject.SetActive(false);
            }
        }

        ExplosionController.Show(DestroyExplosion, CenterTransform, 0, faction, true, sender, weaponType);
        base.Die(sender, weaponType);
    }

    private void OnCollisionEnter(Collision collision)
    {
        var other = collision.gameObject.GetComponent<DestroybleObject>();
        // Example: an impulse of 5 times RAM_DAMAGE_KOEF gives 3 damage; 2.5 times gives 0.5,
        // which is cut to 0.
        float damage = collision.impulse.magnitude / Constants.RAM_DAMAGE_KOEF - 2.0f;
        if (damage < 1)
        {
            damage = 0;
        }

        // This vehicle takes the hit with the impulse reversed; the other object is hit here only
        // when it has no rigidbody.
        Hit(damage, collision.contacts[0].point, collision.impulse * -1.0f, other, Weapon.WeaponType.Ram);
        if (other != null && other.rigidbody == null)
        {
            other.Hit(damage, collision.contacts[0].point, collision.impulse, this, Weapon.WeaponType.Ram);
        }
    }

    protected override void Awake()
    {
        if (Waypoints == null || Waypoints.waypoints.Count < 1)
        {
            _vehicleStartPosition = transform.position;
            _vehicleStartForward = transform.forward;
        }
        else
        {
            _vehicleStartPosition = Waypoints.waypoints[0].position;
            // Facing runs from the first to the second waypoint; with a single waypoint the
            // current forward is kept.
            _vehicleStartForward = Waypoints.waypoints.Count > 1 ? (Waypoints.waypoints[1].position - Waypoints.waypoints[0].position).normalized : transform.forward;
        }

        // Raising the point 500 units and casting 2000 down on layer 0 lands it on ground even if
        // the waypoint floats or is buried; a miss leaves it raised.
        _vehicleStartPosition.y += 500.0f;
        RaycastHit hit;
        if (Physics.Raycast(_vehicleStartPosition, Vector3.down, out hit, 2000, 1))
        {
            _vehicleStartPosition = hit.point;
        }

        Outlines = GetComponentsInChildren<OutlinePlacer>(true);

        _shootingScript = GetComponent<ShootingEnemy>();
        _aiCarController = GetComponent<RCC_AICarController>();
        if (_aiCarController == null)
        {
            // Without an AI controller the vehicle is treated as stationary.
            Direction = RunDirection.Stay;
        }

        RaycastFrontPositionLocal = Vector3.zero;
        if (FrontWheels.Length > 0)
        {
            for (int i = 0; i < FrontWheels.Length; i++)
            {
                RaycastFrontPositionLocal += FrontWheels[i].transform.localPosition;
            }
            RaycastFrontPositionLocal /= FrontWheels.Length;
        }

        base.Awake();
    }
    
    public override void Init()
    {
        rigidbody.centerOfMass = new Vector3(0, -1.0f, 0);
        rigidbody.velocity = Vector3.zero;

        // Cleared before the resets below so Engine and Brake are not skipped by the passive-hold
        // check.
        _followTarget = false;

        base.Init();

        NormalObject.SetActive(true);
        if (BrokenObject != null)
        {
            BrokenObject.SetActive(false);
        }
        for (int i = 0; i < RearWheels.Length; i++)
        {
            RearWheels[i].gameObject.SetActive(true);
        }
        for (int i = 0; i < FrontWheels.Length; i++)
        {
            FrontWheels[i].gameObject.SetActive(true);
        }
        for (int j = 0; j < AdditionWheels.Length; j++)
        {
            for (int i = 0; i < AdditionWheels[j].Wheels.Length; i++)
            {
                AdditionWheels[j].Wheels[i].gameObject.SetActive(true);
            }
        }

        transform.position = _vehicleStartPosition;
        transform.forward = _vehicleStartForward;

        if (_aiCarController != null)
        {
            _aiCarController.enabled = false;
        }
        if (_shootingScript != null)
        {
            _shootingScript.Init();
        }

        direction = 1;
        _readyToGo = false;
        _velocityDot = 1.0f;

        // Cancels a StartMove left pending by an earlier Init so only one fires; zero gas and full
        // brake hold the vehicle until it does.
        CancelInvoke();
        Engine(0);
        Steer(0);
        Brake(1);
        Invoke("StartMove", 1.0f);
    }

    private void StartMove()
    {
        _readyToGo = true;
        if (_aiCarController != null)
        {
            SetAIType();
            _aiCarController.Init();
        }
    }

    private void SetAIType()
    {
        switch(Direction)
        {
            case RunDirection.Circle:   _aiCarController._AIType = RCC_AICarController.AIType.CircleWaypoints; break;
            case RunDirection.Return:   _aiCarController._AIType = RCC_AICarController.AIType.ReturnWaypoints; break;
            case RunDirection.OneWay:   _aiCarController._AIType = RCC_AICarController.AIType.OnWayWaypoints;  break;
            // Stay maps to chasing rather than to a waypoint mode.
            case RunDirection.Stay:     _aiCarController._AIType = RCC_AICarController.AIType.ChasePlayer;    break;
        }
        _aiCarController.enabled = true;
        _aiCarController.waypointsContainer = Waypoints;
        // Removes any OnTargetPosition hook left from a chase.
        _aiCarController.OnLapComplete = null;
    }

    private void FixedUpdate()
    {
        if (!CanMove)
        {
            return;
        }

        // Velocity magnitude times 3.6 converts metres per second to km/h. The dot is 1 moving
        // straight ahead, -1 straight back, and 0 at rest, since a zero vector normalises to zero.
        speed = rigidbody.velocity.magnitude * 3.6f;
        _velocityDot = Vector3.Dot(transform.forward, rigidbody.velocity.normalized);

        if (_shootingScript != null && _shootingScript.HasTarget())
        {
            if (Behavior == AgroBehavior.Passive)
            {
                if (!_followTarget)
                {
                    // The inputs are set before _followTarget turns true because Engine and Brake
                    // ignore calls once a passive vehicle follows; it then stays braked until the
                    // target is lost.
                    gasInput = 0;
                    brakeInput = 1;
                    _followTarget = true;

                }
                return;
            }

            if (Behavior == AgroBehavior.Agressive && _aiCarController != null)
            {
                if (!_followTarget)
                {
                    // The chase object is made once and reused; OnLapComplete runs
                    // OnTargetPosition as the AI's lap callback.
                    CheckTargetObject();

                    _targetObject.transform.position = _shootingScript.Target.position;
                    _aiCarController._AIType = RCC_AICarController.AIType.ChasePlayer;
                    _aiCarController.targetChase = _targetObject;
                    _aiCarController.OnLapComplete = OnTargetPosition;
                    _aiCarController.enabled = true;
                    
                    _followTarget = true;
                }
                else
                {
                    _targetObject.transform.position = _shootingScript.Target.position;
                }
            }            
        }
        else
        {
            // Only the flag clears; the AI keeps the chase settings until OnTargetPosition runs.
            _followTarget = false;
        }
    }

    /// <summary>
    /// With the target gone, a Stay vehicle sends its chase object back to the start point and
    /// drops the hook, while others return to their waypoint mode; with a target present nothing
    /// changes.
    /// </summary>
    void OnTargetPosition()
    {
        if (_shootingScript == null || !_shootingScript.HasTarget())
        {
            if (Direction == RunDirection.Stay)
            {
                _targetObject.transform.position = _vehicleStartPosition;
                _aiCarController.OnLapComplete = null;
            }
            else
            {
                SetAIType();
            }
        }
    }

    private void CheckTargetObject()
    {
        if (_targetObject != null)
        {
            return;
        }

        _targetObject = new GameObject("Target_" + gameObject.name).transform;
        // Parented to the vehicle's parent, not the vehicle, so the chase point does not move with
        // it.
        _targetObject.transform.parent = transform.parent;
    }

    private bool _followTarget = false;

    private float _velocityDot;

    public float steerInput
    {
        get { return _steerInput; }
        set 
        {
            Steer(value);
            _steerInput = value;
        }
    }

    public void Steer(float val)
    {
        // Example: input 0.5 with MaxWheelAngle 45 turns the front wheels 22.5 degrees and a group
        // with SteerKoef -0.5 by -11.25.
        float angle = val * MaxWheelAngle;
        for (int i = 0; i < FrontWheels.Length; i++)
        {
            FrontWheels[i].steerAngle = angle;
        }
        for (int j = 0; j < AdditionWheels.Length; j++)
        {
            for (int i = 0; i < AdditionWheels[j].Wheels.Length; i++)
            {
                AdditionWheels[j].Wheels[i].steerAngle = angle * AdditionWheels[j].SteerKoef;
            }
        }
    }

    public float gasInput
    {
        get { return _gasInput; }
        set 
        {
            Engine(value);
            _gasInput = value;
        }
    }

    public void Engine(float val)
    {
        if ((_followTarget) && (Behavior == AgroBehavior.Passive))
        {
            return;
        }

        float torque = 0;
        // Torque flows only when travel agrees with direction within a 0.1 dot margin; otherwise
        // it is zero and Brake applies full force, e.g. direction -1 while rolling forward at dot
        // 0.9.
        if ((direction > 0 && _velocityDot > -0.1f) || (direction < 0 && _velocityDot < 0.1f))
        {
            // Example: val 1, Acceleration 500 and a curve value of 0.5 give 250, scaled by
            // BehaviorKoef while chasing.
            torque = val * Acceleration * AccelerationCurve.Evaluate(speed / MaxSpeed) * direction;
            if (_followTarget)
                torque *= BehaviorKoef;
        }
        for (int i = 0; i < RearWheels.Length; i++)
        {
            RearWheels[i].motorTorque = torque;
        }
        for (int i = 0; i < FrontWheels.Length; i++)
        {
            FrontWheels[i].motorTorque = torque;
        }
        for (int j = 0; j < AdditionWheels.Length; j++)
        {
            for (int i = 0; i < AdditionWheels[j].Wheels.Length; i++)
            {
                AdditionWheels[j].Wheels[i].motorTorque = torque;
            }
        }
    }

    public float brakeInput
    {
        get { return _brakeInput; }
        set 
        {
            Brake(value);
            _brakeInput = value;
        }
    }

    public void Brake(float val)
    {
        if ((_followTarget) && (Behavior == AgroBehavior.Passive))
        {
            return;
        }

        // Brake torque is val times BrakeForce, raised to full BrakeForce when moving against
        // direction.
        float torque = val * BrakeForce;
        if ((direction > 0 && _velocityDot < -0.1f) || (direction < 0 && _velocityDot > 0.1f))
        {
            torque = BrakeForce;
        }
        for (int i = 0; i < RearWheels.Length; i++)
        {
            RearWheels[i].brakeTorque = torque;
        }
        for (int i = 0; i < FrontWheels.Length; i++)
        {
            FrontWheels[i].brakeTorque = torque;
        }
        for (int j = 0; j < AdditionWheels.Length; j++)
        {
            for (int i = 0; i < AdditionWheels[j].Wheels.Length; i++)
            {
                AdditionWheels[j].Wheels[i].brakeTorque = torque;
            }
        }
    }

    /// <summary>
    /// Applies the inputs without storing them, so the property getters keep their previous values.
    /// </summary>
    public void SetInput(float gasInput, float brakeInput, float steerInput)
    {
        Engine(gasInput);
        Brake(brakeInput);
        Steer(steerInput);
    }
}
