using UnityEngine;

/// <summary>
/// GameState representation
/// </summary>
public class GameState : BaseState
{

}
