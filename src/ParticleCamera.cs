/*
 * Renders a camera into a screen-sized RenderTexture for display elsewhere. Awake disables the
 * camera so it draws nothing. StartCapturingParticles later sets its orthographic size and target
 * texture and enables it. OnDestroy destroys the texture.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ParticleCamera : MonoBehaviour
{
    private RenderTexture _renderTexture;
    private Camera        myCam;

    private void Awake()
    {
        myCam = gameObject.GetComponent<Camera>();

        if (myCam == null)
        {
            Jets.Log("ParticleCamera not found!");
            return;
        }

        myCam.enabled = false;

        
    }

    public void StartCapturingParticles(float cameraScalar)
    {
        if (myCam == null)
        {
            Jets.Log("ParticleCamera not found!");
            return;
        }
        else
        {
            Jets.Log("ParticleCamera found!");

            if (myCam.isOrthoGraphic == false)
            {
                Jets.LogError("The particle camera must be orthographic in order to work.");
            }

            // Screen.height / 2 is integer division. At 1080 px height and a scalar of 1 the size
            // is 540, so one world unit covers one pixel. A scalar of 2 gives 270 and two pixels
            // per unit.
            myCam.orthographicSize = Screen.height / 2;
            myCam.orthographicSize /= cameraScalar;

            // Has a 24-bit depth buffer and ARGB32 color.
            _renderTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
            myCam.targetTexture = _renderTexture;
        
            myCam.enabled = true;
        }
    }

    private void OnDestroy()
    {
        // Garbage Collect
        if (_renderTexture != null)
        {
            Destroy(_renderTexture);
        }
    }

}
