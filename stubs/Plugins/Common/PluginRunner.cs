// Drives the plug-in stand-ins on the engine's frames (no plug-in of its own): a hidden object kept across scenes.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginRunner : MonoBehaviour
{
    static PluginRunner current;
    static readonly List<KeyValuePair<int, Action>> later = new List<KeyValuePair<int, Action>>();

    // Created on first use; a new world (the old runner destroyed) drops what was left of the old one.
    internal static void Ensure()
    {
        if (current != null)
        {
            return;
        }
        later.Clear();
        DG.Tweening.DOTween.Clear();
        GameObject go = new GameObject("[Plugins]");
        DontDestroyOnLoad(go);
        current = go.AddComponent<PluginRunner>();
    }

    // Runs the action in the Update of a frame after this one.
    internal static void NextFrame(Action action)
    {
        Ensure();
        later.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
    }

    void Update()
    {
        List<KeyValuePair<int, Action>> due = later.FindAll(item => item.Key < Time.frameCount);
        later.RemoveAll(item => item.Key < Time.frameCount);
        foreach (KeyValuePair<int, Action> item in due)
        {
            item.Value();
        }
        DG.Tweening.DOTween.Step(Time.deltaTime);
    }
}
