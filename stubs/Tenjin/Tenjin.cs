// Stand-in for the Tenjin SDK (global namespace), an install-attribution service: plain, prints each call.
using System;
using System.Collections.Generic;

public static class Tenjin
{
    static BaseTenjin _instance;

    public static BaseTenjin getInstance(string apiKey)
    {
        if (_instance == null)
            _instance = new BaseTenjin();
        return _instance;
    }
}

public class BaseTenjin
{
    internal BaseTenjin() { }

    static void Print(string line) => Console.WriteLine("[Tenjin] " + line);

    public void OptInParams(List<string> parameters) => Print("opt in " + string.Join(",", parameters));
    /// <summary>
    /// These calls only print, while the Tenjin SDK sends connects and events to the Tenjin
    /// service.
    /// </summary>
    public void Connect() => Print("connect");
    public void SendEvent(string eventName) => Print(eventName);
    public void SendEvent(string eventName, string eventValue) => Print(eventName + " " + eventValue);
}
