using UnityEngine;
using UnityEngine.SceneManagement;



/// <summary>
/// Empty MonoBehaviour with no behaviour.
/// </summary>
public class StoryTesting : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
