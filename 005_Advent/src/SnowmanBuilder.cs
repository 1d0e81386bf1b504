/*
 * Lets the player dress a snowman by choosing, per SnowmanSpriteType, an index into a sprite list
 * shown on a matching SpriteRenderer, with -1 meaning nothing shown. The indices dictionary is the
 * model: Start loads it from disk under "snowman" plus builderID, or fills every type with -1, and
 * the next, previous, clear and random edits change both the renderer and the model. SaveSnowman
 * turns the model into string keys and values for storage; loading parses them back and redraws
 * each renderer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SnowmanBuilder : MonoBehaviour {
	[Header("Sprite Collections")]
	[SerializeField] List<Sprite> beards;
	[SerializeField] List<Sprite> clothes;
	[SerializeField] List<Sprite> coats;
	[SerializeField] List<Sprite> extras;
	[SerializeField] List<Sprite> eyewear;
	[SerializeField] List<Sprite> gloves;
	[SerializeField] List<Sprite> hats;
	[SerializeField] List<Sprite> neckwear;

	[Header("Sprite Renderers")]
	[SerializeField] SpriteRenderer beardRenderer;
	[SerializeField] SpriteRenderer clothesRenderer;
	[SerializeField] SpriteRenderer coatRenderer;
	[SerializeField] SpriteRenderer extrasRenderer;
	[SerializeField] SpriteRenderer eyewearRenderer;
	[SerializeField] SpriteRenderer glovesRenderer;
	[SerializeField] SpriteRenderer hatRenderer;
	[SerializeField] SpriteRenderer neckwearRenderer;

	const string storageNamePrefix = "snowman";

	[SerializeField]
	string builderID = string.Empty;

	/// <summary>
	/// Maps each sprite type to its chosen index, or -1 for none; it is created in Start, and every
	/// edit method needs it to exist.
	/// </summary>
	Dictionary<SnowmanSpriteType, int> indices;
	string saveKey { get { return storageNamePrefix + builderID; } }

	void Start() {
		Initialize();
	}

	void Initialize() {
		// With no save, indices gets -1 for every type but no renderer is touched, so each keeps
		// the sprite set in the scene.
		if (StorageInterface.Storage.GetStringStringDictionary(saveKey, StorageInterface.LocationEventData.DISK) != null) {
			LoadSnowman();
		} else {
			ResetSnowmanIndicesModel();
		}
	}

	public void LoadSnowman() {
		Dictionary<string, string> storedIndicesDictionary = StorageInterface.Storage.GetStringStringDictionary(saveKey, StorageInterface.LocationEventData.DISK);

		if (storedIndicesDictionary != null) {
			Debug.Log("[Snowman Builder] Loading stored snowman with key " + saveKey);
			CreateIndicesModelFromSaveData(storedIndicesDictionary);
			RefreshDisplayedSnowman();
		}
	}

	void RefreshDisplayedSnowman() {
		// Only types present in indices are redrawn; renderers for types missing from the save
		// keep whatever sprite they had.
		foreach (KeyValuePair<SnowmanSpriteType, int> item in indices) {
			SetSpriteRendererToSpriteIndex(item.Key, item.Value);
		}
	}

	/// <summary>
	/// Names that fail to parse are logged and skipped, a repeated type keeps its first value, and
	/// int.Parse throws on a non-numeric index. A type missing from the save gets no entry, so next
	/// and previous do nothing for it until clear or randomize adds one.
	/// </summary>
	void CreateIndicesModelFromSaveData(Dictionary<string, string> storedIndicesDictionary) {
		indices = new Dictionary<SnowmanSpriteType, int>();
		indices.Clear();

		foreach (KeyValuePair<string, string> item in storedIndicesDictionary) {
			if (SnowmanSpriteType.TryParse(item.Key, out SnowmanSpriteType spriteType)) {
				int spriteIndex = int.Parse(item.Value);
				if (!indices.ContainsKey(spriteType)) {
					Debug.Log("[Snowman Builder] CreateIndicesModelFromSaveData() | Adding " + spriteType + " with index " + spriteIndex);
					indices.Add(spriteType, spriteIndex);
				}
			} else {
				Debug.LogWarning("[Snowman Builder] Could not parse sprite type from stored data.");
			}
		}
	}

	void ResetSnowmanIndicesModel() {
		indices = new System.Collections.Generic.Dictionary<SnowmanSpriteType, int>();
		foreach (SnowmanSpriteType item in System.Enum.GetValues(typeof(SnowmanSpriteType)).Cast<SnowmanSpriteType>()) {
			indices.Add(item, -1);
		}
	}

	public void SaveSnowman() {
		Dictionary<string, string> dictionaryToSave = PreProcessIndicesModel();
		StorageInterface.Storage.SetStringStringDictionary(saveKey, dictionaryToSave, StorageInterface.LocationEventData.DISK);
	}

	Dictionary<string, string> PreProcessIndicesModel() {
		Dictionary<string, string> processedDictionary = new Dictionary<string, string>();

		// Walking every enum value writes each type once; a type missing from indices is logged as
		// an error and left out of the save.
		foreach (SnowmanSpriteType item in System.Enum.GetValues(typeof(SnowmanSpriteType)).Cast<SnowmanSpriteType>()) {
			int index = -1;
			if (indices.TryGetValue(item, out index)) {
				processedDictionary.Add(item.ToString(), index.ToString());
				Debug.Log("[Snowman Builder] PreProcessIndicesModel() " + item.ToString() + " | " + index.ToString());
			} else {
				Debug.LogError("[Snowman Builder] Could not get index for snowman sprite type.");
			}
		}

		return processedDictionary;
	}

	public void GetNextSprite(SnowmanSpriteType type) {
		int currentIndex = -1;
		List<Sprite> sprites = GetCollectionFromSpriteType(type);
		SpriteRenderer spriteRenderer = GetSpriteRendererFromSpriteType(type);

		if (indices.TryGetValue(type, out currentIndex)) {
			// From -1 (none) this goes to 0, and the last index wraps around: with 5 sprites, 4
			// becomes (4+1)%5 = 0. Next never returns to -1, and the list must not be empty, since
			// a Count of zero makes the modulo throw.
			currentIndex = (currentIndex + 1) % sprites.Count;
			spriteRenderer.sprite = sprites[currentIndex];
			indices[type] = currentIndex;
		}
	}

	SpriteRenderer GetSpriteRendererFromSpriteType(SnowmanSpriteType type) {
		switch (type) {
			case SnowmanSpriteType.Beard:
				return beardRenderer;
			case SnowmanSpriteType.Clothes:
				return clothesRenderer;
			case SnowmanSpriteType.Coat:
				return coatRenderer;
			case SnowmanSpriteType.Extras:
				return extrasRenderer;
			case SnowmanSpriteType.Eyewear:
				return eyewearRenderer;
			case SnowmanSpriteType.Gloves:
				return glovesRenderer;
			case SnowmanSpriteType.Hat:
				return hatRenderer;
			case SnowmanSpriteType.Neckwear:
				return neckwearRenderer;
			default:
				Debug.LogWarning("[Snowman Builder] Unrecognized sprite type.");
				return null;
		}
	}

	List<Sprite> GetCollectionFromSpriteType(SnowmanSpriteType type) {
		switch (type) {
			case SnowmanSpriteType.Beard:
				return beards;
			case SnowmanSpriteType.Clothes:
				return clothes;
			case SnowmanSpriteType.Coat:
				return coats;
			case SnowmanSpriteType.Extras:
				return extras;
			case SnowmanSpriteType.Eyewear:
				return eyewear;
			case SnowmanSpriteType.Gloves:
				return gloves;
			case SnowmanSpriteType.Hat:
				return hats;
			case SnowmanSpriteType.Neckwear:
				return neckwear;
			default:
				Debug.LogWarning("[Snowman Builder] Unrecognized sprite type. " + type.ToString());
				return null;
		}
	}

	public void GetPreviousSprite(SnowmanSpriteType type) {
		int currentIndex = -1;
		List<Sprite> sprites = GetCollectionFromSpriteType(type);
		SpriteRenderer targetSpriteRenderer = GetSpriteRendererFromSpriteType(type);

		if (indices.TryGetValue(type, out currentIndex)) {
			// Adding Count keeps the value non-negative before the modulo: from 0 with 5 sprites,
			// (0+5-1)%5 = 4. From -1 (empty) it starts as from 0, so it goes to the last.
			currentIndex = (Mathf.Max(currentIndex, 0) + sprites.Count - 1) % sprites.Count;
			targetSpriteRenderer.sprite = sprites[currentIndex];
			indices[type] = currentIndex;
		}
	}

	public void ClearSprite(SnowmanSpriteType type) {
		int currentIndex = -1;
		List<Sprite> sprites = GetCollectionFromSpriteType(type);
		SpriteRenderer targetSpriteRenderer = GetSpriteRendererFromSpriteType(type);

		targetSpriteRenderer.sprite = null;
		// The indexer adds the type if it was missing, unlike next and previous, which need an
		// existing entry.
		indices[type] = currentIndex;
	}

	public void Randomize() {
		foreach (SnowmanSpriteType item in System.Enum.GetValues(typeof(SnowmanSpriteType)).Cast<SnowmanSpriteType>()) {
			SetRandomSprite(item);
		}
	}

	public void ClearSnowman() {
		foreach (SnowmanSpriteType item in System.Enum.GetValues(typeof(SnowmanSpriteType)).Cast<SnowmanSpriteType>()) {
			ClearSprite(item);
		}
	}

	void SetRandomSprite(SnowmanSpriteType type) {
		List<Sprite> sprites = GetCollectionFromSpriteType(type);
		SpriteRenderer targetSpriteRenderer = GetSpriteRendererFromSpriteType(type);

		// The int overload excludes the upper bound, so results run from -1 to Count-1 and
		// "nothing" is as likely as each sprite: with 4 sprites, 5 outcomes at 1/5 each.
		int randomIndex = Random.Range(-1, sprites.Count);
		if (randomIndex == -1) {
			targetSpriteRenderer.sprite = null;
		} else {
			targetSpriteRenderer.sprite = sprites[randomIndex];
		}

		indices[type] = randomIndex;
	}

	/// <summary>
	/// A loaded index must be -1 or within the list; any other value makes the list access throw.
	/// </summary>
	void SetSpriteRendererToSpriteIndex(SnowmanSpriteType type, int index) {
		List<Sprite> sprites = GetCollectionFromSpriteType(type);
		SpriteRenderer targetSpriteRenderer = GetSpriteRendererFromSpriteType(type);

		if (index == -1) {
			targetSpriteRenderer.sprite = null;
			return;
		}

		targetSpriteRenderer.sprite = sprites[index];
	}
}
