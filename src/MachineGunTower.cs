/*
 * Fires bursts of scattered bullets from a fixed gun at the nearest listed target in range and in
 * line of sight. Init runs from Start and caches the squared radius used by the target search.
 * Each physics step counts down a per-shot reload and a between-burst pause. When both have
 * expired, it picks a target, raycasts to confirm the path is clear and starts a delayed shot
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MachineGunTower : MonoBehaviour
{
    [Tooltip("Радиус, в котором юнит начинает стрелять")]
    public float attackRadius = 100;

    private float attackRadiusSqr;

    [Tooltip("Позиция пулемета")]
    public Transform gunPosition;

    [Tooltip("Время перезарядки")]
    public float reloadTime = 0.2f;

    [Tooltip("Задержка слежения цели")]
    public float fireDelay = 0.1f;

    [Tooltip("Цели (если не указано - только дрон)")]
    public MapActiveObject[] targets;

    [Tooltip("Длинна очереди")]
    public int queueCount = 3;

    [Tooltip("Перезарядка очереди")]
    public float queueDelay = 2;

    [Tooltip("Минимальный урон")]
    public float minDamage = 0.2f;
    
    [Tooltip("Максимальный урон")]
    public float maxDamage = 0.2f;

    protected float nextShot = 0;
    protected float nextQueue = 0;
    protected MapActiveObject _mapActiveObject;

    protected const float _SCATTER = 3.0f;

    protected int _currentQueue;

    protected virtual void Init()
    {
        attackRadiusSqr = attackRadius * attackRadius;
        _mapActiveObject = GetComponent<MapActiveObject>();
        nextShot = 0;
        nextQueue = 0;
        _currentQueue = queueCount;
    }

    void Start()
    {
        Init();
    }
	
	void FixedUpdate () 
	{
        // Nothing runs while the game is paused or the owning MapActiveObject is inactive.
        if (Time.timeScale == 0)
        {
            return;
        }
        if (!_mapActiveObject.isActive)
        {
            return;
        }

        nextShot -= Time.fixedDeltaTime;
        // Example with the defaults: shots go 0.2 s apart, the third empties the burst, the next
        // step refills it and waits 2 s; the refill step itself never fires.
        if (_currentQueue <= 0)
        {
            _currentQueue = queueCount;
            nextQueue = queueDelay;
        }
        else
        {
            nextQueue -= Time.fixedDeltaTime;
            if (nextQueue <= 0 && nextShot <= 0)
            {
                var pair = GetActiveNearestTarget();
                var target = pair.Key;
                var position = pair.Value;
                RaycastHit hit;
                // The first collider hit must belong to the target's own GameObject. A hit on
                // anything else, a child of the target included, blocks the shot and leaves the
                // burst count unchanged.
                if (target != null && Physics.Raycast(gunPosition.position, position - gunPosition.position, out hit, attackRadius) && hit.collider.gameObject == target)
                {
                    StartCoroutine(Shot(position, fireDelay));
                    nextShot = reloadTime;

                    _currentQueue--;
                }
            }
        }
	}
    
    protected KeyValuePair<GameObject, Vector3> GetActiveNearestTarget()
    {
        // Starting from the squared radius means only targets at or inside attackRadius of the
        // tower's own transform qualify. Null entries are skipped, and no match returns a null
        // key.
        float nearestDist = attackRadiusSqr;
        GameObject nearest = null;
        var nearestPosition = Vector3.zero;

        foreach (var item in targets)
        {
            if (item != null)
            {
                float distance = (item.transform.position - transform.position).sqrMagnitude;

                if (distance <= nearestDist)
                {
                    nearestDist = distance;
                    nearest = item.gameObject;
                    nearestPosition = item.position;
                }
            }
        }

        return new KeyValuePair<GameObject, Vector3>(nearest, nearestPosition);
    }

    protected IEnumerator Shot(Vector3 target, float delay)
    {
        // Damage and scatter are fixed when the coroutine starts. The bullet therefore flies to
        // where the target was fireDelay seconds earlier, offset by up to _SCATTER units on each
        // axis.
        float damage = minDamage == maxDamage ? minDamage : UnityEngine.Random.Range(minDamage, maxDamage);
        var targetPosition = target + GetScatterVector();

        yield return new WaitForSeconds(delay);
        BulletController.Launch(BulletController.BulletsType.Bullet, gunPosition.position, targetPosition, damage, _mapActiveObject.faction, 300, _mapActiveObject);
    }

    protected Vector3 GetScatterVector()
    {
        return new Vector3(Random.Range(-_SCATTER, _SCATTER), Random.Range(-_SCATTER, _SCATTER), Random.Range(-_SCATTER, _SCATTER));
    }
}
