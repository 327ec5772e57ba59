/*
 * Flag enum with A to E as bits one through sixteen; no zero member.
 */
using System;

[Flags]
public enum SimpleFlagsEnum {
    A = 1,
    B = 2,
    C = 4,
    D = 8,
    E = 16
}
