using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core
{
    /// <summary>
    /// Controls the behaviour of a simple button to display the delete account modal.
    /// </summary>
    public class DeleteAccountButton : MonoBehaviour
    {
        [SerializeField]
        private Button delete;
        [SerializeField]
        private GameObject deleteModalPrefab;

        void Start()
        {
            delete.onClick.AddListener(() => OnDeleteClicked());
        }

        /// <summary>
        /// Callback when the delete button is clicked which should display a delete account
        /// modal to confirm account removal. 
        /// </summary>
        private void OnDeleteClicked()
        {
            InstantiateDeleteModalPrefab();
        }

        /// <summary>
        /// Spawns the prefab for the delete modal and sets it to be a child of the Settings Manager.
        /// </summary>
        private void InstantiateDeleteModalPrefab()
        {
            GameObject deleteModal = Instantiate(this.deleteModalPrefab);
            // Parented under SettingsManager, so the modal lives in the manager's object tree.
            Transform parent = SettingsManager.instance.gameObject.transform;
            deleteModal.transform.SetParent(parent);
            deleteModal.transform.SetAsLastSibling();
            RectTransform rect = deleteModal.transform as RectTransform;
            // Zero offsets make the rect match its anchors.
            rect.offsetMin = new Vector2(0, 0);
            rect.offsetMax = new Vector2(0, 0);
            // Scale is reset to one after the parent change.
            deleteModal.transform.localScale = Vector3.one;
        }

    }
}
