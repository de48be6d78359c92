/*
 * Nested serializable data holders with no logic: a wave carries a float Time and entries pairing
 * a MinCount–MaxCount range, a Vehicles object and point array.
 */
using UnityEngine;

public class EnemyRespController : MonoBehaviour
{
    [System.Serializable]
    public class SurvivalWave
    {
        public EnemyRespCount[] EnemyResp;
        public float Time;
    }

    [System.Serializable]
    public class EnemyRespCount
    {       
        public int MinCount;
        public int MaxCount;
        public GameObject Vehicles;
        public EnemyRespPoint[] RespPoints;
    }   
}
