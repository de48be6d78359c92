using System.Linq;
using UnityEngine;

public class FPSAnalitics : MonoBehaviour
{
    private int counter;
    private float[] times;

    private const float fpsMeasurePeriod = 0.5f;
    private int m_FpsAccumulator;
    private float m_FpsNextPeriod;
    private int m_CurrentFps;

    void Start()
    {
        m_FpsNextPeriod = Time.realtimeSinceStartup + fpsMeasurePeriod;
        counter = 0;
        times = new float[10];
    }

    void Update()
    {
        if (counter >= times.Length)
            return;
        // measure average frames per second
        m_FpsAccumulator++;
        if (Time.realtimeSinceStartup > m_FpsNextPeriod)
        {
            m_CurrentFps = (int) (m_FpsAccumulator/fpsMeasurePeriod);
            m_FpsAccumulator = 0;
            m_FpsNextPeriod += fpsMeasurePeriod;

            times[counter] = m_CurrentFps;

            counter++;

            if (counter == times.Length)
            {
                Amplitude.Instance.logEvent("GameFPS", new System.Collections.Generic.Dictionary<string, object> { { StaticData.CurrentScene, times.Average() } });
                Destroy(gameObject);
            }
        }
    }
}
