/*
 * Serializable payload recording an old and a new relationship level and the partner flag.
 */
using UnityEngine;

[System.Serializable]
public class DBRelationshipChangeEventData {
    public int oldLevel;
    public int newLevel;
    public bool arePartners;
}
