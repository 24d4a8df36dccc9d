/*
 * Swipe callback that takes a raw Vector2 direction instead of a SwipeDirections value.
 */
using UnityEngine;

public delegate void SwipeDelegate(Vector2 direction);
