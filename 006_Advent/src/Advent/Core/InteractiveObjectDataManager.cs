using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace Advent.Core
{
    public class InteractiveObjectDataManager : MonoBehaviour
    {
        public string JSONFilename;
        public List<GameObject> Toggles;
        public List<GameObject> Cycles;

        private Dictionary<string, int> SceneDataItems;

        private string JSONFilePath;

        void Start()
        {
            // There is one JSON file per scene, named by JSONFilename, under persistentDataPath.
            JSONFilePath = Application.persistentDataPath + "/" + JSONFilename + ".json";
            ApplyFromFile();
        }

        public void ApplyFromFile()
        {
            string myJSON = "";

            if (!File.Exists(JSONFilePath))
            {
                SceneDataItems = new Dictionary<string, int>();
            }
            else
            {
                myJSON = File.ReadAllText(JSONFilePath);
                // An empty or blank file is treated as having no saved state.
                if (string.IsNullOrWhiteSpace(myJSON))
                {
                    SceneDataItems = new Dictionary<string, int>();
                }
                else
                {
                    SceneDataItems = DataFromJson(myJSON);
                }
            }

            LoopThruData();

        }

        public void ApplyFromData(TextAsset myJSON)
        {
            string myJSONString = "";

            // If our JSON file for the stage is not there, set the dictionary to empty
            if (!myJSON)
            {
                SceneDataItems = new Dictionary<string, int>();
            }
            else
            {
                myJSONString = myJSON.ToString();
                if (string.IsNullOrWhiteSpace(myJSONString))
                {
                    SceneDataItems = new Dictionary<string, int>();
                }
                else
                {
                    SceneDataItems = DataFromJson(myJSONString);
                }
            }

            LoopThruData();
        }

        public void LoopThruData()
        {
            // Grab all State for our toggles
            // Save the preference on our toggle object
            foreach (GameObject o in Toggles)
            {
                IAdventEEToggle toggle = o.GetComponent<IAdventEEToggle>();
                int state = 0;

                // An object with no saved state is reset to state 0 rather than left as it is.
                if (SceneDataItems.TryGetValue(o.name, out state))
                {
                    toggle.applyCurrentState(state);
                }
                else
                {
                    toggle.applyCurrentState(0);
                }
            }

            // Grab all State for our cycle decor
            // Save the preference on our cycle decor object
            foreach (GameObject o in Cycles)
            {
                IAdventEECycle cycle = o.GetComponent<IAdventEECycle>();
                int state = 0;

                if (SceneDataItems.TryGetValue(o.name, out state))
                {
                    cycle.applyCurrentState(state);
                }
                else
                {
                    cycle.applyCurrentState(0);
                }
            }
        }

        public void StateUpdate(string hbObject, int value)
        {
            SceneDataItems[hbObject] = value;
            // The whole dictionary is rewritten on every state change.
            SaveToFile();
        }

        public void SaveToFile()
        {
            string json = SceneToJson(SceneDataItems);
            File.WriteAllText(JSONFilePath, json);
        }

        // These are all static functions so that we can expand to handle more complex objects
        static string SceneToJson(Dictionary<string, int> dictionary)
        {
            // JsonUtility.ToJson does not serialize Dictionary
            // Create new list object of interactive object items
            List<InteractiveObjectDataObject> dataList = new List<InteractiveObjectDataObject>();
            foreach(KeyValuePair<string, int> kvPair in dictionary)
            {
                dataList.Add(new InteractiveObjectDataObject
                {
                    key = kvPair.Key,
                    value = kvPair.Value
                });
            }

            // Create our wrapper object and turn the list into a JSON object
            return JsonUtility.ToJson(new InteractiveObjectDataObjectDictionaryArray
            {
                items = dataList.ToArray()
            });
        }

        // If we need to customize the state, do it here
        static Dictionary<string, int> DataFromJson(string json)
        {
            // Deserialize JSON
            InteractiveObjectDataObjectDictionaryArray customObject = JsonUtility.FromJson<InteractiveObjectDataObjectDictionaryArray>(json);
            Dictionary<string, int> returnObj = new Dictionary<string, int>();

            // Add throws on a duplicate key, and a null items array throws here.
            for (int i = 0; i < customObject.items.Length; i++)
            {
                returnObj.Add(customObject.items[i].key, customObject.items[i].value);
            }
            return returnObj;
        }
    }

    /* Define InteractiveObjectDataManager Item */
    [Serializable]
    public class InteractiveObjectDataObject
    {
        public string key;
        public int value;
    }

    /* This is to serialize Dictionary type data */
    [Serializable]
    public class InteractiveObjectDataObjectDictionaryArray
    {
        public InteractiveObjectDataObject[] items;
    }
}
