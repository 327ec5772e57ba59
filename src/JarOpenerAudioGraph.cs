/*
 * Drives a 50-point graph series as an audio display. While updating, each tick pushes the current
 * points to the series and refills them with random noise. SetAudioValue can overwrite the points
 * with a spike centred on the middle before the next tick.
 */
using System.Collections.Generic;
using UnityEngine;

public class JarOpenerAudioGraph : MonoBehaviour
{
    public WMG_Series series;
    List<Vector2> values = new List<Vector2>();
    public Vector2 minMaxValues = new Vector2(-50, 50);
    public float changeTime = 0.2f;
    float timer;
    bool updating;
    float lastValue;
    float currentChangeTime;
    float nextChangeTime;
    bool needToDoNormalUpdate = false;
    bool aboutToDoNormalUpdate = false;

    /// <summary>
    /// The first call builds 50 zero points and rebuilds the graph; later calls only zero the
    /// existing points.
    /// </summary>
    public void Init()
    {
        int valuesCount = values.Count;
        if (valuesCount == 0)
        {
            int resolution = 50;
            for (int i = 0; i < resolution; i++)
            {
                values.Add(new Vector2(i, 0f));
            }
        }
        else
        {
            for (int j = 0; j < values.Count; j++)
            {
                values[j] = new Vector2(j, 0f);
            }
        }

        series.pointValues.SetList(values);
        if (valuesCount != values.Count)
        {
            series.pointValuesListChanged(false, true, false, 0);
            series.theGraph.Init();
            series.CreateOrDeleteSpritesBasedOnPointValues();
        }
    }

    public void SetUpdating(bool updating)
    {
        if (!updating)
        {
            Init();
        }
        this.updating = updating;
    }

    void Update()
    {
        if (updating)
        {
            timer += Time.deltaTime;
            // The points pushed here are those prepared since the last tick, so a spike shows for
            // the following interval. That interval is doubled when the spike was set with
            // stayLonger, 0.4 s instead of 0.2 s for example.
            if (timer > currentChangeTime)
            {
                if (aboutToDoNormalUpdate)
                {
                    needToDoNormalUpdate = false;
                }
                series.pointValues.SetList(values);
                timer = 0f;
                for (int i = 0; i < values.Count; i++)
                {
                    float mod = (Random.value > 0.3d) ? 1f : 1.5f;
                    values[i] = new Vector2(i, Random.Range(minMaxValues.x * mod, minMaxValues.y * mod));
                }
                lastValue = 0f;
                currentChangeTime = nextChangeTime;
                nextChangeTime = changeTime;
                // After a spike, needToDoNormalUpdate stays set for two ticks, and short spikes
                // are refused in that time.
                aboutToDoNormalUpdate = true;
            }
        }
    }

    public void SetAudioValue(float value, bool stayLonger)
    {
        // Values below the spike already set since the last tick are ignored.
        if (value < lastValue || (needToDoNormalUpdate && !stayLonger))
        {
            return;
        }
        float valuesPoint = values.Count * 0.5f;
        float minMod = 0.6f;
        if (stayLonger)
        {
            minMod = 0.8f;
        }
        for (int i = 0; i < values.Count; i++)
        {
            // Height falls with distance from the centre to the fourth power, with a floor of
            // 0.05. With 50 points, point 20 gets 0.8^4 ≈ 0.41 of the peak and point 0 gets 0.05.
            float progress = 1f - Mathf.Clamp01(Mathf.Abs((float)valuesPoint - (float)i) / (float)valuesPoint);
            progress = Mathf.Max(0.05f, Mathf.Pow(progress, 4f));

            float mod = (Random.value > 0.3d) ? 1f : 1.5f;
            // With stayLonger and value 80, the draw lies between 64 and 80, or 64 and 120 clamped
            // to 100.
            float valueMod = Random.Range(value * minMod, value * mod);
            valueMod = Mathf.Clamp(valueMod, 0f, 100f);
            valueMod *= ((Random.value > 0.5f) ? 1 : (-1));

            values[i] = new Vector2(i, valueMod * progress);
        }
        if (stayLonger)
        {
            nextChangeTime = changeTime * 2f;
        }
        else
        {
            nextChangeTime = changeTime;
        }
        lastValue = value;
        needToDoNormalUpdate = true;
        aboutToDoNormalUpdate = false;
    }

}
