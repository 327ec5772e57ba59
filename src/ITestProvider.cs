/*
 * Supplies an enumerable of TestItem values through a single GetValues method.
 */
using System.Collections.Generic;

public interface ITestProvider {
    IEnumerable<TestItem> GetValues();
}
