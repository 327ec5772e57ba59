/*
 * Bit flags pairing a partial and full makeover for engagement, wedding and happy-ever-after, so
 * several combine.
 */
using System;

[Flags]
public enum LevelUpMakeovers {
    None = 0,
    EngagementPartial = 1,
    EngagementFull = 2,
    WeddingPartial = 4,
    WeddingFull = 8,
    HappyEverAfterPartial = 16,
    HappyEverAfterFull = 32
}
