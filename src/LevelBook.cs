/*
 * Builds one world's page of the level-select book by cloning template pieces onto placement
 * nodes. For each of 13 levels, ConfigureBook reads lock, completion, rank, coin and secret-card
 * state from GameProgression, and SetupLevel picks six templates: locked or unlocked, and the
 * normal set or, for the thirteenth level, the Knightmare set. CreateChunk clones each template
 * onto its placement slot, makes it a touch trigger that carries the level index, and records it
 * in allocatedObjectsList. ResetBook destroys those clones and rebuilds the page, so it must run
 * again after progress changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelBook : MonoBehaviour {
	
	public int world;
	
	public float slideDistance;
	public float slideTime;
	public Transform[] placementNodes;
	public Transform[] unlockedNodes;
	public Transform[] lockedNodes;
	public Transform[] lockedLevelNumbers;
	public Transform[] unlockedLevelNumbers;
	public Transform[] ranks;
	public Transform[] cards;
	public Transform coin;
	public Transform check;
	public Transform[] unlockedNodesKnightmare;
	public Transform[] lockedNodesKnightmare;
	public Transform numberKnightmare;
	public Transform numberKnightmareLocked;
	public Transform[] ranksKnightmare;
	public Transform[] cardsKnightmare;
	public Transform coinKnightmare;
	public Transform checkKnightmare;
	
	/// <summary>
	/// Holds every clone made by CreateChunk; ResetBook destroys exactly these and never the
	/// templates.
	/// </summary>
	private List<GameObject> allocatedObjectsList = new List<GameObject>();
	
	// Init
	private void Start() {
		// Each placement node receives one clone, so the node count bounds the list's size.
		allocatedObjectsList.Capacity = placementNodes.Length;
		// Cloning happens before the templates are hidden; CreateChunk activates each clone
		// itself, so hiding the sources afterwards leaves the built page visible.
		ConfigureBook();
		// Hide unused placement nodes
		disableNodes(placementNodes);
		disableNodes(unlockedNodes);
		disableNodes(lockedNodes);
		disableNodes(lockedLevelNumbers);
		disableNodes(unlockedLevelNumbers);
		disableNodes(ranks);
		disableNodes(cards);
		disableNodes(unlockedNodesKnightmare);
		disableNodes(lockedNodesKnightmare);
		disableNodes(ranksKnightmare);
		disableNodes(cardsKnightmare);
		coin.gameObject.SetActive(false);
		check.gameObject.SetActive(false);
		numberKnightmare.gameObject.SetActive(false);
		numberKnightmareLocked.gameObject.SetActive(false);
		coinKnightmare.gameObject.SetActive(false);
		checkKnightmare.gameObject.SetActive(false);
	}
	
	public void ResetBook() {
		
		// Walks backwards so RemoveAt never shifts an entry that is still to be visited.
		for(int p = allocatedObjectsList.Count - 1; p >= 0; p--) {
			// Destroy objects
			Object.Destroy(allocatedObjectsList[p]);
			allocatedObjectsList.RemoveAt(p);
		}
		
		// Rebuilds from the current progress, so changes saved since Start appear.
		ConfigureBook();
	}
	
	private void ConfigureBook() {
		GameProgression progress = GameProgression.Instance;
		// Levels 0 to 11 use the normal templates and level 12 uses the Knightmare set; with six
		// slots per level, placementNodes needs at least 78 entries.
		int totalLevelsPerWorld = GameProgression.LevelsPerWorld;	// This can overlap the next world, no problem as long as it doesn't overlap our coord space.
		int j;
		for(j = 0; j < totalLevelsPerWorld; j++) {
			SetupLevel(j, world, progress.IsLevelLocked(world, j), progress.IsLevelCompleted(world, j), progress.GetLevelRank(world, j), progress.AreLevelCoinsCollected(world, j), progress.IsLevelSecretCollected(world, j));
		}
	}
	
	// Hide nodes
	private void disableNodes(Transform[] nodes) {
		int j;
		for(j = 0; j < nodes.Length; j++) {
			nodes[j].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Picks six templates in a fixed slot order: check or marker, level number, rank, coin, a
	/// fixed piece, and secret card. Locked levels get only locked pieces; unlocked ones swap in
	/// the earned icon where its flag is set and the unlocked placeholder otherwise.
	/// </summary>
	private void SetupLevel(int level, int world, bool locked, bool completed, GameProgression.Rank rank, bool gotCoins, bool gotCard) {
		
		Transform node1, node2, node3, node4, node5, node6;
		if(locked) {
			
			if(level < 12) {
				node1 = lockedNodes[0];
				node2 = lockedLevelNumbers[level];
				node3 = lockedNodes[1];
				node4 = lockedNodes[2];
				node5 = lockedNodes[3];
				node6 = lockedNodes[4];
			} else {
				node1 = lockedNodesKnightmare[0];
				node2 = numberKnightmareLocked;
				node3 = lockedNodesKnightmare[1];
				node4 = lockedNodesKnightmare[2];
				node5 = lockedNodesKnightmare[3];
				node6 = lockedNodesKnightmare[4];
			}

			
		} else {
			
			if(level < 12) {
				node1 = completed == true ? check : unlockedNodes[0];
				node2 = unlockedLevelNumbers[level];
				// ranks is indexed by the rank's enum value and cards by world, so both arrays
				// must cover every value passed in.
				node3 = completed == true ? ranks[(int)rank] : unlockedNodes[1];
				node4 = gotCoins == true ? coin : unlockedNodes[2];
				node5 = unlockedNodes[3];
				node6 = gotCard == true ? cards[world] : unlockedNodes[4];
			} else {
				node1 = completed == true ? checkKnightmare : unlockedNodesKnightmare[0];
				node2 = numberKnightmare;
				node3 = completed == true ? ranksKnightmare[(int)rank] : unlockedNodesKnightmare[1];
				node4 = gotCoins == true ? coinKnightmare : unlockedNodesKnightmare[2];
				node5 = unlockedNodesKnightmare[3];
				node6 = gotCard == true ? cardsKnightmare[world] : unlockedNodesKnightmare[4];
			}
		}
		
		// Example: level 3 fills slots 18 to 23.
		int placementIndex = (level * 6);
		CreateChunk(node1, placementNodes[placementIndex], level, locked);
		CreateChunk(node2, placementNodes[placementIndex + 1], level, locked);
		CreateChunk(node3, placementNodes[placementIndex + 2], level, locked);
		CreateChunk(node4, placementNodes[placementIndex + 3], level, locked);
		CreateChunk(node5, placementNodes[placementIndex + 4], level, locked);
		CreateChunk(node6, placementNodes[placementIndex + 5], level, locked);
	}
	
	// This is used to create chunks from prefabs.
	private Transform CreateChunk(Transform source, Transform parent, int levelIndex, bool locked) {
		
		// Create Object
		Transform created = Object.Instantiate(source, parent.position, parent.rotation) as Transform;
		// The clone becomes a sibling of its placement node and takes that node's local scale.
		created.parent = parent.parent;
		created.localScale = parent.localScale;
		
		// If we want to make this visible we need to do this:
		created.gameObject.SetActive(true);
		
		// The trigger collider and LevelSelectButton turn every piece into a touch target that
		// reports its level, whichever of the six is touched.
		BoxCollider boxCollider = created.gameObject.AddComponent<BoxCollider>();
		boxCollider.isTrigger = true;
		
		LevelSelectButton levelSelectButton = created.gameObject.AddComponent<LevelSelectButton>();
		levelSelectButton.Index = levelIndex;
		created.gameObject.layer = (int)Constants.Layers.TriggerTouch;
		
		// Save pointers to allocated objects for freeing in ResetBook
		allocatedObjectsList.Add(created.gameObject);
		return created;
	}
	
	private void SlideAway(int direction) {
		StartCoroutine(Slide(direction));
	}
	
	/// <summary>
	/// Eases the book's x by slideDistance, in the sign of direction, over slideTime using Hermite
	/// interpolation; Mathf.Sign treats 0 as positive. With slideTime 0.5, the step is 0.5 at 0.25
	/// seconds.
	/// </summary>
	private IEnumerator Slide(int direction) {
		
		float startTime = Time.time;
		float startPosition = transform.position.x;
		float endPosition = transform.position.x + slideDistance * Mathf.Sign(direction);
		Vector3 positionVector = transform.position;
		
		while(Time.time < startTime + slideTime) {
			float step = (Time.time - startTime) / slideTime;
			positionVector.x = Mathfx.Hermite(startPosition, endPosition, step);
			transform.position = positionVector;
			
			yield return null;
		}
		// The loop exits before the step reaches 1, so the exact end position is set here.
		positionVector.x = endPosition;
		transform.position = positionVector;
	}
}
