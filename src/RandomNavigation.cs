/*
 * Keeps one scene-wide instance that turns four corner markers into line equations on the ground
 * plane. Static callers can then test whether a point lies inside that quadrilateral and pick
 * random NavMesh points near a target. After OnDestroy, CheckBorder returns false and center
 * returns zero.
 */
using UnityEngine;
using UnityEngine.AI;

public class RandomNavigation : MonoBehaviour {
    private static RandomNavigation _instantiate;
    public Transform LeftTop;
    public Transform RightTop;
    public Transform LeftBot;
    public Transform RightBot;
    public Transform Center;
    private Vector3 _upOffset = new Vector3(0f, 50f, 0f);
    Vector3 _leftKoef, _rightKoef, _topKoef, _botKoef;

    public static Vector3 center {
        get { return _instantiate == null ? Vector3.zero : _instantiate.Center.position; }
    }

    void Awake() {
        _instantiate = this;
        _leftKoef = GetKoef(LeftTop.position, LeftBot.position);
        _rightKoef = GetKoef(RightTop.position, RightBot.position);
        _topKoef = GetKoef(LeftTop.position, RightTop.position);
        _botKoef = GetKoef(LeftBot.position, RightBot.position);
    }

    /// <summary>
    /// Gives (a, b, c), stored in x, y, z, for the line a*x + b*z + c = 0 through both points. For
    /// example, (0,0,0) and (0,0,10) give (-10, 0, 0), which is the line x = 0.
    /// </summary>
    Vector3 GetKoef (Vector3 point, Vector3 point2) {
        Vector3 result = Vector3.zero;
        result.x = point.z - point2.z;
        result.y = point2.x - point.x;
        result.z = point.x * point2.z - point2.x * point.z;
        return result;
    }

    void OnDestroy() {
        _instantiate = null;
    }


    /// <summary>
    /// Solves each edge line at the point's other coordinate: x must fall between the left and
    /// right edges, and z between the bottom and top edges. The left and right corner pairs must
    /// differ in z, and the top and bottom pairs in x, or a divisor is zero.
    /// </summary>
    public static bool CheckBorder (Vector3 point) {
        if (_instantiate == null) return false;
        return point.x > (-_instantiate._leftKoef.y * point.z - _instantiate._leftKoef.z) / _instantiate._leftKoef.x &&
            point.x < (-_instantiate._rightKoef.y * point.z - _instantiate._rightKoef.z) / _instantiate._rightKoef.x &&
            point.z < (-_instantiate._topKoef.x * point.x - _instantiate._topKoef.z) / _instantiate._topKoef.y &&
            point.z > (-_instantiate._botKoef.x * point.x - _instantiate._botKoef.z) / _instantiate._botKoef.y;
    }

    /// <summary>
    /// Makes up to ten tries. Each stretches the basePoint-to-point vector by up to deltaDistance,
    /// shifts it sideways along its horizontal perpendicular by up to deltaSide, and snaps the
    /// result to the NavMesh within deltaDistance. If every try misses, point is returned
    /// unchanged.
    /// </summary>
    public static Vector3 GetPoint(Vector3 basePoint, Vector3 point, float deltaDistance, float deltaSide) {
        for (int i = 0; i < 10; i++) {
            var lenght = Random.Range(-deltaDistance, deltaDistance);
            var direction = point - basePoint;
            direction += direction.normalized * lenght;
            var avaliableSide = Random.Range(-deltaSide, deltaSide);
            var dirToSide = new Vector3(direction.z, 0f, -direction.x);
            direction += dirToSide.normalized * avaliableSide;
            NavMeshHit hit;
            if (NavMesh.SamplePosition(basePoint + direction, out hit, deltaDistance, NavMesh.AllAreas)) {
                return hit.position;
            }
        }
        return point;
    }
}
