/*
 * Holds only an inspector flag, true by default, for which side the cat exits.
 */
using UnityEngine;

public class CatBonusPositioner : MonoBehaviour
{
    public bool catExitsLeft = true;
}
