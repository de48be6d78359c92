/*
 * Runs a turret that picks targets, turns its guns and fires bursts. Init caches the
 * MapActiveObject, works out the firing-cone cosine and starts a coroutine that refreshes _target
 * through GetTarget about every TargetCheckDelay seconds. FixedUpdate does nothing until Init has
 * run. After that it counts down the reload and burst timers, turns the guns toward _target, and
 * either refills the burst or starts ShotCoroutine. ShotCoroutine sets _shooting so that
 * FixedUpdate starts no second shot during FireDelay. After the delay it launches one bullet, then
 * sets the reload timer and spends one round of the burst.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShootingEnemy : MonoBehaviour
{
    [Tooltip("Радиус, в котором юнит начинает стрелять")]
    public float AttackRadius = 100;
    [Tooltip("Время перезарядки")]
    public float ReloadTime = 0.2f;
    [Tooltip("Задержка слежения цели")]
    public float FireDelay = 0.1f;
    [Tooltip("Длинна очереди")]
    public int QueueCount = 3;
    [Tooltip("Перезарядка очереди")]
    public float QueueDelay = 2f;
    [Tooltip("Минимальный урон")]
    public float MinDamage = 1;
    [Tooltip("Максимальный урон")]
    public float MaxDamage = 2;
    [Tooltip("Таймер поиска цели")]
    public float TargetCheckDelay = 1f;
    [Tooltip("Для нестреляющих юнитов, которые гоняются или убегают от игрока")]
    public bool OnlyTargetCheck = false;
    [Tooltip("Позиция оружия")]
    public Transform GunPosition;
    [Tooltip("Тип пуль")]
    public BulletController.BulletsType BulletType;
    [Tooltip("Точка вращения оружия")]
    public Transform[] GunRotate;
    [Tooltip("Ограничение вращения оружия")]
    public Vector3[] GunRotateMax = new Vector3[1] { new Vector3(360, 360, 0) };
    public Vector3[] GunRotateMin = new Vector3[1] { new Vector3(-360, -360, 0) };
    public float GunFireAngle = 90;
    public float GunRotateSpeed = 60.000004f;
    public float Scatter = 0.03f;
    public SoundName[] ShootSounds;

    private MapActiveObject _myMapActiveObject;
    private List<MapActiveObject> _targetsList;
    private MapActiveObject _target;
    /// <summary>
    /// Cosine of GunFireAngle, compared in FixedUpdate against the cosine of the gun's angle to the
    /// target. With GunFireAngle 90 it is 0, so any target in front of the gun qualifies.
    /// </summary>
    private float _minCos;
    private float _reloadTime = 0;
    private float _queueDelay = 0;
    private int _queueCount = 0;
    private WaitForSeconds _shotDelay;
    private bool _shooting = false;
    private Coroutine _targetCheckCoroutine;
    private bool _initialized = false;

    public MapActiveObject GetTarget()
    {
        // The faction chooses which shared list to scan. Any other faction scans an empty list, so
        // the method returns null.
        switch (_myMapActiveObject.faction)
        {
            case DestroybleObject.Faction.Enemy:
                _targetsList = WorldController.EnemyTargets;
                break;
            case DestroybleObject.Faction.Friend:
                _targetsList = WorldController.PlayerTargets;
                break;
            default:
                _targetsList = new List<MapActiveObject>();
                break;
        }

        MapActiveObject result = null;
        // The nearest hit must start below AttackRadius and is then lowered to each accepted hit
        // distance. The target whose ray hit is closest wins, and targets no closer than
        // AttackRadius are never chosen.
        float nearestDist = AttackRadius;

        for (int i = 0; i < _targetsList.Count; i++)
        {
            //проверяем активность
            if (_targetsList[i].isActive)
            {
                //расстояние до цели
                Vector3 direction = _targetsList[i].center - _myMapActiveObject.center;

                if (direction.magnitude < AttackRadius)
                {
                    //проверка на видимость цели
                    RaycastHit hit;
                    // The || short-circuits, so the second ray, which starts 5 units along the
                    // direction, is cast only when the first ray hits nothing. If the first ray
                    // hits a blocker, that hit is the one tested.
                    if (Physics.Raycast(_myMapActiveObject.center, direction, out hit, AttackRadius, Constants.TARGET_LAYER_MASK)
                        || Physics.Raycast(_myMapActiveObject.center + direction.normalized * 5, direction, out hit, AttackRadius, Constants.TARGET_LAYER_MASK))
                    {
                        // HasCollider accepts the ray only if it struck the target itself, so a
                        // target hidden behind another collider is skipped.
                        if (_targetsList[i].HasCollider(hit.collider) && nearestDist > hit.distance)
                        {
                            result = _targetsList[i];
                            nearestDist = hit.distance;
                        }
                    }
                }
            }
        }
        return (result);
    }

    public void Init()
    {
        _myMapActiveObject = GetComponent<MapActiveObject>();
        // Example: GunFireAngle 90 gives Cos(π/2) = 0.
        _minCos = Mathf.Cos(GunFireAngle * Mathf.Deg2Rad);
        _shotDelay = new WaitForSeconds(FireDelay);
        _shooting = false;
        // This also stops an unfinished ShotCoroutine, which would then never clear _shooting.
        // That is why _shooting is reset first, and why calling Init again restarts the target
        // check cleanly.
        StopAllCoroutines();
        _targetCheckCoroutine = StartCoroutine("CheckTargetCoroutine");
        _initialized = true;
    }

    public MapActiveObject Target { get { return _target; } }
    private IEnumerator CheckTargetCoroutine()
    {
        // The 1–1.05 factor is drawn once per coroutine run and reused for every wait. With a 1 s
        // delay, each unit waits a fixed time between 1 and 1.05 s, so units started together
        // drift apart.
        var checkDelay = new WaitForSeconds(TargetCheckDelay * Random.Range(1f, 1.05f));
        yield return checkDelay;

        while (true)
        {
            if (_myMapActiveObject.isActive)
            {
                // While the object is inactive, _target keeps its last value and is not cleared.
                _target = GetTarget();
            }
            yield return checkDelay;
        }
    }

    void FixedUpdate()
    {
        if (!_initialized) return;

        // OnlyTargetCheck units keep refreshing Target through the coroutine but never turn or
        // fire.
        if (OnlyTargetCheck || !_myMapActiveObject.isActive || _myMapActiveObject.PowerOff)
            return;

        //таймеры стрельбы
        _reloadTime -= Time.fixedDeltaTime;
        _queueDelay -= Time.fixedDeltaTime;

        //если есть цель и объект стоит перед целью
        if (!_shooting && _target != null)
        {
            //вращение орудия
            RotateTo(_target.center, GunRotateSpeed * Time.fixedDeltaTime);

            //если отзарядка прошла
            if (_reloadTime <= 0 && _queueDelay <= 0)
            {
                //если очередь израсходована
                if (_queueCount < 1)
                {
                    //задержка на стрельбу
                    _queueDelay = QueueDelay;
                    _queueCount = QueueCount;
                }
                else
                {
                    //вычисяем направленность оружия к цели
                    var direction = _target.center - GunPosition.position;
                    var forwardV = Vector3.Project(direction, GunPosition.forward);
                    // Projecting the direction onto a unit forward and dividing by its length
                    // gives the cosine of the angle between them. Example: a target 60° off the
                    // gun axis gives 0.5, which is above 0 for a 90° cone, so the gun fires.
                    var result = Vector3.Dot(forwardV, GunPosition.forward) / direction.magnitude;

                    if (result > _minCos)
                    {
                        //шот
                        StartCoroutine("ShotCoroutine");
                    }
                }
            }
        }
    }

    /// <summary>
    /// A speed of 0 snaps straight to the target. A positive speed turns at most that many degrees
    /// per call. The local Euler angles are then passed through Utils.NormolizedAngle and clamped
    /// axis by axis.
    /// </summary>
    private void RotateTo(Vector3 position, float speed = 0)
    {
        //вращение оружия
        for (int i = 0; i < GunRotate.Length; i++)
        {
            var direction = (position - GunRotate[i].position);
            //вращение
            if (speed > 0)
                GunRotate[i].rotation = Quaternion.RotateTowards(GunRotate[i].rotation, Quaternion.LookRotation(direction, GunRotate[i].parent.up), speed);
            else
                GunRotate[i].rotation = Quaternion.LookRotation(direction, GunRotate[i].parent.up);

            //вычисляем yaw и pitch
            direction = Utils.NormolizedAngle(GunRotate[i].localEulerAngles);

            //ограничение вращения графона
            if (direction.x > GunRotateMax[i].x)
                direction.x = GunRotateMax[i].x;
            else if (direction.x < GunRotateMin[i].x)
                direction.x = GunRotateMin[i].x;

            if (direction.y > GunRotateMax[i].y)
                direction.y = GunRotateMax[i].y;
            else if (direction.y < GunRotateMin[i].y)
                direction.y = GunRotateMin[i].y;

            if (direction.z > GunRotateMax[i].z)
                direction.z = GunRotateMax[i].z;
            else if (direction.z < GunRotateMin[i].z)
                direction.z = GunRotateMin[i].z;

            //обратное преобразование в локальные координаты
            GunRotate[i].localEulerAngles = direction;
        }
    }

    IEnumerator ShotCoroutine()
    {
        _shooting = true;
        yield return _shotDelay;

        // If the object was deactivated during FireDelay, no bullet is fired. Reload and burst
        // counting still go ahead below.
        if (_myMapActiveObject.isActive)
        {
            // The aim point is the gun's forward plus a random offset of up to ±Scatter on each
            // axis, scaled by AttackRadius. With Scatter 0.03 and radius 100, the shot lands up to
            // 3 units off per axis at 100 units away.
            BulletController.Launch(
                BulletType,
                GunPosition.position,
                GunPosition.position + (GunPosition.forward + new Vector3(Random.Range(-Scatter, Scatter), Random.Range(-Scatter, Scatter), Random.Range(-Scatter, Scatter))) * AttackRadius,
                Random.Range(MinDamage, MaxDamage),
                _myMapActiveObject.faction,
                300,
                _myMapActiveObject);

            Dordevel.SoundManager.Play(ShootSounds, _myMapActiveObject.center, false);
        }

        _reloadTime = ReloadTime;
        // Once this reaches 0, the next ready FixedUpdate refills the burst and starts the
        // QueueDelay pause.
        _queueCount--;

        // Cleared last, so FixedUpdate cannot start the next shot until this one has fully
        // finished.
        _shooting = false;
    }

    public bool HasTarget()
    {
        return (_target != null);
    }
}
