/*
 * Shows a character's compromise slots using six pre-built slot objects, with a used icon lit in
 * each slot taken up by current advice.
 */
using UnityEngine;

public class UICompromiseSlots : MonoBehaviour 
{
    public GameObject slotPrefab;

    public GameObject[] compromiseSlots;
    public GameObject[] compromiseIcons;

    private void Awake()
    {
        // Six slots are cloned from the template as its siblings, each keeping a handle to its
        // "Frame/Used Icon" child; the template itself is then hidden.
        compromiseSlots = new GameObject[6];
        compromiseIcons = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            compromiseSlots[i] = Instantiate(slotPrefab);
            SceneToolbox.SetParent(compromiseSlots[i], slotPrefab.transform.parent.gameObject, false);
            compromiseIcons[i] = compromiseSlots[i].transform.Find("Frame/Used Icon").gameObject;
        }
        SceneToolbox.SetActive(slotPrefab, false);
    }

    public void Populate(Character character)
    {
        // For example, 4 allowed slots and 2 current advice entries show slots 0 to 3, with icons
        // in slots 0 and 1. Counts above six have no further effect.
        int maxInfluenceSlots = character.GetMaxCompromiseSlots();
        for (int i = 0; i < compromiseSlots.Length; i++)
        {
            SceneToolbox.SetActive(compromiseSlots[i], i < maxInfluenceSlots);
        }
        for (int i = 0; i < compromiseIcons.Length; i++)
        {
            SceneToolbox.SetActive(compromiseIcons[i], i < character.State.adviceTracking.currentAdviceList.size);
        }
    }
}
