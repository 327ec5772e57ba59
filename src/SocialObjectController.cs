/*
 * A behaviour that holds a reference to an assigned GameObject and does nothing in Awake.
 */
using UnityEngine;

public class SocialObjectController : MonoBehaviour
{
    public GameObject amazonGameObject;

    void Awake()
    {
    }
}
