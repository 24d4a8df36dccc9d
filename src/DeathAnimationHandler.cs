/*
 * Hides the airplane by disabling the renderers on its direct children, and later shows them
 * again, playing a revive sound on recovery.
 */
using UnityEngine;

public class DeathAnimationHandler
{
    private Transform myTransform;

    public DeathAnimationHandler(Transform airplane)
    {
        myTransform = airplane;
    }

    public void DestroyAnimation(Vector3 pos, Quaternion rot)
    {
        // Iterating a Transform visits only its immediate children, so renderers deeper in the
        // hierarchy keep their state.
        foreach (Transform t in myTransform)
        {
            Renderer r = t.renderer;
            if (r != null)
                r.enabled = false;
        }
    }

    public void RecoverAnimation(Vector3 pos, Quaternion rot)
    {
        foreach (Transform t in myTransform)
        {
            Renderer r = t.renderer;
            if (r != null)
                r.enabled = true;
        }
        AudioManager.Instance.Play( AudioChannelIDX.GameSceneFX, "ReviveSound", 1, false, 0, 1);
    }



    
}
