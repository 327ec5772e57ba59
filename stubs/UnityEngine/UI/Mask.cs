// Stand-in for Unity UI (UnityEngine.UI): Mask, which clips its children; with nothing drawn it is only
// a component that can be enabled and disabled.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Mask : MonoBehaviour
    {
    }
}
