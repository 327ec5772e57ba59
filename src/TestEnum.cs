/// <summary>
/// Test enum whose zero value is named Null, before three plain values.
/// </summary>
public enum TestEnum {
    Null,
    Value1,
    Value2,
    Value3
}
