/*
 * Empty marker component that carries no data or behaviour of its own.
 */
using UnityEngine;

public class TheBakeryExcludable : MonoBehaviour {
}
