/*
 * Bit flags for relationship history, so several states such as Friends and Enemies combine in one
 * value; Unknown is zero, with no bits set.
 */
using System;

[Flags]
public enum CharacterRelationshipHistory {
    Unknown = 0,
    Acquaintances = 1,
    Friends = 2,
    Enemies = 4,
    Reconciled = 8,
    Partners = 16
}
