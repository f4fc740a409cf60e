// Stand-in for GameAnalytics' GA: design events are printed to the log instead of sent.
using UnityEngine;

public static class GA
{
    public static readonly GA_API API = new GA_API();

    public class GA_API
    {
        public readonly GA_Design Design = new GA_Design();
    }

    public class GA_Design
    {
        public void NewEvent(string eventName)
        {
            Debug.Log("GA design event: " + eventName);
        }
    }
}
