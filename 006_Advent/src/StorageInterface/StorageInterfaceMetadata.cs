/*
 * Asset listing the namespace-qualified class names of the storage modules and optional scene
 * helper that Storage.Initialize creates by reflection.
 */
using System.Collections.Generic;
using UnityEngine;

namespace StorageInterface
{
    /// <summary>
    /// Storage.Initialize loads it from Resources under this file name.
    /// </summary>
    [CreateAssetMenu(fileName = "StorageModuleMetaData", 
        menuName = "ScriptableObjects/Storage Module Metadata", order = 1)]
    public class StorageInterfaceMetadata : ScriptableObject
    {
        [Tooltip("Add the class names (include namespaces) of your storage modules here. e.g. \"MyNamespace.TemporaryStorageModule\"")]
        public List<string> storageModuleClassNames;
        [Tooltip("[Optional] Add the name of class (include namespaces) of your scene helper here. (e.g. \"MyNamespace.TemporaryStorageModule\")")]
        public string sceneHelperClassName;

        /// <summary>
        /// Returns a new list, so callers cannot change the serialized field through it.
        /// </summary>
        public List<string> GetModuleClassNames()
        {
            List<string> classNames = new List<string>();
            classNames.AddRange(storageModuleClassNames);
            return classNames;
        }
    }
}
