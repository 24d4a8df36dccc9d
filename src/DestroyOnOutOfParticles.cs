using UnityEngine;

/// <summary>
/// Destroys its GameObject once none of the particle systems on it or below it is playing any
/// more. Looping systems keep playing, so they are never removed by this.
/// </summary>
public class DestroyOnOutOfParticles : MonoBehaviour
{
    void Update()
    {
        ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < systems.Length; i++)
        {
            if (systems[i].isPlaying)
                return;
        }
        Destroy(gameObject);
    }
}
