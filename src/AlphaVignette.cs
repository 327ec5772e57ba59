/*
 * Blits the camera image through renderMaterial each frame, remapping intensity so 0 stays 0 and
 * 0.5 becomes 1.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AlphaVignette : MonoBehaviour
{
    public Material renderMaterial;
    public float intensity = 1f;
    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        renderMaterial.SetFloat("_Intensity", 1f / (1f - intensity) - 1f);
        Graphics.Blit(source, destination, renderMaterial);
    }
}
