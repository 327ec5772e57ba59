/*
 * Drives a line graph on the loading screen. It keeps a list of points with x running from 0
 * upward and, while updating, replaces every y with a random value at a fixed interval.
 * SetUpdating(false) flattens the graph through Init, and SetUpdating(true) starts the noise.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadingScreenAudioGraph : MonoBehaviour {

    public WMG_Series series;
    public Vector2 minMaxValues = new Vector2(-50f, 50f);
    public float changeTime = 0.2f;

    private float timer = 0f;
    private List<Vector2> values = new List<Vector2>();

    private bool updating = false;

    /// <summary>
    /// The first call creates 100 points, or 36 on mobile; later calls reset each y to 0 without
    /// changing the count. The graph's sprites are rebuilt only when the count changed, which
    /// happens only on the first call.
    /// </summary>
    public void Init()
    {
        int count = values.Count;
        if(count == 0)
        {
            int size = 100;
            if (Application.isMobilePlatform)
            {
                size = 36;
            }
            for (int i = 0; i < size; i++)
            {
                values.Add(new Vector2(i, 0));
            }
        }
        else
        {
            for(int i = 0; i < values.Count; i++)
            {
                values[i] = new Vector2(i, 0);
            }
        }
        series.pointValues.SetList(values);

        if(count != values.Count)
        {
            series.pointValuesListChanged(false, true, false, 0);
            series.theGraph.Init();
            series.CreateOrDeleteSpritesBasedOnPointValues();
        }
    }

    public void SetUpdating(bool updating)
    {
        if (updating == false) Init();
        this.updating = updating;
    }

    private void Update()
    {
        if (updating)
        {
            timer += Time.deltaTime;
            if (timer > changeTime)
            {
                for (int i = 0; i < values.Count; i++)
                {
                    // About 70% of points get their range widened by 1.5. With the default limits,
                    // those points fall within -75 to 75 and the rest within -50 to 50.
                    float multiply = Random.value > 0.3f ? 1.5f : 1f;
                    values[i] = new Vector2(i, Random.Range(minMaxValues.x * multiply, minMaxValues.y * multiply));
                }
                series.pointValues.SetList(values);
                timer = 0f;
            }
        }
    }
}
