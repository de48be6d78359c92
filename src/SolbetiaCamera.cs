/*
 * Orbits the camera around RotatePoint by drag, with inertia, and pulls it in front of obstacles.
 * OnPointerDown and OnPointerUp set _isUse. While the pointer is not held, FixedUpdate decays
 * pitch velocity to zero and eases yaw velocity toward RotateSpeed in its current direction, so
 * the view keeps turning slowly. Drag and idle rotation both clamp pitch through CheckAngle and
 * then run CollisionCheck. MovePosition tweens _cameraBasePosition and the camera's local rotation
 * to a preset. MovePositionStatic reaches the most recently awakened instance.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public class SolbetiaCamera : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
  [Serializable]
  public class CameraPosition
  {
    public SolbetiaCamera.CameraPositionType Type;
    public Vector3 Position;
    public Vector3 Rotation;
  }

  public enum CameraPositionType
  {
    Center,
    TopLeft,
    TopRight
  }

  public float Acceleration = 0.01f;
  public float MaxSpeed = 20f;
  public float RotateSpeed = 2f;
  public float MinAngleX = -20f;
  public float MaxAngleX = 20f;
  public float DragKoef = 0.1f;
  public float CameraSize = 0.2f;
  public float MinDistance = 2f;

  public Transform RotatePoint;
  public Transform CameraTransform;
  public Transform CameraMoveTransform;
  public LeftButtonPanel LeftButtonPanel;
  public CameraPosition[] CameraPositions;
  public Texture2D ColorCorrection;

  private Vector3 _rotateVelocity = Vector3.zero;


  private bool _isUse = false;
  private float _rotateVelositySign;
  private float _cameraDistance;
  private Vector3 _cameraBasePosition;
  private Sequence _movePositionSequence;

  private static SolbetiaCamera _instantiate;

  void Awake()
  {
    StaticController.PlaceCamera(CameraTransform, ColorCorrection);
    // The distance is measured once, and CollisionCheck scales against it.
    _cameraDistance = (RotatePoint.position - CameraTransform.position).magnitude;
    _cameraBasePosition = CameraTransform.localPosition;
    _instantiate = this;
  }

  void FixedUpdate()
  {
    if (!_isUse)
    {
      if (Mathf.Abs(_rotateVelocity.x) > Acceleration)
        _rotateVelocity.x -= Acceleration * Mathf.Sign(_rotateVelocity.x);
      else
        _rotateVelocity.x = 0f;
      // Mathf.Sign(0) is 1, so a stopped camera starts turning in the positive direction. Example:
      // RotateSpeed 2, Acceleration 0.01, y 3. Each step lowers y by 0.01 until it is within 0.01
      // of 2, then y snaps to 2.
      _rotateVelositySign = Mathf.Sign(_rotateVelocity.y);
      if (Mathf.Abs(_rotateVelocity.y - RotateSpeed * _rotateVelositySign) > Acceleration)
        _rotateVelocity.y -= Acceleration * Mathf.Sign(_rotateVelocity.y - RotateSpeed * _rotateVelositySign);
      else
        _rotateVelocity.y = RotateSpeed * _rotateVelositySign;
      RotatePoint.localEulerAngles += _rotateVelocity;
      CheckAngle();
      CollisionCheck();
    }
  }

  public void OnDrag(PointerEventData eventData)
  {
    // Vertical drag changes pitch (x) and horizontal drag changes yaw (y). Dividing by
    // Screen.width makes the rotation depend on the fraction of the screen dragged rather than on
    // pixels.
    Vector3 dragV = new Vector3(eventData.delta.y, eventData.delta.x) * DragKoef / Screen.width;
    if (dragV.magnitude > MaxSpeed)
      dragV *= MaxSpeed / dragV.magnitude;
    RotatePoint.localEulerAngles += dragV;
    CheckAngle();
    CollisionCheck();
    // Blending half the old velocity with half the drag keeps momentum after release for
    // FixedUpdate to decay.
    _rotateVelocity = _rotateVelocity * 0.5f + dragV * 0.5f;
  }

  private void CheckAngle()
  {
    var angle = RotatePoint.localEulerAngles;
    // localEulerAngles reports 0..360, so the angles go through Utils.NormolizedAngle before x is
    // compared with MinAngleX and MaxAngleX.
    angle = Utils.NormolizedAngle(angle);
    if (angle.x < MinAngleX)
      angle.x = MinAngleX;
    else if (angle.x > MaxAngleX)
      angle.x = MaxAngleX;
    RotatePoint.localEulerAngles = angle;
  }

  private void CollisionCheck()
  {
    RaycastHit hit;
    // Casts a sphere of radius CameraSize from the pivot toward the camera, up to _cameraDistance,
    // on CAMERA_HIT_LAYER_MASK.
    if (Physics.SphereCast(RotatePoint.position, CameraSize, CameraTransform.position - RotatePoint.position, out hit,
      _cameraDistance, Constants.CAMERA_HIT_LAYER_MASK))
    {
      // Example: _cameraDistance 5, CameraSize 0.2. A hit at 3 scales the base position by
      // (3-0.1)/5 = 0.58. A hit at 1 is raised to MinDistance 2, giving 0.38. With no hit the
      // factor is 1-0.1/5 = 0.98.
      CameraTransform.localPosition = _cameraBasePosition*((Mathf.Max(hit.distance, MinDistance) - CameraSize/2)/_cameraDistance);
    }
    else
    {
      CameraTransform.localPosition = _cameraBasePosition*(1-(CameraSize / 2) / _cameraDistance);
    }
  }

  public void OnPointerDown(PointerEventData eventData)
  {
    _isUse = true;
    LeftButtonPanel.CameraClick();
  }

  public void OnPointerUp(PointerEventData eventData)
  {
    _isUse = false;
  }

  public static void MovePositionStatic(CameraPositionType positionType)
  {
    if (_instantiate == null)
      return;
    _instantiate.MovePosition(positionType);
  }

  public void MovePosition(CameraPositionType positionType)
  {
    // Kill(false) stops the old tween where it is instead of jumping to its end.
    if (_movePositionSequence != null)
      _movePositionSequence.Kill(false);
    for (int i = 0; i < CameraPositions.Length; i++)
    {
      if (CameraPositions[i].Type == positionType)
      {
        _movePositionSequence = DOTween.Sequence();
        // The tween drives _cameraBasePosition, and the camera's local position follows on the
        // next CollisionCheck. Only the first preset of the requested type is used.
        _movePositionSequence.Append(DOTween.To(()=>(_cameraBasePosition), x=> _cameraBasePosition=x ,CameraPositions[i].Position,1f));
        _movePositionSequence.Join(CameraTransform.DOLocalRotate(CameraPositions[i].Rotation,1f));
        _movePositionSequence.Play();
        break;
      }
    }
  }

  private void OnDestroy()
  {
    // After this, MovePositionStatic does nothing until another instance wakes.
    _instantiate = null;
  }
}
