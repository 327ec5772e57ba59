/*
 * Picks random elements with chances set by per-element weights, keeping a cached total of all
 * weights. Each setter that changes weights recomputes that total so GetRandomElement draws over
 * the right range; writing to the public weights array directly skips it. Elements are matched
 * with Equals, and weights default to 1 each.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeightedGroup<T> where T : System.IComparable
{
    public T[] elements;
    public float[] weights;
    /// <summary>
    /// Sum of weights, used as the upper bound of each random draw; only the setters and the
    /// constructor refresh it.
    /// </summary>
    private float totalWeight;

    public WeightedGroup(T[] elements, float[] weights = null)
    {

        this.elements = elements;
        this.weights = weights;

        // With no weights given every element gets weight 1, so three elements total 3 and each
        // has a one-in-three chance.
        if (weights == null)
        {
            this.weights = new float[elements.Length];
            SetAllWeights(1f);
        }

        // A length mismatch is only logged; construction still carries on.
        if (this.elements.Length != this.weights.Length)
            Debug.LogError("Mismatched arrays passed to WeightedGroup");

        RecalculateWeighting();
    }

    public void SetWeights(Dictionary<T, float> newWeights)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            float newWeight = 0;
            // Elements not in newWeights keep their current weight.
            if (newWeights.TryGetValue(elements[i], out newWeight))
            {
                weights[i] = newWeight;
            }
        }

        RecalculateWeighting();
    }
    
    public void SetAllWeights(float weight)
    {
        totalWeight = 0;
        for (int i = 0; i < weights.Length; i++)
        {
            weights[i] = weight;
            totalWeight += weights[i];
        }
    }

    public void SetWeight(T element, float weight)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            // Only the first element equal to element is changed.
            if (elements[i].Equals(element))
            {
                weights[i] = weight;
                break;
            }
        }

        RecalculateWeighting();
    }

    public float GetWeight(T element)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            if (elements[i].Equals(element))
            {
                return weights[i];
            }
        }

        // An element not in the group reports weight 0.
        return 0;
    }

    public float GetTotalWeight()
    {
        return totalWeight;
    }

    private void RecalculateWeighting()
    {
        totalWeight = 0;
        for (int i = 0; i < weights.Length; i++)
        {
            totalWeight += weights[i];
        }
    }

    public T GetRandomElement()
    {
        if (elements.Length == 0)
        {
            Debug.LogError("No elements in WeightedGroup!");
        }

        // Unity's float Range includes both ends, so random can equal totalWeight.
        float random = Random.Range(0, totalWeight);
        float cumulative = 0;

        int selectedIndex = 0;

        for (int i = 0; i < weights.Length; i++)
        {
            cumulative += weights[i];
            // Roulette pick skipping zero weights: weights {1, 0, 3}, total 4, random 2.5 gives
            // cumulative 1, then 1 (weight 0, skipped), then 4 ≥ 2.5, so index 2.
            if (cumulative >= random && !Mathf.Approximately(weights[i], 0))
            {
                selectedIndex = i;
                break;
            }
        }
        // If no element qualified, selectedIndex stays 0 and the first element is returned.
        return elements[selectedIndex];
    }
}
