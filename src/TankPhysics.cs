/*
 * Simulates a tank's movement and turret aiming on a Rigidbody with wheel colliders. Each fixed
 * step FixedUpdate picks a 2D move (x steer, y throttle) from a move-to-point override,
 * camera-relative input or plain input, then applies force, brakes, turning, track animation and
 * engine sound, and finally aims the turret through HeadRotate. Init must be called first; it
 * resets angles, reads bonus-scaled stats through CalculateStats and sets _initialized, without
 * which FixedUpdate does nothing. Aiming uses either a TankCameraControll or a plain targeting
 * transform, matching the two Init overloads.
 */
using UnityEngine;

public class TankPhysics : MonoBehaviour
{
    /// <summary>
    /// Input source returning steering in x and throttle in y.
    /// </summary>
    public delegate Vector2 GetMoveDirection();

    public Rigidbody Rigidbody;

    public Transform RotatePoint;

    public WheelCollider[] Wheels;

    public TankTrack RightTrack;

    public TankTrack LeftTrack;

    public Transform Head;

    public Transform MainGunRotate;

    public Transform MachineGunRotate;

    public BoneArrow MoveDirectionArrow;

    public BoneArrow MoveDirectionArrow2;

    /// <summary>
    /// Rotate axis and maximum offset are not read in this class's methods.
    /// </summary>
    private Vector3 _rotateAxis = new Vector3(0f, 1f, 0f);

    private float _maxAxisOffset = 2.0f;

    /// <summary>
    /// Pitch limits in degrees applied to the main gun's local X angle.
    /// </summary>
    public const float HEADMAXY = 5f;

    public const float HEADMINY = -25f;

    /// <summary>
    /// Turret and gun speeds in degrees per second; CalculateStats turns them into degrees per
    /// fixed step.
    /// </summary>
    private const float _HEADSPEEDHORIZONTAL = 60.000004f;

    private const float _HEADSPEEDVERTICAL = 25.714287f;

    private const float _MACHINEGUNROTATESPEED = 60.000004f;

    private const float _MAXSPEED = 20f;

    private const float _ACCELERATION = 100f;

    /// <summary>
    /// Hull turn rate in radians per second, about 40 degrees, used as RotateTowards' angle limit.
    /// </summary>
    private const float _MAXROTATESPEED = 0.69813174f;

    public const float _TRACKMOVEKOEF = 0.09519978f;

    private GetMoveDirection _moveControll;

    private TankCameraControll _cameraControll;

    private TankSkinController _tankSkin;

    private TankController _tankController;

    private Transform _targetingTransform;

    /// <summary>
    /// Mirrors whether brakes are applied, so StopWheels runs only when the state changes.
    /// </summary>
    private bool _wheelsStoped;

    private Vector3 _moveVelocity;

    private Vector3 _headAngle;

    private Vector3 _gunAngle;

    private Vector3 _machinegunAngle;

    private float _acceleration;

    private float _maxSpeed;

    private float _tankRotateSpeed;

    private float _headRotateSpeedHorizontal;

    private float _headRotateSpeedVertical;

    private float _machinegunRotateSpeed;

    private float _lastTargetTime;

    /// <summary>
    /// Scales turret yaw speed; ramps between about 0.1 and 0.92 so the turret speeds up during
    /// long swings and slows for fine tracking.
    /// </summary>
    private float _headRotateInertia = 0.1f;

    private Vector3 _restoreVelocity;

    private bool _isRestoreVelocity;

    /// <summary>
    /// While positive, automatic steering toward _moveToPointPosition replaces player or AI input.
    /// </summary>
    private float _moveToPointTimer;

    private Vector3 _moveToPointPosition;

    private AudioSource _engineSound;

    /// <summary>
    /// Last clear throttle direction; steering is mirrored while reversing.
    /// </summary>
    private bool _lastmoveForward;

    private bool _initialized;

    /// <summary>
    /// Targeting-mode overload: stores the aim transform and initializes with no camera.
    /// </summary>
    public void Init(GetMoveDirection bodyMove, TankSkinController tankSkin, Transform targettingTransform)
    {
        _targetingTransform = targettingTransform;
        Init(bodyMove, null, tankSkin);
    }

    public void Init(GetMoveDirection bodyMove, TankCameraControll cameraControll, TankSkinController tankSkin)
    {
        // Brakes start applied until throttle is given.
        StopWheels(true);
        CalculateStats();
        _moveControll = bodyMove;
        _cameraControll = cameraControll;
        Head.transform.localEulerAngles = Vector3.zero;
        MainGunRotate.localEulerAngles = Vector3.zero;
        MachineGunRotate.localEulerAngles = Vector3.zero;
        _headAngle = Head.transform.localEulerAngles;
        _gunAngle = MainGunRotate.localEulerAngles;
        _machinegunAngle = MachineGunRotate.localEulerAngles;
        _tankController = GetComponent<TankController>();
        Rigidbody = GetComponent<Rigidbody>();
        _tankSkin = tankSkin;
        _moveToPointTimer = 0;
        _headRotateInertia = 0.1f;

        // A lowered center of mass makes the hull harder to tip over.
        Rigidbody.centerOfMass = new Vector3(0f, -0.2f, 0f);
        // The looping engine sound is created once; later Inits only reset its pitch and volume.
        if (_engineSound == null)
        {
            _engineSound = Dordevel.SoundManager.Play("truck_engine_free", transform.position, true);
        }
        else
        {
            _engineSound.pitch = 0f;
            _engineSound.volume = Dordevel.SoundManager.GetSoundLevel() * 0.4f;
        }
        _lastmoveForward = true;
        RightTrack.Init();
        LeftTrack.Init();
        // Direction arrows are for the current player only.
        if (_tankController.Type != DestroybleObject.ObjectType.CurrentPlayer)
        {
            MoveDirectionArrow.gameObject.SetActive(false);
            MoveDirectionArrow2.gameObject.SetActive(false);
        }
        _initialized = true;
    }

    private void OnDestroy()
    {
        if (_engineSound != null)
        {
            _engineSound.Stop();
            _engineSound.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each base constant is multiplied by a bonus passed through Utils.PositiveOrZero. Turn rate
    /// reuses the acceleration bonus. Turret speeds become per-step degrees, e.g. 60 at a 0.02 s
    /// step and bonus 1 gives 1.2 degrees per step.
    /// </summary>
    private void CalculateStats()
    {
        _acceleration = _ACCELERATION * Time.fixedDeltaTime * 100000f * Utils.PositiveOrZero(GameController.BonusManager.GetBonus(Bonus.BonusType.Tank_Acceleration));
        _maxSpeed = _MAXSPEED * Utils.PositiveOrZero(GameController.BonusManager.GetBonus(Bonus.BonusType.Tank_Speed));
        _tankRotateSpeed = _MAXROTATESPEED * Utils.PositiveOrZero(GameController.BonusManager.GetBonus(Bonus.BonusType.Tank_Acceleration));
        _headRotateSpeedHorizontal = _HEADSPEEDHORIZONTAL * Time.fixedDeltaTime * Utils.PositiveOrZero(GameController.BonusManager.GetBonus(Bonus.BonusType.Weapon_RotateSpeed, Weapon.WeaponPlace.SpecialGun));
        _headRotateSpeedVertical = _HEADSPEEDVERTICAL * Time.fixedDeltaTime * Utils.PositiveOrZero(GameController.BonusManager.GetBonus(Bonus.BonusType.Weapon_RotateSpeed, Weapon.WeaponPlace.SpecialGun));
        _machinegunRotateSpeed = _MACHINEGUNROTATESPEED * Time.fixedDeltaTime * Utils.PositiveOrZero(GameController.BonusManager.GetBonus(Bonus.BonusType.Weapon_RotateSpeed, Weapon.WeaponPlace.Machinegun));
    }

    private void FixedUpdate()
    {
        if (!_initialized) { return; }
        // A destroyed tank only fades the engine sound out and skips all movement.
        if (!_tankController.isActive)
        {
            _engineSound.pitch = Mathf.Lerp(_engineSound.pitch, 0f, 0.05f);
            _engineSound.volume = Mathf.Lerp(_engineSound.volume, 0f, 0.05f);
            return;
        }
        if (_isRestoreVelocity)
        {
            // One-shot: once speed falls below the saved value the saved velocity is applied back.
            if (Rigidbody.velocity.magnitude < _restoreVelocity.magnitude)
            {
                Rigidbody.velocity = _restoreVelocity;
                _isRestoreVelocity = false;
            }
        }
        Vector2 move = Vector2.zero;
        if (_moveToPointTimer <= 0f)
        {
            if (_cameraControll == null)
            {
                if (_moveControll != null)
                {
                    move = _moveControll();
                }
            }
            else
            {
                if (StaticData.TankMoveByCamera)
                {
                // Input is rotated by the negative camera yaw so it becomes hull-relative. With
                // yaw 90 degrees, pushing (0,1) gives (1,0), a pure right turn.
                float angle = -this._cameraControll.CameraRotate.localEulerAngles.y * Mathf.Deg2Rad;
                Vector2 dir = this._moveControll();
                move = new Vector2(dir.x * Mathf.Cos(angle) - dir.y * Mathf.Sin(angle), dir.x * Mathf.Sin(angle) + dir.y * Mathf.Cos(angle));
                if (move.y < 0) { move.x = -move.x; }
            }
            else
            {
                if (_moveControll != null)
                {
                    move = _moveControll();
                }
                // The 0.22 dead zone keeps the reverse state from flickering near zero throttle.
                if (move.y > 0.22f)
                {
                    _lastmoveForward = true;
                } else if (move.y < -0.22f)
                {
                    _lastmoveForward = false;
                }
                if (!_lastmoveForward) { move.x = -move.x; }
            }
            }
        }
        else
        {
            // Target direction in local space: x becomes steering, z becomes throttle.
            Vector3 moveTo = transform.InverseTransformDirection((_moveToPointPosition - transform.position).normalized);
            move = new Vector2(moveTo.x, moveTo.z);
            _moveToPointTimer -= Time.fixedDeltaTime;
        }
        _engineSound.transform.position = transform.position;
        _engineSound.pitch = Mathf.Lerp(_engineSound.pitch, 1.2f + 0.5f * move.magnitude, 0.05f);
        _engineSound.volume = Mathf.Lerp(_engineSound.volume, (0.14f + move.magnitude * 0.06f) * Dordevel.SoundManager.GetSoundLevel(), 0.05f);
        if (_tankController.Type == DestroybleObject.ObjectType.CurrentPlayer)
        {
            if (move.magnitude > 0.05f)
            {
                MoveDirectionArrow.Show(transform.position, transform.forward * (move.y < 0f ? -1 : 1), transform.forward * move.y + transform.right * move.x * (move.y < 0f ? -1 : 1));
                if (Mathf.Abs(move.y) > 0.3f)
                {
                    MoveDirectionArrow2.Hide();
                }
                else
                {
                    // The second arrow fades in as throttle nears zero, e.g. alpha 0.5 at |y|
                    // 0.15, and is hidden above 0.3.
                    float alpha = (0.3f - Mathf.Abs(move.y)) / 0.3f;
                    MoveDirectionArrow2.Show(transform.position, transform.forward * (move.y < 0f ? 1 : -1), (transform.forward * -1f * move.y + transform.right * move.x * (move.y < 0f ? -1 : 1)) * alpha);
                }
            }
            else
            {
                MoveDirectionArrow.Hide();
                MoveDirectionArrow2.Hide();
            }
        }
        // In plain-input mode the camera return is locked while idle and unlocked while moving.
        if (!StaticData.TankMoveByCamera && _cameraControll != null)
        {
            if (_cameraControll.LockReturn && move.magnitude > 0.05f)
            {
                _cameraControll.LockReturn = false;
            }
            if (!_cameraControll.LockReturn && move.magnitude < 0.05f)
            {
                _cameraControll.LockReturn = true;
            }
        }
        
        float wheelMove = move.y;

        int grounded = 0;
        // Counting stops at four; integer division then makes grounded 1 only with at least four
        // wheels down, else 0, which cancels both drive force and turning.
        for (int i = 0; i < Wheels.Length && grounded < 4; i++)
        {
            if (Wheels[i].isGrounded)
            {
                grounded++;
            }
        }
        grounded /= 4;

        if (Mathf.Abs(wheelMove) > 0.05f)
        {
            _moveVelocity = this.transform.forward * wheelMove * _acceleration;
            // Throttling against motion faster than 1 unit/s applies the brakes instead of
            // pushing.
            if (Rigidbody.velocity.magnitude > 1f && Vector3.Dot(_moveVelocity.normalized, Rigidbody.velocity.normalized) < 0f)
            {
                if (!_wheelsStoped)
                {
                    StopWheels(true);
                }
            }
            else
            {
                if (_wheelsStoped)
                {
                    StopWheels(false);
                }
                
                // Thrust multiplier is 3 minus speed over max speed, clamped at 0: 3 at rest, 2 at
                // max speed (e.g. speed 20 with max 20), zero from three times max speed.
                float accelerationSlow = Rigidbody.velocity.magnitude / -_maxSpeed + 3f;
                if (accelerationSlow < 0f)
                {
                    accelerationSlow = 0f;
                }
                // Uphill thrust is reduced up to half for straight up; level or downhill stays at
                // 1 after clamping.
                float tankOrientationSlow = 1f - Vector3.Dot(Vector3.up, _moveVelocity.normalized) * 0.5f;
                if (tankOrientationSlow < 0f)
                {
                    tankOrientationSlow = 0f;
                }
                else if (tankOrientationSlow > 1f)
                {
                    tankOrientationSlow = 1f;
                }
                _moveVelocity *= grounded;
                Rigidbody.AddForce(_moveVelocity * accelerationSlow * tankOrientationSlow);
                foreach (WheelCollider wheel in this.Wheels)
                {
                    wheel.motorTorque = wheelMove;
                }
            }
        }
        else
        {
            if (!_wheelsStoped)
            {
                StopWheels(true);
            }
        }
        // Turns the hull about its own up axis; negative steering rotates away from the right
        // vector, i.e. left.
        Rigidbody.MoveRotation(Quaternion.LookRotation(Vector3.RotateTowards(transform.forward, transform.right, move.x * _tankRotateSpeed * grounded * Time.fixedDeltaTime, 1f), transform.up));
        HeadRotate();
        MoveTracks(move);
    }

    /// <summary>
    /// Track speed is the hull's forward velocity as a fraction of the base _MAXSPEED, blended
    /// toward opposite directions by steering. At 0.5 forward and steer 0.5, left is 0.75 and right
    /// -0.25, then scaled by a factor built from speed and turn rate.
    /// </summary>
    private void MoveTracks(Vector2 direction)
    {
        Vector2 move = direction;
        Vector2 tracks = Vector2.zero;
        move.y = Vector3.Dot(Rigidbody.velocity / _MAXSPEED, Rigidbody.transform.forward);
        if (move.x >= 0)
        {
            tracks.x = Mathf.Lerp(move.y, 1, move.x);
            tracks.y = Mathf.Lerp(move.y, -1, move.x);
        }
        else
        {
            tracks.y = Mathf.Lerp(move.y, 1, -move.x);
            tracks.x = Mathf.Lerp(move.y, -1, -move.x);
        }
        float aceleration = Rigidbody.velocity.magnitude / -_MAXSPEED - Mathf.Abs(move.x) * (this._tankRotateSpeed / _MAXROTATESPEED) * _TRACKMOVEKOEF;
        LeftTrack.TrackMove(tracks.x * aceleration);
        RightTrack.TrackMove(tracks.y * aceleration);
    }

    /// <summary>
    /// Defaults are 5 seconds toward the world origin.
    /// </summary>
    public void MoveToPoint(float time = 5f, Vector3 point = default(Vector3))
    {
        _moveToPointTimer = time;
        _moveToPointPosition = point;
    }

    /// <summary>
    /// Saves a fraction of the current velocity to reapply once speed drops below it.
    /// </summary>
    public void RestoreVelocity(float koef = 0.8f)
    {
        _isRestoreVelocity = true;
        _restoreVelocity = Rigidbody.velocity * koef;
    }

    private void HeadRotate()
    {
        Vector3 point = TankCameraControll.GetTargetPoint(_cameraControll == null ? _targetingTransform : _cameraControll.CameraTransform);
        // For a camera-controlled tank an auto-target overrides the aim point, offset from the
        // target's center.
        if (_cameraControll != null && WorldController.FightUi.AutoTargetController.PlayerCurrentTarget != null)
        {
            point = WorldController.FightUi.AutoTargetController.PlayerCurrentTarget.center + WorldController.FightUi.AutoTargetController.PlayerCurrentTargetOffset;
        }
        else
        {
            point = TankCameraControll.GetTargetPoint(_cameraControll == null ? _targetingTransform : _cameraControll.CameraTransform);
        }
        // The turret first rotates freely up to three times its step, then all pitch and roll
        // change and any yaw beyond one step is undone. E.g. step 1.2 and yaw change 3.6 give
        // stepRatio 3, keeping 1.2 degrees.
        _headAngle = Utils.NormolizedAngle(Head.localEulerAngles);
        Head.rotation = Quaternion.RotateTowards(Head.rotation, Quaternion.LookRotation(point - Head.position, Rigidbody.transform.up), _headRotateSpeedHorizontal * 3 * _headRotateInertia);
        _headAngle = Utils.NormolizedAngle(Utils.NormolizedAngle(Head.localEulerAngles) - _headAngle);
        float stepRatio = Mathf.Abs(_headAngle.y) / (_headRotateSpeedHorizontal * _headRotateInertia);
        if (stepRatio > 1)
        {
            _headAngle.y -= _headAngle.y / stepRatio;
        }
        else
        {
            _headAngle.y = 0;
        }
        Head.localEulerAngles -= _headAngle;
        // Saturated steps build inertia by 0.02 up to about 0.92; small steps shed it down to
        // about 0.2.
        if (stepRatio >= 1f)
        {
            if (_headRotateInertia <= 0.9f)
            {
                _headRotateInertia += 0.02f;
            }
        }
        else
        {
            if (_headRotateInertia >= 0.2f)
            {
                _headRotateInertia -= 0.02f;
            }
        }
        if (_tankSkin.WeaponObject[Weapon.WeaponPlace.SpecialGun] != null)
        {
            _gunAngle = Utils.NormolizedAngle(MainGunRotate.localEulerAngles);
            // Aim point is shifted by the fire point's offset so the barrel tip, not the pivot,
            // lines up with the target.
            MainGunRotate.rotation = Quaternion.RotateTowards(MainGunRotate.rotation, Quaternion.LookRotation(point + (MainGunRotate.position - _tankSkin.WeaponObject[Weapon.WeaponPlace.SpecialGun].FirePoint.position) - MainGunRotate.position, Head.up), _headRotateSpeedVertical * 3);
            _gunAngle = Utils.NormolizedAngle(MainGunRotate.localEulerAngles) - _gunAngle;
            // Only pitch change is kept, capped to one step per frame, then clamped to -25..5
            // degrees.
            stepRatio = Mathf.Abs(_gunAngle.x) / _headRotateSpeedVertical;
            if (stepRatio > 1)
            {
                _gunAngle.x -= _gunAngle.x / stepRatio;
            }
            else
            {
                _gunAngle.x = 0f;
            }
            MainGunRotate.localEulerAngles -= _gunAngle;
            _gunAngle = Utils.NormolizedAngle(MainGunRotate.localEulerAngles);
            if (_gunAngle.x > HEADMAXY)
            {
                _gunAngle.x = HEADMAXY;
            }
            else if (_gunAngle.x < HEADMINY)
            {
                _gunAngle.x = HEADMINY;
            }
            MainGunRotate.localEulerAngles = _gunAngle;
        }
        if (_tankSkin.WeaponObject[Weapon.WeaponPlace.Machinegun] != null)
        {
            // Machine gun turns at its own per-step rate with no axis or angle limits.
            MachineGunRotate.rotation = Quaternion.RotateTowards(MachineGunRotate.rotation, Quaternion.LookRotation(point + (MachineGunRotate.position - _tankSkin.WeaponObject[Weapon.WeaponPlace.Machinegun].FirePoint.position) - MachineGunRotate.position, Head.up), _machinegunRotateSpeed);
        }
    }

    private void StopWheels(bool stop)
    {
        foreach (WheelCollider wheel in Wheels)
        {
            // Brake torque is either 20000 or released entirely.
            wheel.brakeTorque = stop ? 20000 : 0;
        }
        _wheelsStoped = stop;
    }

    /// <summary>
    /// Builds a rotation of angle degrees about axis and applies it before old; the axis should be
    /// unit length for a unit result.
    /// </summary>
    public static Quaternion RotateAround(Quaternion old, float angle, Vector3 axis)
    {
        float radians = angle * Mathf.Deg2Rad;
        float SinHalfAngle = Mathf.Sin(radians / 2);
        float CosHalfAngle = Mathf.Cos(radians / 2);

        return new Quaternion(axis.x * SinHalfAngle, axis.y * SinHalfAngle, axis.z * SinHalfAngle, CosHalfAngle) * old;
    }
}
