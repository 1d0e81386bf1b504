using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObjectSetData {
    public PoolableEmpty setParent;
	public float t;

	public List<LevelObject> levelObjects;
	/// <summary>
	/// Holds objects that returned themselves to the pool, so Cleanup skips them.
	/// </summary>
	private HashSet<LevelObject> levelObjectsFlaggedAsRemoved;	// Level objects do their own cleanup, so don't need to cleanup multiple times

	public ObjectSetData(PoolableEmpty parent) {
        setParent = parent;
		t = 0;

		levelObjects = new List<LevelObject>();
		levelObjectsFlaggedAsRemoved = new HashSet<LevelObject>();
	}

	public ObjectSetData(PoolableEmpty parent, params LevelObject[] levelObjects) {
        setParent = parent;
		t = 0;

		this.levelObjects = new List<LevelObject>(levelObjects);
		levelObjectsFlaggedAsRemoved = new HashSet<LevelObject>();
	}

	public void FlagLevelObjectAsRemoved(LevelObject obj) {
		levelObjectsFlaggedAsRemoved.Add(obj);
	}

	public void Cleanup() {
		foreach(LevelObject lo in levelObjects) {
			if(!levelObjectsFlaggedAsRemoved.Contains(lo)) {
				lo.ReturnToPool();
			}
		}

		levelObjects.Clear();

        // The parent must not be reused after this; a second Cleanup would throw on the null
        // parent.
        setParent.ReturnToPool();
        setParent = null; //Make sure not to return parent if we already did
        t = 0;
	}
}
