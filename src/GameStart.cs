using UnityEngine;

/// <summary>
/// The game's start: what Unity's first scene held, the managers' prefab, is brought into the scene.
/// </summary>
public static class GameStart
{
    [RuntimeInitializeOnLoadMethod]
    static void Start()
    {
        Object.Instantiate(Resources.Load("ManagersSystem"));
    }
}
