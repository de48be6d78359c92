/*
 * Measures frame rate in half-second windows of real time. After ten readings it logs their
 * average to Amplitude, keyed by the current scene name, and then destroys its own game object.
 */
using System.Linq;
using UnityEngine;

public class FPSAnalitics : MonoBehaviour
{
    private int counter;
    private float[] fpsReadings;

    private const float fpsMeasurePeriod = 0.5f;
    private int m_FpsAccumulator;
    private float m_FpsNextPeriod;
    private int m_CurrentFps;

    void Start()
    {
        m_FpsNextPeriod = Time.realtimeSinceStartup + fpsMeasurePeriod;
        counter = 0;
        fpsReadings = new float[10];
    }

    void Update()
    {
        if (counter >= fpsReadings.Length)
            return;
        // measure average frames per second
        m_FpsAccumulator++;
        if (Time.realtimeSinceStartup > m_FpsNextPeriod)
        {
            // Frames in the window divided by its length, so 30 frames in 0.5 s gives 60.
            m_CurrentFps = (int) (m_FpsAccumulator/fpsMeasurePeriod);
            m_FpsAccumulator = 0;
            // Advancing by the period, rather than resetting from the current time, keeps the
            // windows evenly spaced.
            m_FpsNextPeriod += fpsMeasurePeriod;

            fpsReadings[counter] = m_CurrentFps;

            counter++;

            if (counter == fpsReadings.Length)
            {
                Amplitude.Instance.logEvent("GameFPS", new System.Collections.Generic.Dictionary<string, object> { { StaticData.CurrentScene, fpsReadings.Average() } });
                Destroy(gameObject);
            }
        }
    }
}
