/*
 * Drives a tank's orbit camera. Init wires the rig and must run first, since FixedUpdate does
 * nothing until _initialized is set. Each FixedUpdate follows the target with damped position,
 * pulls the camera in front of blocking geometry, and slerps the rig toward the target's
 * orientation. It then applies smoothed, inertial yaw from drag input and forces the pitch. Drag
 * handlers and CorrectCameraByShootingButton only store a drag vector and flags for FixedUpdate to
 * consume.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

#region Camera
public class TankCameraControll : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{

    private const float _AUTOFOLLOWSPEED = 30.000002f;
    private const float _RETURN_DELAY = 1.5f;
    private const int _DRAGMASSCOUNT = 5;       //количество участников в среднем арифметическом ускорения
    private const float _CAMERABASEZOOM = 60;

    public float SensetiveInputKoef = 300;
    public float MAX_X = 25;
    public float MIN_X = -30;
    public float AUTO_TARGET_ANGLE = 10;
    public float MAX_DRAG_SPEED = 20;
    public AnimationCurve SensetiveCurva;
    public bool AutoTargetDisable;
    float DragIncrementKoef;

    public AnimationCurve ZoomCurva;
    public AnimationCurve TestCurve;



    private bool _lockReturn;

    private Transform _cameraTransform;
    private Transform _cameraRotation;
    private Transform _currentCamera;
    private Camera _camera;

    private TankController _mechController;

    private Transform _followTarget;

    /// <summary>
    /// Per-step movement of the follow rig, carried between steps to give damping.
    /// </summary>
    private Vector3 _followSpeed;

    private Vector3 _cameraBasePosition;
    private float _cameraDistance;


    private AutoTargetController _autoTargetController;

    /// <summary>
    /// Smoothed rotation in Euler degrees added to the pivot each physics step.
    /// </summary>
    private Vector3 _lastDragSpeed;
    private float[] _dragMass = new float[_DRAGMASSCOUNT];
    private int _dragMassIter;
    private float _dragMassSumm;

    private Vector3 _currentDragVector;
    private float _dragKoef;
    private bool _dragged;


    private Vector2 _pointerPosition;
    private Touch _currentTouch;

    private Vector3 _followPosition;
    private float _freezAngle;

    private float _cameraZoom;

    public float CameraZoom
    {
        get
        {
            return _cameraZoom;
        }

        // Needs _camera, so only valid after Init; e.g. a curve value of 1.2 gives a 72 degree
        // field of view, and zoom also divides drag rotation, so higher zoom turns slower.
        set
        {
            _cameraZoom = value;
            _camera.fieldOfView = ZoomCurva.Evaluate(_cameraZoom) * _CAMERABASEZOOM;
        }
    }

    private float _returnTimer;

    public Transform CameraTransform
    {
        get { return _currentCamera; }
    }
    public Transform CameraRotate
    {
        get { return _cameraRotation; }
    }

    public Vector3 forward
    {
        get
        {
            return _currentCamera.forward;
        }
    }

    /// <summary>
    /// Point the camera looks at: the first hit on the camera layers, or the point at the maximum
    /// targeting distance.
    /// </summary>
    public Vector3 targetPoint
    {
        get
        {
            RaycastHit hit;
            float range = Constants.CAMERA_TARGET_DISTANCE;
            if (Physics.Raycast(_currentCamera.position, _currentCamera.forward, out hit, range, Constants.CAMERA_HIT_LAYER_MASK))
            {
                range = hit.distance;
            }
            return _currentCamera.position + _currentCamera.forward * range;
        }
    }

    public bool LockReturn
    {
        get
        {
            return _lockReturn;
        }

        // Setting true restarts _returnTimer at the full delay.
        set
        {
            _lockReturn = value;
            if (_lockReturn)
            {
                _returnTimer = _RETURN_DELAY;
            }
        }
    }

    public bool isUse { get; private set; }
    public bool OneFrameUse { get; private set; }

    private bool _lockAutoTarget;
    private bool _targetIsUp;
    private float _targetMiss;
    public void Init(TankController mechController, AutoTargetController autoTargetController, Transform cameraTransform)
    {
        _autoTargetController = autoTargetController;
        _autoTargetController.ResetTarget();
        _mechController = mechController;
        _followTarget = _mechController.CameraRotatePoint;
        _cameraTransform = cameraTransform;
        // The first child of the rig is the pivot that drag rotation turns.
        _cameraRotation = _cameraTransform.GetChild(0);
        _cameraRotation.localEulerAngles = Vector3.zero;
        _camera = StaticController.Camera;
        _currentCamera = _camera.transform.parent;

        _followSpeed = Vector3.zero;

        _cameraTransform.position = _followTarget.position;
        _cameraTransform.eulerAngles = _followTarget.eulerAngles;

        _currentCamera.position = _mechController.CameraPosition.transform.position;
        _currentCamera.eulerAngles = _mechController.CameraPosition.transform.eulerAngles;
        // The camera's resting offset and its length are what CollisionCheck scales back to.
        _cameraBasePosition = _currentCamera.transform.localPosition;
        _cameraDistance = _cameraBasePosition.magnitude;

        _returnTimer = 0;
        _targetMiss = 0;
        isUse = false;
        OneFrameUse = false;
        _freezAngle = MAX_X;
        // Duel missions get a fixed 900 far plane; others use 400 plus 300 per quality-distance
        // step, e.g. the default 2 gives 1000.
        if (MissionData.Missions[StaticData.CurrentMission].Type == Mission.MissionType.Duel)
        {
            _camera.farClipPlane = 900f;
        }
        else
        {
            int dist = PlayerPrefs.GetInt("Quality_" + QualityWindow.QualityField.QualityType.QualityDistance, 2);
            _camera.farClipPlane = 400 + 300 * dist;
        }
        CameraZoom = 1;


        DragIncrementKoef = 0;

        _lockAutoTarget = true;

        // Auto-targeting stays locked for one second after Init.
        DOVirtual.DelayedCall(1, () =>
        {
            _lockAutoTarget = false;
        });
        _targetIsUp = true;
        _initialized = true;
    }

    private bool _initialized;

    void FixedUpdate()
    {
        if (_initialized == false) return;
        _followPosition = _followTarget.position;
        // When the target is upside down, the follow point moves twice its local height against
        // its downward up axis, to the other side of the vehicle.
        if (Vector3.Dot(_followTarget.up, Vector3.up) < 0)
        {
            _followPosition -= _followTarget.up * _followTarget.localPosition.y * 2;
        }
        // Collision uses this step's follow point and the camera offset, so it runs after position
        // and before rotation.
        FollowPosition();
        CollisionCheck();
        FollowRotation();
        if ((isUse) || OneFrameUse)
        {
            if (!_dragged)
            {
                // No new drag this step, so the smoothed speed eases toward zero.
                _currentDragVector = Vector3.zero;
            }
            else
            {
                if (_currentDragVector.magnitude > MAX_DRAG_SPEED)
                {
                    _currentDragVector = _currentDragVector / (_currentDragVector.magnitude / MAX_DRAG_SPEED);
                }
                _dragged = false;
            }

            // Horizontal drag only yaws; pitch is set by ClampCameraRotate.
            _currentDragVector.x = 0;

            // Slowing drags blend at 0.5; speeding drags use SensetiveCurva of the speed fraction.
            if (_currentDragVector.sqrMagnitude < _lastDragSpeed.sqrMagnitude)
            {
                _dragKoef = 0.5f;
            }
            else
            {
                _dragKoef = SensetiveCurva.Evaluate(_currentDragVector.magnitude / MAX_DRAG_SPEED);
            }
            // E.g. koef 0.5, previous (0,10,0), current (0,4,0), zoom 1 gives (0,7,0).
            _lastDragSpeed = _lastDragSpeed * (1 - _dragKoef) + _currentDragVector / _cameraZoom * _dragKoef;
            if (_lastDragSpeed.magnitude > MAX_DRAG_SPEED)
            {
                _lastDragSpeed = _lastDragSpeed / (_lastDragSpeed.magnitude / MAX_DRAG_SPEED);
            }
            _cameraRotation.localEulerAngles += _lastDragSpeed;
            if (PolygonTutorial.isActive)
            {
                PolygonTutorial.instantiate.RotateHead(_lastDragSpeed.magnitude);
            }
            OneFrameUse = false;
        }
        else
        {
            // Without input the spin decays by 10% per step, giving inertia.
            _lastDragSpeed *= 0.9f;
            _cameraRotation.localEulerAngles += _lastDragSpeed;
        }
        ClampCameraRotate();
    }

    void FollowPosition()
    {
        // Half the old speed plus half the gap: starting at rest 4 units away gives steps of 2, 2,
        // then 1, overshooting slightly, like a damped spring.
        _followSpeed = _followSpeed / 2 + (_followPosition - _cameraTransform.position) / 2;
        _cameraTransform.position += _followSpeed;
    }

    void FollowRotation()
    {
        Vector3 cameraForward = _cameraRotation.forward;
        Vector3 up = _followTarget.up;

        float y = Vector3.Dot(_followTarget.up, Vector3.up);

        if (_targetIsUp)
        {
            // The 0.1 band on each side keeps the flag from flickering when the target is near
            // sideways.
            if (y < -0.1f)
            {
                _targetIsUp = false;
            }
        }
        else
        {
            if (y > 0.1f)
            {
                _targetIsUp = true;
            }
        }

        if (!_targetIsUp)
        {
            up *= -1;
        }
        // The blend rate is 1.5 times the step, e.g. 0.03 per 0.02-second step.
        _cameraTransform.rotation = Quaternion.Slerp(_cameraTransform.rotation, Quaternion.LookRotation(_followTarget.forward, up), _RETURN_DELAY * Time.fixedDeltaTime);
        // Keeps the pivot's world facing but re-ups it to the rig, so it rolls with the target.
        _cameraRotation.rotation = Quaternion.LookRotation(cameraForward, _cameraTransform.up);
    }

    #region PointerHandler

    public void OnBeginDrag(PointerEventData eventData)
    {
        isUse = true;
        LockReturn = true;
        _autoTargetController.ResetTarget();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isUse = false;
        LockReturn = false;

    }

    public void OnDrag(PointerEventData eventData)
    {
        // Vertical swipes map to pitch and horizontal to yaw, scaled by screen width, e.g. 36 px
        // on a 1080-wide screen with koef 300 gives 10 degrees.
        _currentDragVector = new Vector3(-eventData.delta.y, eventData.delta.x, 0) / Screen.width * SensetiveInputKoef;
        _dragged = true;
    }
    #endregion


    void CollisionCheck()
    {
        RaycastHit hit;
        // Sweeps a 0.1 sphere from the follow point toward the camera; a hit at 3 of 6 units
        // halves the offset.
        if (Physics.SphereCast(_followPosition, 0.1f, _currentCamera.position - _followPosition, out hit, _cameraDistance, Constants.CAMERA_HIT_LAYER_MASK))
        {
            _currentCamera.localPosition = _cameraBasePosition * (hit.distance / _cameraDistance);
        }
        else
        {
            _currentCamera.localPosition = _cameraBasePosition;
        }
    }

    private void ClampCameraRotate()
    {
        Vector3 rotation = _cameraRotation.localEulerAngles;
        Vector3 cameraLook = _currentCamera.forward;
        // Looking down lowers the pitch by half the downward angle, e.g. 20 degrees down with
        // MAX_X 25 gives 15; the pitch is overwritten every step.
        if (cameraLook.y < 0)
        {
            cameraLook.y = 0;
            float angle = Vector3.Angle(_currentCamera.forward, cameraLook);
            _freezAngle = MAX_X - angle / 2f;
        }
        else
        {
            _freezAngle = MAX_X;
        }
        rotation.x = _freezAngle;
        _cameraRotation.localEulerAngles = rotation;
    }

    /// <summary>
    /// Same lookup as targetPoint, for any transform.
    /// </summary>
    public static Vector3 GetTargetPoint(Transform targetingTransform)
    {
        RaycastHit hit;
        float range = Constants.CAMERA_TARGET_DISTANCE;
        if (Physics.Raycast(targetingTransform.position, targetingTransform.forward, out hit, range, Constants.CAMERA_HIT_LAYER_MASK))
        {
            range = hit.distance;
        }
        return targetingTransform.position + targetingTransform.forward * range;
    }

    /// <summary>
    /// Feeds the correction as one step of drag; OneFrameUse makes FixedUpdate apply it without an
    /// active drag.
    /// </summary>
    public void CorrectCameraByShootingButton(Vector2 correction)
    {
        _currentDragVector = new Vector3(-correction.y, correction.x, 0) / Screen.width * SensetiveInputKoef;
        _dragged = true;
        OneFrameUse = true;
    }
}

#endregion
