/*
 * Image effect that layers cloud shadows and clouds over the main render. A secondary camera draws
 * the cloud layer into a texture, which is passed through a vignette material and composited onto
 * the frame. Vignette strength follows the zoom camera's zoom level. The clouds shader also
 * receives a screen offset derived from a fixed iso-space light point projected to the viewport.
 * Material copies and two temporary render textures are created on demand and released in
 * OnDestroy.
 */
using IsoTools;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(Camera))]
public class RenderCloudsCamera : PostEffectsBase
{
    public Camera sourceCamera;
    public Material renderMaterial;
    public Material shadowRenderMaterial;
    public Material cloudsRenderMaterial;

    public ZoomCamera zoomCamera;

    public bool enableClouds = true;
    public Color cloudsColor = new Color(1, 1, 1, 0.5f);
    public float minVignetteIntensity = 1f;
    public float maxVignetteIntensity = 1f;
    public float minCloudsAlphaFactor = 0.6f;
    public bool enableShadows = true;
    public float shadowVignetteIntensityOffset = 0.1f;
    public Vector2 shadowOffset = new Vector2(0, 2f);
    public Color shadowColor = new Color(0.0f, 0.0f, 0.0f, 0.8f);
    public Color clearColor = new Color(0f, 0f, 0f, 0f);

    private float currentVignetteIntensity = 1f;

    public RenderTexture clouds;
    public RenderTexture temp;

    private IsoWorld isoWorld;
    private Material renderMat;
    private Material shadowMat;
    private Material cloudsMat;

    void Awake()
    {
        if(Application.isPlaying)
        {
            var toBeFreed = SystemInfo.systemMemorySize <= 1024;
            toBeFreed = true;

            if (toBeFreed)
            {
                SceneToolbox.SetActive(sourceCamera.gameObject, false);
                sourceCamera.enabled = false;
                enabled = false;

            }
            else
            {
                SceneToolbox.SetActive(sourceCamera.gameObject, true);
                sourceCamera.enabled = true;
            }
        }
    }

    /// <summary>
    /// Runs every frame before drawing; it also creates per-instance copies of the three materials,
    /// so the per-frame property changes do not touch the shared material assets.
    /// </summary>
    public override bool CheckResources ()
    {
        CheckSupport (false, true);

        if(isoWorld == null)
        {
            isoWorld = zoomCamera.GetComponent<IsoWorld>();
        }

        if(renderMat == null)
        {
            renderMat = new Material(renderMaterial);
        }

        if(shadowMat == null)
        {
            shadowMat = new Material(shadowRenderMaterial);
        }

        if(cloudsMat == null)
        {
            cloudsMat = new Material(cloudsRenderMaterial);
        }

        if (!isSupported)
        {
            ReportAutoDisable();
        }

        return isSupported;
    }

    void OnRenderImage (RenderTexture source, RenderTexture destination)
    {
        // Outside play mode, or when unsupported, the frame is passed through untouched.
        if(!Application.isPlaying || !CheckResources())
        {
            Graphics.Blit(source, destination);
            return;
        }

        // The unmodified frame is copied first; the shadow and cloud blits then draw over it.
        Graphics.Blit(source, destination);

        // Both textures are allocated together on the first processed frame at that frame's size,
        // depth and format, and kept until OnDestroy.
        if(clouds == null)
        {
            clouds = RenderTexture.GetTemporary(source.width, source.height, source.depth, source.format);
            temp = RenderTexture.GetTemporary(source.width, source.height, source.depth, source.format);
        }

        // Normalises zoom to 0..1; for example, min 5, max 15 and zoom 10 give t = 0.5, which puts
        // the intensity halfway between its min and max.
        float t = Mathf.Clamp01((zoomCamera.ZoomSize - zoomCamera.minZoomSize) / (zoomCamera.maxZoomSize - zoomCamera.minZoomSize));
        currentVignetteIntensity = Mathf.Lerp(minVignetteIntensity, maxVignetteIntensity, t);

        if(!Application.isPlaying)
        {
            currentVignetteIntensity = maxVignetteIntensity;
        }
		
		// Projects iso point (1,1,0) to the screen, sets its z to -100, then converts it to
		// viewport space; the offset from the centre, such as (0.2, -0.1) for (0.7, 0.4), goes to
		// the clouds shader.
		Vector3 staticLightPosBasePos = isoWorld.IsoToScreen(new Vector3(1, 1, 0));
        Vector3 staticLightPos = IsoUtils.Vec3ChangeZ(staticLightPosBasePos, -100);
        Vector3 shaderLightPos = zoomCamera.Camera.WorldToViewportPoint(staticLightPos);
        Vector4 screenOffset = new Vector4(shaderLightPos.x - 0.5f, shaderLightPos.y - 0.5f, 0, 0);

        if (enableShadows)
        {
            Graphics.SetRenderTarget(temp);
            GL.Clear(true, true, new Color(0f, 0f, 0f, 0f));

            // Rendering the cloud layer from a displaced camera position makes the shadow copy sit
            // offset from the clouds.
            sourceCamera.transform.localPosition = new Vector3(shadowOffset.x, shadowOffset.y, 0f);

            sourceCamera.targetTexture = clouds;
            sourceCamera.Render();

            RenderTexture.active = clouds;

            renderMat.SetTexture("_MainTex", clouds);
            // With intensity 0.5 and the 0.1 offset this is 1/0.6 - 1, about 0.67, against the 1.0
            // the clouds pass gets from 1/0.5 - 1.
            renderMat.SetFloat("_Intensity", (1f / (1f - currentVignetteIntensity + shadowVignetteIntensityOffset)) - 1f);
            renderMat.SetFloat("_Alpha", minCloudsAlphaFactor);
            Graphics.Blit(clouds, temp, renderMat);

            shadowMat.SetTexture("_MainTex", temp);
            shadowMat.SetFloat("_Intensity", 1f);
            shadowMat.SetColor("_TintColor", shadowColor);

            RenderTexture.active = temp;
            // Shadows reach the destination before the clouds pass, so clouds are drawn over them.
            Graphics.Blit(temp, destination, shadowMat);
        }

        if (enableClouds)
        {
            // The camera is reset to its origin so the clouds themselves are not offset.
            sourceCamera.transform.localPosition = new Vector3(0, 0, 0);

            sourceCamera.targetTexture = clouds;
            sourceCamera.Render();

            Graphics.SetRenderTarget(temp);
            GL.Clear(true, true, clearColor);

            // _Color and _ScreenOffset are set only in this pass, so the next frame's shadow pass
            // uses the values left on renderMat from this one.
            renderMat.SetTexture("_MainTex", clouds);
            renderMat.SetFloat("_Intensity", (1f / (1f - currentVignetteIntensity)) - 1f);
            renderMat.SetColor("_Color", cloudsColor);
            renderMat.SetFloat("_Alpha", minCloudsAlphaFactor);
            renderMat.SetVector("_ScreenOffset", screenOffset);

            Graphics.Blit(clouds, temp, renderMat);

            cloudsMat.SetTexture("_MainTex", temp);

            Graphics.Blit(temp, destination, cloudsMat);
        }
    }

    /// <summary>
    /// Releases the temporary textures and material copies made by OnRenderImage and
    /// CheckResources.
    /// </summary>
    void OnDestroy()
    {
        if(clouds != null)
        {
            RenderTexture.ReleaseTemporary(clouds);
            RenderTexture.ReleaseTemporary(temp);
        }

        if(renderMat != null)
        {
            Destroy(renderMat);
        }

        if(shadowMat != null)
        {
            Destroy(shadowMat);
        }

        if(cloudsMat != null)
        {
            Destroy(cloudsMat);
        }
    }
}
