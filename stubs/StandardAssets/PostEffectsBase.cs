// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects.PostEffectsBase):
// the base of a camera image effect. Headless there is no graphics device, so the support check answers
// that image effects are not supported and the effect switches itself off, as on such a device.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
        protected bool isSupported = true;

        public virtual bool CheckResources()
        {
            Debug.LogWarning("CheckResources () for " + ToString() + " should be overwritten.");
            return isSupported;
        }

        protected bool CheckSupport(bool needDepth, bool needHdr)
        {
            // No graphics device: no image effect, depth texture or HDR target can be had.
            isSupported = false;
            enabled = false;
            return isSupported;
        }

        protected void ReportAutoDisable()
        {
            Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
        }
    }
}
