/*
 * Stores the frame rate of each of the last ten frames from realtime deltas in a ring buffer, and
 * AvgFPS averages them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class FPSChecker : MonoBehaviour
{
  private int counter;
  public float[] FPS;

  private float lastFpsCheck;

  void Start()
  {
    lastFpsCheck = Time.realtimeSinceStartup;
    counter = 0;
    FPS = new float[10];
  }

  void Update()
  {
    FPS[counter] = 1 / (Time.realtimeSinceStartup - lastFpsCheck);
    lastFpsCheck = Time.realtimeSinceStartup;
    // The index wraps from 9 back to 0.
    counter = (counter + 1) % 10;
  }

  public float AvgFPS
  {
    // Slots not yet written still count as 0.
    get { return FPS.Average(); }
  }
}
