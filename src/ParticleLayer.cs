/*
 * Shows a camera's render target on this RawImage. The texture is copied every LateUpdate, so the
 * image picks it up whenever the camera gets one.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class ParticleLayer : MonoBehaviour
{
    [SerializeField]
    private Camera   _particleCamera;
    private RawImage _particleImage;


    private void Awake()
    {
        _particleImage = GetComponent<RawImage>();
        // White leaves the texture's colors untinted.
        _particleImage.color = Color.white;

    }

    private void LateUpdate()
    {
        if (_particleCamera.targetTexture == null)
        {
            return;
        }

        if (_particleImage == null)
        {
            return;
        }

        _particleImage.texture = _particleCamera.targetTexture;
    }
}
