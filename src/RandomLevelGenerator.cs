/*
 * Builds an endless level from pooled segment prefabs. `Awake` groups the configured segments and
 * pre-instantiates `poolSize` inactive copies per prefab name. `Start` lays two blocks and parks
 * the recycle trigger between them. Each time the trigger fires, `BuildAndRecycle` returns the
 * oldest block to the pools, moves the trigger to the current end, and appends a new block. New
 * segments are chosen from the last segment's links or group and snapped so that each `MinusPoint`
 * meets the previous `PlusPoint`.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RandomLevelGenerator : MonoBehaviour
{
	public RandomLevelSegment[] segments;
	public RandomLevelSegment startObject;
	public RandomLevelSegment recycleTrigger;
	public float linkSegmentFrequency;
	public int segmentBlockSize;
	public int poolSize;
	
	/// <summary>
	/// Holds the segments in level order, oldest first. `startObject` is the first anchor and is
	/// never returned to a pool.
	/// </summary>
	private List<RandomLevelSegment> activeObjects = new List<RandomLevelSegment>();
	private Dictionary<RandomLevelSegment.SegmentGroup, ArrayList> groups = new Dictionary<RandomLevelSegment.SegmentGroup, ArrayList>();
	/// <summary>
	/// Keyed by the prefab's object name. Each list holds that prefab's inactive instances ready
	/// for reuse.
	/// </summary>
	private Dictionary<string, ArrayList> pool = new Dictionary<string, ArrayList>();
	/// <summary>
	/// Bounds the random draws for one segment, for when no candidate has a free instance.
	/// </summary>
	private const int maxDraws = 100;

	public void Awake()
	{
		// prepare the starting point
		activeObjects.Add (startObject);

		// catalogue all configured segments
		for (int i = 0; i < segments.Length; ++i)
		{
			RandomLevelSegment segment = segments[i];
			// Segments in group `None` are neither grouped nor pooled, so they can never be
			// spawned from here.
			if (segment && segment.Group != RandomLevelSegment.SegmentGroup.None)
			{
				if (!groups.ContainsKey(segment.Group))
				{
					groups[segment.Group] = new ArrayList();
				}
				
				ArrayList group = groups[segment.Group];
				// A prefab listed twice is added to its group twice, which doubles its chance of
				// being picked. It still gets only one pool.
				group.Add( segment );
				
				// build a new container in the pool if we never saw this one before
				if (!pool.ContainsKey(segment.gameObject.name))
				{
					ArrayList segmentPool = new ArrayList();
					for (int j = 0; j < poolSize; ++j)
					{
						GameObject clone = Object.Instantiate(segment.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
						// Renames the clone to the prefab's name, removing Unity's "(Clone)"
						// suffix, so that recycling by `gameObject.name` finds the same pool key.
						clone.name = segment.gameObject.name;
						segmentPool.Add(clone);
						clone.SetActive(false);
					}
					pool[segment.gameObject.name] = segmentPool;
				}
			}
		}
	}
	
	public void Start()
	{
		// make sure we have enough space for the start of the level
		BuildNextBlock();
		
		// Placing the trigger at the end of the first block before seeding the second means the
		// player reaches the trigger once the first block has been crossed.
		MoveTriggerToEnd();
		
		// seed level
		BuildNextBlock();
	}
	
	public void RecycleOldBlock()
	{
		// recycle the first set of level segments we come across
		if (activeObjects.Count > segmentBlockSize)
		{
			for (int i = 0; i < segmentBlockSize; ++i)
			{
				RandomLevelSegment oldSegment = activeObjects[0];
				// The start object has no pool entry, so it is only dropped from the list and
				// stays active in the scene.
				if ( pool.ContainsKey(oldSegment.gameObject.name)) {
					pool[oldSegment.gameObject.name].Add(oldSegment.gameObject);
					oldSegment.gameObject.SetActive(false);
				}
				activeObjects.RemoveAt(0);
			}
		}
	}
	
	public void BuildNextBlock()
	{
		for (int i = 0; i < segmentBlockSize; ++i)
		{
			AppendSegment();
		}
	}
	
	public void MoveTriggerToEnd()
	{
		// move the recycler to the link end
		RandomLevelSegment lastAppended = activeObjects[activeObjects.Count - 1];
		// Translates the trigger so its `MinusPoint` lands on the last segment's `PlusPoint`, in
		// the same way segments are joined.
		Vector3 triggerDifference = lastAppended.PlusPoint.position - recycleTrigger.MinusPoint.position;
		recycleTrigger.transform.position += triggerDifference;
	}
	
	public void BuildAndRecycle()
	{
		// Recycling runs first so the freed instances are back in their pools before the new block
		// allocates from them.
		RecycleOldBlock ();
		
		MoveTriggerToEnd ();
		
		BuildNextBlock ();
	}
	
	private GameObject AllocNextSegment(RandomLevelSegment segment)
	{
		RandomLevelSegment nextSegment = null;
		// Drawn once per call and reused on every retry. For example, with `linkSegmentFrequency`
		// 0.3 and a draw of 0.2, a segment that has links keeps choosing among its links until one
		// has a free instance. After maxDraws draws without one, nothing is appended.
		float linearProbability = Random.value;
		int draws = 0;
		
		while (nextSegment == null && draws++ < maxDraws)
		{
			if ( segment.HasLinkedSegment() && linearProbability < linkSegmentFrequency)
			{
				// link into next segment chain
				nextSegment = segment.GetLinkedSegment();
			} else if (groups.ContainsKey(segment.Group))
			{
				ArrayList group = groups[segment.Group];
				nextSegment = group[ Random.Range (0, group.Count) ] as RandomLevelSegment;
			} else
			{
				nextSegment = segment.GetLinkedSegment();
			}
			
			if (nextSegment) {
				// A candidate with no pool, or with an empty pool, is discarded and the loop draws
				// again.
				if ( !pool.ContainsKey(nextSegment.gameObject.name) || pool[nextSegment.gameObject.name].Count == 0 )
				{
					nextSegment = null;
				}
			}
		}
		
		GameObject newObj = null;
		if (nextSegment)
		{
			ArrayList segPool = pool[ nextSegment.gameObject.name ];
			// Takes the last pooled instance so that `RemoveAt` works at the end of the list.
			newObj = segPool[segPool.Count - 1] as GameObject;
			newObj.SetActive(true);
			segPool.RemoveAt(segPool.Count - 1);
		}
		
		return newObj;
	}
	
	public void AppendSegment()
	{
		RandomLevelSegment lastSegment = activeObjects[activeObjects.Count - 1];
		// A segment without a `PlusPoint` ends the chain, and nothing more is appended after it.
		if (lastSegment && lastSegment.PlusPoint != null) {
			GameObject newObj = AllocNextSegment(lastSegment);
			
			if (newObj != null)
			{
				RandomLevelSegment newSegment = newObj.GetComponent<RandomLevelSegment>();
				if (newSegment != null)
				{
					// adjust position so that blocks link together
					Vector3 difference = lastSegment.PlusPoint.position - newSegment.MinusPoint.position;
					// Shifts the whole new object by the gap between the two joint transforms, so
					// its entry point sits exactly on the previous exit.
					newObj.transform.position += difference;
					
					activeObjects.Add (newSegment);
				}
			}
		}
	}
}
