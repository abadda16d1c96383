/*
 * Describes one level piece: its entry and exit joints, the group it belongs to, and the optional
 * segments that may follow it.
 */
using UnityEngine;

public class RandomLevelSegment : MonoBehaviour {
	public enum SegmentGroup {
		None,
		Floors,
		RaisedFloors
	}
	
	public Transform plusPoint;
	public Transform minusPoint;
	public SegmentGroup group;
	public RandomLevelSegment[] linkSegments;
	
	public Transform PlusPoint { get { return plusPoint; } } 
	public Transform MinusPoint { get { return minusPoint; } }
	public SegmentGroup Group { get { return group; } }
	
	public bool HasLinkedSegment() { return linkSegments != null && linkSegments.Length > 0; }
	public RandomLevelSegment GetLinkedSegment() {
		RandomLevelSegment segment = null;
		if (linkSegments != null && linkSegments.Length > 0) {
			// `Random.Range` with integer arguments excludes the upper bound, so every linked
			// segment is equally likely and the index stays within bounds. When there are no
			// links, the method returns null.
			segment = linkSegments[ Random.Range (0, linkSegments.Length) ];
		}
		return segment;
	}
}
