/*
 * Manages a row of indicator lights held in parallel arrays. Populate shows as many lights as
 * needed and resets them, SetActiveLight pulses one light, and SetLightState replaces a light's
 * pulse with a green or red result.
 */
using UnityEngine;
using UnityEngine.UI;

public class JarOpenerLights : MonoBehaviour
{
    public GameObject[] lights;
	public Image[] onLights;
	public UIImage[] lightSlots;
	public UIImage[] lightResults;

    public void Populate(int numOfLights)
    {
        // The loop runs over lights.Length and indexes the other three arrays the same way, so
        // they must be at least as long.
        for (int i = 0; i < lights.Length; i++)
        {
            SceneToolbox.SetActive(lights[i], i < numOfLights);
            SceneToolbox.SetActive(onLights[i].gameObject, false);
            SceneToolbox.SetActive(lightResults[i].gameObject, false);
            lightSlots[i].ChangeSprite("point_slot");
        }
    }

    public void SetActiveLight(int index)
    {
        Debug.Log("setting light to active " + index);

		int i;
		// Every pulse is stopped and hidden first so only the chosen light pulses. Its result is
		// then hidden and its slot sprite reset.
		for (i = 0; i < onLights.Length; i++)
        {
            LeanTween.cancel(onLights[i].gameObject);
			onLights[i].color = new Color(1f, 1f, 1f, 0f);
			SceneToolbox.SetActive(onLights[i].gameObject, false);
        }

		lightSlots[index].ChangeSprite("point_slot");
		SceneToolbox.SetActive(lightResults[index].gameObject, false);

		SceneToolbox.SetActive(onLights[index].gameObject, true);
		LeanTween.cancel(onLights[index].gameObject);
		// Fades alpha from 0 to 1 over 0.5 s and back, repeating until cancelled.
		LTDescr lt = LeanTween.alpha(onLights[index].rectTransform, 1f, 0.5f);
		lt.setLoopPingPong();
	}

	public void SetLightState(int index, bool correct)
    {
		Debug.Log("setting light to "  + correct + " " + index);

        LeanTween.cancel(onLights[index].gameObject);
        SceneToolbox.SetActive(onLights[index].gameObject, false);

		SceneToolbox.SetActive(lightResults[index].gameObject, true);

		if(correct)
		{
			lightResults[index].ChangeSprite("point_green");
			lightSlots[index].ChangeSprite("point_slot_green");
		}
		else
		{
			lightResults[index].ChangeSprite("point_red");
			lightSlots[index].ChangeSprite("point_slot_red");
		}
	}

	public void TurnResultLightOn(int index, bool on)
	{
		SceneToolbox.SetActive(lightResults[index].gameObject, on);
	}

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }
}
