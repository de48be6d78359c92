// Stand-in for the Amplitude analytics plug-in: each event is written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Amplitude
{
    static Amplitude instance;
    public static Amplitude Instance { get { return instance ?? (instance = new Amplitude()); } }

    public void logEvent(string eventName) { Debug.Log("Amplitude: " + eventName); }

    public void logEvent(string eventName, IDictionary<string, object> eventProperties)
    {
        Debug.Log("Amplitude: " + eventName + " {" + string.Join(", ", eventProperties.Select(p => p.Key + ": " + p.Value)) + "}");
    }
}
