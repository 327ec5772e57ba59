/*
 * Serializable data item holding two strings, an id and an icon.
 */
using System;

[Serializable]
public class MastermindItem
{
    public string id;
    public string icon;
}
