// Stand-in for the cross-promotion SDK's ModuleManager: screen events are recorded and logged.
using System.Collections.Generic;
using UnityEngine;

public class ModuleManager
{
    public static ModuleManager Instance { get; } = new ModuleManager();
    public readonly List<string> Modules = new List<string>();   // event names given to EnterModule, in order

    public void EnterModule(string eventName, bool isShowCBCP)
    {
        Modules.Add(eventName);
        Debug.Log("Screen event: " + eventName + (isShowCBCP ? " with cross-promo" : ""));
    }
}
