/*
 * Drives the updater screen from two UpdateOperator events. Each downloaded file shows the loading
 * bar and sets its fill to the current/total ratio. The ready event swaps the loader for the
 * update prompt.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

public class UpdaterUIManager : MonoBehaviour
{
    [Header("Sections")]
    [SerializeField] private GameObject loaderObjects;
    [SerializeField] private GameObject updatePrompt;

    [Header("Loading Bar")]
    [SerializeField] private GameObject loadingBar;

    [SerializeField] private Image loaderFill;

    // Start is called before the first frame update
    void Start()
    {
        // The bar starts empty and hidden until the first file event arrives.
        loaderFill.fillAmount = 0;

        loadingBar.SetActive(false);
        loaderObjects.SetActive(true);
        updatePrompt.SetActive(false);

        EventManager.instance.AddEventListener(UpdateOperator.FILE_DOWNLOADED_EVENT, OnFileDownloaded);
        EventManager.instance.AddEventListener(UpdateOperator.UPDATE_READY_EVENT, OnUpdateReady);
    }

    private void OnFileDownloaded(object e)
    {
        FileDownloadedEventData data = (FileDownloadedEventData)e;

        loaderObjects.SetActive(true);
        loadingBar.SetActive(true);

        if(data != null)
        {
            // For example, file 3 of 12 gives a fill of 0.25.
            loaderFill.fillAmount = (float)data.currentFile / (float)data.totalFiles;
        }
    }

    private void OnUpdateReady(object e)
    {
        // Display update button
        loaderObjects.SetActive(false);
        // Hides the loader section, bar included, and shows the update prompt.
        updatePrompt.SetActive(true);
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(UpdateOperator.FILE_DOWNLOADED_EVENT, OnFileDownloaded);
        EventManager.instance.RemoveEventListener(UpdateOperator.UPDATE_READY_EVENT, OnUpdateReady);
    }
}
