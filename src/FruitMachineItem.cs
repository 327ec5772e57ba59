using UnityEngine;
using TMPro;
using DG.Tweening;

/// <summary>
/// One cell on a fruit machine wheel; the wheel recycles it by clearing on once it scrolls below
/// min.
/// </summary>
public class FruitMachineItem : MonoBehaviour {
	private Transform tr;
	[HideInInspector]
	public bool on = false;
	private Transform parentObject;
	public Animation anim;
	public float min = -100;
	public float max = 500;
	public GameObject background;
	public GameObject foreground;
	public UIImage sprite;
	public UIImage holdSprite;
	public UIImage nudgeSprite;
	public UIImage fruitSprite;
	public TextMeshProUGUI label;
	public string buttonTopic;
	public int topicNumber;
	public int buttonNumber;
	public bool hold = false;
	public bool nudge = false;
	public bool resetNudge = false;
	public GameObject newTopicMarker;
 
	// Use this for initialization
	void Start () {
		tr = transform;
		// The wheel moves the grandparent, so Update adds its offset to get the item's position
		// within the reel.
		parentObject = transform.parent.parent;
	}

	public void SetIsNewTopic(bool newTopic)
	{
		SceneToolbox.SetActive(newTopicMarker, newTopic);
	}

	// Called when an item is outside of the bounds
	void OnOutside () {
		on = false;
	}

	// Update is called once per frame
	void Update () {
		// Get local position, top and bottom cannot always be calculated,
		// because the item might be moving.
		Vector3 pos = tr.localPosition + parentObject.localPosition;
		
		// Only an item still marked on is released, so each pass below min frees it once for the
		// wheel to refill.
		if (pos.y < min && on) {
			OnOutside();
		}
	}

	// if playAnimation is true, it plays animation, if false, it shows button instantly
	public void ActivateButton(bool playAnimation)
	{
		if (playAnimation)
		{
			anim.Play();
		}
		else
		{
			ButtonAnimationFinished();
		}
	}

	public void ButtonAnimationFinished()
	{
		// The collider stays off until the appear animation ends, so the topic cannot be picked
		// while it plays.
		GetComponent<Collider>().enabled = true;
	}
	public void DeactivateButton()
	{
		anim.Stop();
		GetComponent<Collider>().enabled = false;

		SceneToolbox.SetActive(background, false);
		SceneToolbox.SetActive(foreground, false);
	}
	public void Selected()
	{
		// A topic only counts as chosen while its background is showing; DeactivateButton hides
		// it, blocking clicks after the choice.
		if (background != null
			&& background.activeSelf)
		{
			FruitMachine machine = GetComponentInParent<FruitMachine>();
			machine.ChooseConversation(gameObject);
		}
	}
}
