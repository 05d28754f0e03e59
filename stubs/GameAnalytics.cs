// Stand-in for the GameAnalytics SDK (its server can't be reached here): it keeps the keys and the
// queued events and reports each event; ForceSubmit sends the queue, which here means reporting
// and emptying it.
using System.Collections.Generic;
using UnityEngine;

public class GA
{
    public static GA_API API = new GA_API();
}

public class GA_API
{
    public GA_Design Design = new GA_Design();
    public GA_Submit Submit = new GA_Submit();
}

public class GA_Design
{
    public void NewEvent(string eventName)
    {
        GA_Queue.queue.Add(eventName);
        Engine.Report("analytics event: " + eventName);
    }

    public void NewEvent(string eventName, float eventValue)
    {
        GA_Queue.queue.Add(eventName + " " + eventValue);
        Engine.Report("analytics event: " + eventName + " " + eventValue);
    }
}

public class GA_Submit
{
    public string gameKey;
    public string secretKey;

    public void SetupKeys(string gameKey, string secretKey)
    {
        this.gameKey = gameKey;
        this.secretKey = secretKey;
        Engine.Report("analytics keys: " + gameKey);
    }
}

public static class GA_Queue
{
    public static List<string> queue = new List<string>();

    public static void ForceSubmit()
    {
        Engine.Report("analytics submit: " + string.Join(", ", queue));
        queue.Clear();
    }
}
