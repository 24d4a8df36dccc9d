/*
 * Game state that adds nothing to JetsGameState's own behavior.
 */
using UnityEngine;

public class AmsterdamGameState : JetsGameState
{
}
