/*
 * Shows a long vertical list while keeping only the rows near the viewport alive under the
 * content, made and released through the OnAddItem and OnRemoveItem callbacks and keyed by row
 * index. Two spacer layout elements take the height of every row above and below the live ones, so
 * the content keeps its full scroll length. Init must run first, and Update does nothing until
 * then. After that, each time the content's y position changes, Update works out which indices are
 * in view, asks for the missing rows, reorders siblings, releases rows that left the view and
 * resizes the spacers.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class FixedItemSizePooledScrollRect : ScrollRect
{
    public delegate GameObject AddGameObjectHandler(int index);
    /// <summary>
    /// Returning true means the callback has taken the object back; false leaves it to be destroyed
    /// by this class.
    /// </summary>
    public delegate bool RemoveGameObjectHander(GameObject obj);

    /// <summary>
    /// Height assumed for every row; each step in the position and spacer maths is this plus the
    /// layout group's spacing.
    /// </summary>
    public float itemSize = 100.0f;

    public AddGameObjectHandler OnAddItem;
    public RemoveGameObjectHander OnRemoveItem;

    /// <summary>
    /// Spacers kept first and last under the content, whose heights stand in for rows that are not
    /// alive.
    /// </summary>
    public LayoutElement topLayout;
    public LayoutElement bottomLayout;

    private VerticalLayoutGroup layoutGroup;
    private RectTransform _rectTransform;
    private bool init = false;
    /// <summary>
    /// Content y seen by the last recompute; Update skips the work while it stays the same.
    /// </summary>
    private float previousPositionY = 0.0f;
    private int numberOfItems;

    private int firstIndex = 0;
    private int lastIndex = 0;


    private BetterList<int> visibleIndexList = new BetterList<int>();
    private BetterList<int> indexesToRemoveList = new BetterList<int>();
    /// <summary>
    /// Live rows by index, sorted so that enumeration gives display order for the sibling pass.
    /// </summary>
    private SortedDictionary<int, GameObject> indexToObjectDict = new SortedDictionary<int, GameObject>();

    private RectTransform rectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
    }

    public void Init(int numItems)
    {
        // Repeat calls with the same count are ignored once initialised; a new count releases all
        // rows and rebuilds from index 0.
        if (!init || numItems != numberOfItems)
        {
            ResetItems();

            layoutGroup = GetComponentInChildren<VerticalLayoutGroup>();

            numberOfItems = numItems;

            firstIndex = 0;
            lastIndex = 0;

            float totalHeight = 0.0f;
            int index = 0;
            // Example: viewport 450 high, itemSize 100 and spacing 10 add 110 per row, so four
            // rows reach 440, the fifth brings 550 and the loop stops with indices 0 to 4. A null
            // from OnAddItem ends it early.
            while (totalHeight < rectTransform.rect.height)
            {
                GameObject go = OnAddItem(index);

                if (go != null)
                {
                    SceneToolbox.SetActive(go, true);
                    SceneToolbox.SetParent(go, content.gameObject, false);

                    totalHeight += itemSize + layoutGroup.spacing;

                    indexToObjectDict.Add(index, go);

                    index++;
                }
                else
                {
                    // Break loop if item not added
                    break;
                }
            }

            // If no row was added this is -1, so the bottom spacer takes the height of all
            // numberOfItems rows.
            lastIndex = index - 1;

            UpdateDummyLayoutElements();

            init = true;
        }
    }

    /// <summary>
    /// Rows for which OnRemoveItem returns false are destroyed here.
    /// </summary>
    public void ResetItems()
    {
        firstIndex = 0;
        lastIndex = 0;

        foreach (var pair in indexToObjectDict)
        {
            if (!OnRemoveItem(pair.Value))
            {
                Destroy(pair.Value);
            }
        }

        indexToObjectDict.Clear();
    }

    void Update()
    {
        if (!Application.isPlaying || !init)
        {
            return;
        }

        // An empty dictionary forces a recompute even without scrolling, so rows are asked for
        // again when every add failed.
        if (content.anchoredPosition.y != previousPositionY || indexToObjectDict.Count == 0)
        {
            visibleIndexList.Clear();

            float itemDimensionAndSpacing = itemSize + layoutGroup.spacing;
            float fullDimension = numberOfItems * itemDimensionAndSpacing;
            float visibleDimension = rectTransform.rect.height;
            float positionDimension = content.anchoredPosition.y;
            float offsetDimension = content.anchoredPosition.y % itemDimensionAndSpacing;


            // Trace with 110 per row, viewport 450, 20 rows and content y 250: the offset is 30,
            // the start is 250 - 80 = 170 and the bound is min(810, 2200) = 810, so pos runs 170,
            // 280 … 720 and the visible indices are 1 to 6.
            for (float pos = Mathf.Max(positionDimension - (itemDimensionAndSpacing - offsetDimension), 0.0f);
            pos < Mathf.Min(positionDimension + visibleDimension + itemDimensionAndSpacing, fullDimension);
            pos += itemDimensionAndSpacing)
            {
                int index = (int)(pos / (itemDimensionAndSpacing));
                visibleIndexList.Add(index);
            }


            bool changed = false;

            for (int i = 0; i < visibleIndexList.Count; i++)
            {
                if (!indexToObjectDict.ContainsKey(visibleIndexList[i]))
                {
                    NewItem(visibleIndexList[i]);

                    changed = true;
                }
            }

            if (changed)
            {
                indexesToRemoveList.Clear();

               
                // Rows are ordered by ascending index before releasing; rows about to be released
                // keep their slot until removed.
                int index = 0;
                foreach (var visibleIndex in indexToObjectDict.Keys)
                {
                    indexToObjectDict[visibleIndex].GetComponent<RectTransform>().SetSiblingIndex(index);
                    index++;
                    if (!visibleIndexList.Contains(visibleIndex))
                    {
                        indexesToRemoveList.Add(visibleIndex);
                    }
                }
                

                // New we need to remove the objects in indexesToRemoveList       
                for (int i = 0; i < indexesToRemoveList.Count; i++)
                {
                    // We first get the game object that we need to remove
                    GameObject goToRemove = indexToObjectDict[indexesToRemoveList[i]];

                    // Then remove it, if this function returns false then we call Destroy on the object
                    if (!OnRemoveItem(goToRemove))
                    {
                        Destroy(goToRemove);
                    }

                    // Finally, remove it from the dictionary
                    indexToObjectDict.Remove(indexesToRemoveList[i]);
                }

                // changed is only set after a row was added for a visible index, so the list is
                // not empty here.
                firstIndex = visibleIndexList[0];
                lastIndex = visibleIndexList[visibleIndexList.Count - 1];

                UpdateDummyLayoutElements();
            }

            previousPositionY = content.anchoredPosition.y;
        }
    }

    private void UpdateDummyLayoutElements()
    {
        int numBefore = firstIndex;
        int numAfter = numberOfItems - lastIndex - 1;

        // With firstIndex 1, lastIndex 6, 20 rows and 110 per row, the top spacer is 110 and the
        // bottom one 13 × 110 = 1430.
        topLayout.preferredHeight = (numBefore * itemSize) + layoutGroup.spacing * numBefore;
        bottomLayout.preferredHeight = (numAfter * itemSize) + layoutGroup.spacing * numAfter;

        // Moving the spacers after the sibling pass keeps them at the two ends, around the live
        // rows.
        topLayout.GetComponent<RectTransform>().SetAsFirstSibling();
        bottomLayout.GetComponent<RectTransform>().SetAsLastSibling();
    }

    private void NewItem(int index)
    {
        GameObject newGameObject = OnAddItem(index);

        // A null result leaves the index unrecorded, so a later recompute asks for it again.
        if (newGameObject != null)
        {
            SceneToolbox.SetActive(newGameObject, true);
            SceneToolbox.SetParent(newGameObject, content.gameObject, false);

            indexToObjectDict.Add(index, newGameObject);
        }
    }

    private void NewItemAtStart()
    {
    }

    private float GetDimension(Vector2 vector)
    {
        return vector.y;
    }
}
