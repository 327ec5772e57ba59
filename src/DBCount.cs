/*
 * Row shape for the COUNT queries; Count receives the column named Count.
 */
using UnityEngine;

public class DBCount {
    public DBCount()
    {

    }

    public int Count { get; set; }
}
