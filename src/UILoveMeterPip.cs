/*
 * Sets up one love meter pip. The background is tinted with its slot color at half intensity. The
 * pip itself is hidden when pipType is -1 and otherwise uses its own color. Pulsing enlarges the
 * pip and cycles its color between half and 1.5 times its value every 0.4 seconds in a ping-pong
 * loop.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoveMeterPip : MonoBehaviour
{
    [SerializeField]
    private UIImage bgImage;
    [SerializeField]
    private UIImage pipImage;
    [SerializeField]
    private Color[] pipColors;

    public void Init(int slotType, int pipType, bool pulse)
    {
        // Stops any earlier pulse and resets the scale so a repeated Init starts from a plain pip.
        LeanTween.cancel(pipImage.gameObject);

        pipImage.transform.localScale = Vector3.one;
        bgImage.color = pipColors[slotType] * 0.5f;
        if(pipType != -1)
        {
            SceneToolbox.SetActive(pipImage.gameObject, true);

            pipImage.color = pipColors[pipType];

            if(pulse)
            {
                pipImage.transform.localScale = new Vector3(1.75f, 1.5f, 1.5f);
                // Multiplying a Color by a float scales alpha as well, so the pulse also varies
                // transparency.
                LeanTween.value(pipImage.gameObject, pipImage.color * 0.5f, pipImage.color * 1.5f, 0.4f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong().setOnUpdateColor( (Color color) => 
                {
                    pipImage.color = color;
                });
            }
        }
        else
        {
            SceneToolbox.SetActive(pipImage.gameObject, false);
        }
    }
}
