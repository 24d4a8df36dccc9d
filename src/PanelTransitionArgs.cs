/*
 * Serializable transition arguments naming a panel animation and whether to hide the panel when it
 * finishes.
 */
using System;
using UnityEngine;

[Serializable]
public class PanelTransitionArgs : TransitionArgs
{
  public string PanelAnimation = string.Empty;
  public bool HideAtAnimationFinish;
}
