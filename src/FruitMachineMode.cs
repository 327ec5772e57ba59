/// <summary>
/// Two fruit machine modes: LoveHandle at zero and FunTimes at one.
/// </summary>
public enum FruitMachineMode {
    LoveHandle,
    FunTimes
}
