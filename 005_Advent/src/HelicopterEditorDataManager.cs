/*
 * Manages level files for an editor. It lists the .txt files in pathToLevels, and creates,
 * deletes, renames, loads and saves them. It also holds the parsed data of the open file and an
 * index for the selected set. OnSelectedLevelSetChanged is raised when a different set should be
 * shown, and OnLevelSetModified when a set's content changes. Each modification marks the file
 * dirty, and saving or loading clears that mark.
 */
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class HelicopterEditorDataManager : MonoBehaviour
{
	public string pathToLevels = "Assets/Ski Game/Resources/SkiGameLevels";

	public List<string> levelFileNames;

	public LevelDataManager.LevelData fileLevelData;

	public string currentFileName;

	/// <summary>
	/// Invoked when a current selected level set changes. Might be null.
	/// </summary>
	public event System.Action OnSelectedLevelSetChanged;

	/// <summary>
	/// Invoked when a current selected level set is modified.
	/// </summary>
	public event System.Action OnLevelSetModified;

	/// <summary>
	/// The raw index. Read and write it through CurrentLevelSet, which clamps it to the current set
	/// list.
	/// </summary>
	int currentLevelSet;

	public int CurrentLevelSet 
	{
		get
		{
			// The getter clamps again because the set list can shrink after the index was set,
			// e.g. after a delete.
			currentLevelSet = Mathf.Clamp(currentLevelSet, 0, fileLevelData.sets.Count - 1);
			return currentLevelSet;
		}
		set
		{
			currentLevelSet = Mathf.Clamp(value, 0, fileLevelData.sets.Count - 1);
		}
	}

	public bool isDirty;

	public bool IsDirty 
	{ 
		get
		{
			return isDirty;
		}
		set 
		{
			isDirty = value;
		}
	}


	private void Awake()
	{
		LoadAllFileNames();
        // Every modification event from then on marks the file dirty.
        OnLevelSetModified += SetFileDirty;
	}

	/// <summary>
	/// Adds names to levelFileNames without clearing it first. Paths whose name without extension
	/// is blank are skipped.
	/// </summary>
	public void LoadAllFileNames()
	{
		// Get each level file name.
		var filePaths = Directory.GetFiles(pathToLevels, "*.txt");
		foreach (string filePath in filePaths)
		{
			var fileName = Path.GetFileNameWithoutExtension(filePath);
			if (string.IsNullOrWhiteSpace(fileName))
				continue;

			levelFileNames.Add(fileName);
		}
	}

	/// <summary>
	/// Rejects blank names, names already listed, and names that exist on disk but are not listed.
	/// It then creates an empty file and lists the name.
	/// </summary>
	public bool CreateNewFile(string fileName)
	{
		if (string.IsNullOrWhiteSpace(fileName))
			return false;

		if (levelFileNames.Contains(fileName))
			return false;

		var filePath = GetFullFilePath(fileName);

		if (File.Exists(filePath))     // Squash is derping out, so fall back to a file check
			return false;

		File.WriteAllText(filePath, string.Empty);
		levelFileNames.Add(fileName);
		return true;
	}

	/// <summary>
	/// Deletes only names that are listed and exist on disk. If the open file is deleted,
	/// currentFileName is cleared and listeners are told, but fileLevelData still holds the old
	/// data.
	/// </summary>
	public bool DeleteFile(string fileName)
	{
		if (!levelFileNames.Contains(fileName))
			return false;

		var filePath = GetFullFilePath(fileName);

		if (!File.Exists(filePath))
			return false;

		File.Delete(filePath);
		levelFileNames.Remove(fileName);

		if (currentFileName == fileName)
		{
			currentFileName = null;
			SelectedLevelSetChanged();
		}
		return true;
	}

	/// <summary>
	/// Overwrites the open file with the serialized data and marks it clean. Returns false when no
	/// file is open.
	/// </summary>
	public bool SaveCurrentFile()
	{
		if (string.IsNullOrWhiteSpace(currentFileName))
		{
			return false;
		}

		var text = fileLevelData.Serialize();
		File.WriteAllText(GetFullFilePath(currentFileName), text);

		SetFileClean();

		return true;
	}

	/// <summary>
	/// Replaces fileLevelData with the parsed file. The selection resets to set 0 only when a
	/// different file is opened, so reloading the same file keeps the chosen set.
	/// </summary>
	public bool LoadFile(string fileName)
	{
		var filePath = GetFullFilePath(fileName);

		if (!File.Exists(filePath))
			return false;

		fileLevelData = LevelDataManager.ParseFile(File.ReadAllText(filePath));

		if (currentFileName != fileName)
			CurrentLevelSet = 0;

		currentFileName = fileName;

		SetFileClean();

		SelectedLevelSetChanged();
		return true;
	}

	public bool RenameFile(string fileName, string newName)
	{
		if (fileName == newName)
		{
			Debug.LogWarning("New name is identical.");
			return false;
		}
		if (string.IsNullOrWhiteSpace(newName))
		{
			Debug.LogWarning("New name is empty.");
			return false;
		}

		var currentPath = GetFullFilePath(fileName);

		if (!File.Exists(currentPath))
			return false;

		var newPath = GetFullFilePath(newName);

		// A name differing only in case is the same file on a case-insensitive disk, so it may be renamed.
		if (File.Exists(newPath) && !string.Equals(currentPath, newPath, System.StringComparison.OrdinalIgnoreCase))
		{
			Debug.LogWarning("A file with the new name already exists.");
			return false;
		}

		File.Move(currentPath, newPath);

		// The list and the open-file name follow the move.
		levelFileNames.Remove(fileName);
		levelFileNames.Add(newName);

		if (currentFileName == fileName)
			currentFileName = newName;

		return true;
	}

    #region High Level Operations

	string GetFullFilePath(string fileName)
	{
		// For example, "Level1" becomes pathToLevels/Level1.txt.
		return Path.Combine(pathToLevels, fileName + ".txt");
	}

	/// <summary>
	/// Returns a copy, so callers cannot change the internal list.
	/// </summary>
	public List<string> GetLevelFileNames()
	{
		List<string> results = new List<string>();
		results.AddRange(levelFileNames);
		return results;
	}

	public LevelDataManager.LevelSet GetCurrentLevelSet()
	{
		// Returns null when the file has no sets, so callers must check before using the result.
		if (fileLevelData.sets == null || fileLevelData.sets.Count == 0)
			return null;

		return fileLevelData.sets[CurrentLevelSet];
	}

	public void NextSet()
	{
		if (fileLevelData.sets.Count == 0) return;
		// Wraps forward: with 3 sets, index 2 goes to 0.
		CurrentLevelSet = (CurrentLevelSet + 1) % fileLevelData.sets.Count;

		SelectedLevelSetChanged();
	}

	public void PrevSet()
	{
		if (fileLevelData.sets.Count == 0) return;
		// Adding the count before subtracting keeps the value non-negative: from 0 with 3 sets, (0
		// + 3 - 1) % 3 = 2.
		CurrentLevelSet = (CurrentLevelSet + fileLevelData.sets.Count - 1) % fileLevelData.sets.Count;

		SelectedLevelSetChanged();
	}

	public void ClearCurrentSet()
	{
		var set = GetCurrentLevelSet();
		if (set == null) return;
		set.levelObjectNotations.Clear();
		SelectedLevelSetChanged();
		LevelSetModified();
	}

	public void DeleteCurrentSet()
	{
		if (fileLevelData.sets.Count == 0) return;
		fileLevelData.sets.RemoveAt(CurrentLevelSet);
		// The selection moves to the previous set. From index 0 this gives -1, which the setter
		// clamps back to 0.
		CurrentLevelSet--;

		SelectedLevelSetChanged();
		LevelSetModified();
	}

	public void ToggleCurrentSetAsStageOnly()
	{
		var set = GetCurrentLevelSet();
		if (set == null) return;
		set.stageOnly = !set.stageOnly;
		LevelSetModified();
	}

	/// <summary>
	/// Picks the first unused name: "New Level Set", then "New Level Set 2", "3" and so on. The
	/// counter starts at 1 and is pre-incremented, so the first suffix is 2. After each rename the
	/// loop rescans every set, because an earlier set may already hold the new name.
	/// </summary>
	public void CreateNewSet()
	{
		var newSet = new LevelDataManager.LevelSet();

		var baseName = "New Level Set";
		var newName = baseName;
		var counter = 1;

		bool foundName;
		do
		{
			foundName = false;
			foreach (var set in fileLevelData.sets)
			{
				if (set.name == newName)
				{
					newName = string.Format("{0} {1}", baseName, ++counter);
					foundName = true;
					break;
				}
			}
		} while (foundName);

		newSet.name = newName;

		fileLevelData.sets.Add(newSet);
		// Selects the new set, which is always the last one.
		CurrentLevelSet = fileLevelData.sets.IndexOf(newSet);

		SelectedLevelSetChanged();
		LevelSetModified();
	}

	public void RenameCurrentLevelSet(string value)
	{
		var set = GetCurrentLevelSet();

		if (set == null) return;

		set.name = value;

		LevelSetModified();
	}
	#endregion

	#region Event Invocation
	/// <summary>
	/// Uses a null-conditional invoke, so nothing happens when there are no subscribers.
	/// </summary>
	public void SelectedLevelSetChanged()
	{
        OnSelectedLevelSetChanged?.Invoke();
	}

	public void LevelSetModified()
	{
        OnLevelSetModified?.Invoke();
	}
	#endregion

	public void SetFileDirty()
    {
		IsDirty = true;
    }

	public void SetFileClean()
    {
		IsDirty = false;
    }
}
