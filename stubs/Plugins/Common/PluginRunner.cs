// Drives the plug-in stand-ins on the engine's frames (no plug-in of its own): a hidden object kept across scenes.
using System;
using UnityEngine;

internal class PluginRunner : MonoBehaviour
{
    static PluginRunner current;

    // Created on first use; a new world (the old runner destroyed) drops the tweens of the old one.
    internal static void Ensure()
    {
        if (current != null)
        {
            return;
        }
        DG.Tweening.DOTween.Clear();
        GameObject go = new GameObject("[Plugins]");
        DontDestroyOnLoad(go);
        current = go.AddComponent<PluginRunner>();
    }

    // Runs the action at the start of the next frame, through the engine's own later-frame queue.
    internal static void NextFrame(Action action)
    {
        EngineHost.NextFrame(action);
    }

    void Update()
    {
        DG.Tweening.DOTween.Step(Time.deltaTime);
    }
}
