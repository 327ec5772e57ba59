/*
 * Test item holding a value, the type to store it as, and a comparer.
 */
using System;

public struct TestItem {
    public object Item;
    public Type ItemStorageType;
    public Func<object, object, bool> Comparer;
}
