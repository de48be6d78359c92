/*
 * Builds on MachineGunTower with a turret that turns on chosen axes. Every physics step it takes
 * the nearest active target from the base class and turns gunRotatePoint toward its position. It
 * then runs a burst cycle on the inherited counters and fires only when a raycast from the gun
 * hits that target's own GameObject. Nothing runs while time is paused or while the map object is
 * inactive.
 */
using UnityEngine;

public class ShootingVechicle : MachineGunTower
{
    [Tooltip("Вращающееся орудие")]
    public Transform gunRotatePoint;
	[Tooltip("Ось вращающееся орудия X")]
    public bool gunRotateX;
	[Tooltip("Ось вращающееся орудия Y")]
    public bool gunRotateY;

    private const float _ROTATESPEEDHORIZONTAL = 30.000002f;
    private const float _ROTATESPEEDVERTICAL = 22.5f / 1.75f;

    private Vector3 _rotateAngle;
    private Vector3 _startRotateAngle;
    private bool _onTarget;

	protected override void Init ()
	{
        base.Init();
        _rotateAngle = gunRotatePoint.forward;
        _startRotateAngle = gunRotatePoint.localEulerAngles;
        _onTarget = false;
	}

	void FixedUpdate ()
	{
        if (Time.timeScale == 0) return;

	    if (!_mapActiveObject.isActive) return;

        nextShot -= Time.fixedDeltaTime;

        var target = GetActiveNearestTarget();

        var targetObj = target.Key;
        var targetPosition = target.Value;
        
        RotateToTarget(targetPosition);

        // An empty burst is refilled and nextQueue is restarted. nextQueue only counts down while
        // rounds remain, so each burst waits queueDelay once, and shots within the burst are
        // spaced by reloadTime.
        if (_currentQueue <= 0)
        {
            _currentQueue = queueCount;
            nextQueue = queueDelay;
        }
        else
        {
            nextQueue -= Time.fixedDeltaTime;
            if (nextQueue <= 0 && nextShot <= 0 && targetObj != null)
            {
                RaycastHit hit;
                // This raycast has no layer mask. Any collider in the way, including a child
                // collider of the target, fails the GameObject equality test and blocks the shot.
                if (Physics.Raycast(gunPosition.position, targetPosition - gunPosition.position,  out hit, attackRadius))
                {
                    if (hit.collider.gameObject == targetObj)
                    {
                        StartCoroutine(Shot(targetPosition, fireDelay));
                        nextShot = reloadTime;
                        _currentQueue--;
                    }
                }
            }
        }
    }

    private void RotateToTarget(Vector3 targetPosition)
    {
        _onTarget = false;
        Vector3 heading = targetPosition - gunRotatePoint.transform.position;
        var direction = heading.normalized;
        // Measures, in local space, how far the wanted direction is from the current forward. Axes
        // that are switched off are zeroed, and _onTarget is true when what remains is under 0.1.
        var targetDirection = gunRotatePoint.InverseTransformDirection(direction - gunRotatePoint.transform.forward);

        if (!gunRotateX)
            targetDirection.y = 0;//значит вращается только по горизонали

        if (!gunRotateY)
            targetDirection.x = 0;//значит вращается только по вертикали

        targetDirection.z = 0;
        _onTarget = targetDirection.magnitude < 0.1f;
        // _rotateAngle turns toward the target by at most π/2 radians (90°) per second.
        _rotateAngle = Vector3.RotateTowards(_rotateAngle, direction, (Mathf.PI / 2) * Time.fixedDeltaTime, 1);
        gunRotatePoint.transform.forward = _rotateAngle;

        // Axes that are locked by the flags, and z in all cases, are put back to their starting
        // local angles after the look rotation.
        var result = gunRotatePoint.transform.localEulerAngles;

        if (!gunRotateX)
            result.y = _startRotateAngle.y;

        if (!gunRotateY)
            result.x = _startRotateAngle.x;

        result.z = _startRotateAngle.z;

        gunRotatePoint.transform.localEulerAngles = result;
    }
}
