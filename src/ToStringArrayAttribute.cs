/*
 * Marker property attribute with no members, for tagging serialized fields.
 */
using UnityEngine;

public class ToStringArrayAttribute : PropertyAttribute {}
