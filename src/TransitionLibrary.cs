/*
 * Root of the transition configuration, read from an XML text asset in Resources. Name lookups
 * scan their list and return the first match or null. GetPresetFromScene chains three lookups: the
 * current scene state's mapping, then its entry for the new scene state, then the preset named
 * there. Loading passes every TransitionArgs subclass to the XmlSerializer so derived argument
 * types can be read back.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using System.IO;
using System.Collections.Generic;

[Serializable]
public class TransitionLibrary
{
    /// <summary>
    /// Relative to a Resources folder and without extension, as Resources.Load expects.
    /// </summary>
    public static string TransitionsFilePath = "Transitions/data";

    public List<TransitionData> Transitions = new List<TransitionData>();

    public List<TransitionPreset> TransitionPresets = new List<TransitionPreset>();

    public List<TransitionLoadType> TransitionLoadTypes = new List<TransitionLoadType>();

    public List<SceneStateTransitions> StateTransitionsCollection = new List<SceneStateTransitions>();

    public TransitionData GetTransitionData(string transitionName)
    {
        foreach(var tData in Transitions)
        {
            if(tData.Name == transitionName)
            {
                return tData;
            }
        }

        return null;
    }

    public TransitionPreset GetPresetByName(string presetName)
    {
        foreach (var tPreset in TransitionPresets)
        {
            if (tPreset.Name == presetName)
            {
                return tPreset;
            }
        }

        return null;
    }

    public TransitionPreset GetPresetFromScene(string currentScene, string newScene)
    {
        foreach(var stateTransition in this.StateTransitionsCollection)
        {
            if(stateTransition.SceneState == currentScene)
            {
                foreach(var transition in stateTransition.Transitions)
                {
                    if(transition.ToSceneState == newScene)
                    {
                        // Returns at the first matching destination, so a preset name that cannot
                        // be found gives null without trying further entries.
                        return GetPresetByName(transition.TransitionPreset);
                    }
                }
            }
        }
        return null;
    }

    public TransitionLoadType GetLoadType(string loadTypeName)
    {
        foreach (var loadType in this.TransitionLoadTypes)
        {
            if (loadType.Name == loadTypeName)
            {
                return loadType;
            }
        }
        return null;
    }

    public static Type[] GetTransitionArgsTypes()
    {
        // Only the assembly that defines TransitionArgs is scanned.
        var types = typeof(TransitionArgs).Assembly.GetTypes();
        var typeList = new List<Type>();
        for (int i = 0; i < types.Length; i++)
        {
            // IsSubclassOf excludes TransitionArgs itself, which the serializer already knows as a
            // field type.
            bool isCorrectType = types[i].IsSubclassOf(typeof(TransitionArgs));
            if (!isCorrectType)
            {
                continue;
            }

            typeList.Add(types[i]);
        }
        return typeList.ToArray();
    }

    public static TransitionLibrary LoadDataObject() 
    {
        // This full path is only used in the log message; loading goes through Resources.
        string filePath = Application.dataPath + "/Resources/" + TransitionsFilePath;
        TransitionLibrary transitionData = null;
        var types = GetTransitionArgsTypes();
        try
        {
            var serializer = new XmlSerializer(typeof(TransitionLibrary), types);
            var dataAsTextAsset = Resources.Load(TransitionsFilePath) as TextAsset;
            // A missing asset makes the cast yield null and .text throw. That exception is caught
            // like a parse error, and the method returns null.
            transitionData = (TransitionLibrary)serializer.Deserialize(new StringReader(dataAsTextAsset.text));
        }
        catch (Exception ex)
        {
            Jets.Log("Could not deserialize xml at filepath: " + filePath + ", ex=" + ex);
        }
        return transitionData;
    }
}

[Serializable]
public class TransitionArgs
{
    public float From = 0.0f;
    public float To = 1.0f;
    public float Duration = 1.0f;
    public Color Color = Color.white;
}
