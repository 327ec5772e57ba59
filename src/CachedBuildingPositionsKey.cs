/*
 * A value key that pairs a size with a footprint so that equal pairs match in hashed lookups; both
 * Equals overloads compare the two fields with ==, and null or any other type compares unequal.
 */
using System;
using IsoTools;

public class CachedBuildingPositionsKey : IEquatable<CachedBuildingPositionsKey> {
	public IntVector2 size;
	public IntVector2 footprint;
	
	public CachedBuildingPositionsKey(IntVector2 size, IntVector2 footprint){
		this.size = size;
		this.footprint = footprint;
	}
	
	public override bool Equals(object obj){
		if(obj is CachedBuildingPositionsKey){
			CachedBuildingPositionsKey key = (CachedBuildingPositionsKey)obj;
			if(key.size == size && key.footprint == footprint){
				return true;
			}
		}
		return false;
	}
	
	public bool Equals(CachedBuildingPositionsKey key){
		if((object)key != null && key.size == size && key.footprint == footprint){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Multiplication binds tighter than XOR, so size (2,3) and footprint (4,1) give 2 ^ (3*4) ^ 1
	/// = 15.
	/// </summary>
	public override int GetHashCode() {
		return size.x ^ size.y * footprint.x ^ footprint.y;
	}
}
