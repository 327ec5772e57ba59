/*
 * Holds the references for one list entry: two profile pictures and a text label.
 */
using TMPro;
using UnityEngine;

public class UIPlannedEvent : MonoBehaviour
{
	public UIProfilePicture characterPic1;

	public UIProfilePicture characterPic2;

	public TextMeshProUGUI text;
}
