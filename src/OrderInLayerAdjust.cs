using UnityEngine;

/// A quick tool so you can change the sorting order of an object and all its children. Static objects only.
/// If you want to modify them in play mode then remove the execute in edit mode attribute
[ExecuteInEditMode] 
public class OrderInLayerAdjust : MonoBehaviour
{
    public int orderInLayerAdjustment = 1;
    /// <summary>
    /// Matches the default, so Update skips the first frame. Start applies the order anyway.
    /// </summary>
    int previousOrder = 1;

	// Use this for initialization
	void Start ()
    {
        UpdateOrder();
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (orderInLayerAdjustment != previousOrder)
        {
            UpdateOrder();
            previousOrder = orderInLayerAdjustment;
        }
	}

    void UpdateOrder()
    {
        // Includes inactive children. Every renderer gets the same absolute order, not an offset
        // from its own.
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(true);
        foreach (SpriteRenderer renderer in renderers)
            renderer.sortingOrder = orderInLayerAdjustment;
    }
}
