/*
 * Connects eight line-weight buttons to the drawer: each click sets the drawer's width and
 * freehand mode, highlights that button alone, and plays the select sound. Listeners run in the
 * order they were added, so the width changes before the highlight and the sound. At startup the
 * thin button is clicked in code, which sets the thin straight mode and its highlight.
 */
using UnityEngine;

public class SnowflakeLineWeightSelectorGroup : MonoBehaviour
{
    public SnowflakeLineDrawer lineDrawer;
    public BuilderCategoryButton thinLine;
    public BuilderCategoryButton mediumLine;
    public BuilderCategoryButton thickLine;
    public BuilderCategoryButton thickerLine;
    public BuilderCategoryButton freehandThinLine;
    public BuilderCategoryButton freehandMediumLine;
    public BuilderCategoryButton freehandThickLine;
    public BuilderCategoryButton freehandThickerLine;
    public AudioSource selectSfx;

    void Start()
    {
        Setup();
    }

    void Setup()
    {
        // Each button gets three separate listeners, and each setter is paired with its button,
        // for example thinLine with SetLineWidthThin.
        thinLine.frame.onClick.AddListener(() =>{
            lineDrawer.SetLineWidthThin();
        });
        thinLine.frame.onClick.AddListener(() =>
        {
            OnSelectLineWeight(thinLine);
        });

        mediumLine.frame.onClick.AddListener(() => {
            lineDrawer.SetLineWidthMedium();
        });
        mediumLine.frame.onClick.AddListener(() =>
        {
            OnSelectLineWeight(mediumLine);
        });
        mediumLine.frame.onClick.AddListener(() => {
            selectSfx.Play();
        });

        thickLine.frame.onClick.AddListener(() => {
            lineDrawer.SetLineWidthThick();
        });
        thickLine.frame.onClick.AddListener(() =>
        {
            OnSelectLineWeight(thickLine);
        }); 
        thickLine.frame.onClick.AddListener(() => {
            selectSfx.Play();
        });

        thickerLine.frame.onClick.AddListener(() => {
            lineDrawer.SetLineWidthThicker();
        });
        thickerLine.frame.onClick.AddListener(() =>
        {
            OnSelectLineWeight(thickerLine);
        }); 
        thickerLine.frame.onClick.AddListener(() => {
            selectSfx.Play();
        });

        freehandThinLine.frame.onClick.AddListener(() => {
            lineDrawer.SetLineFreehandWidthThin();
        });
        freehandThinLine.frame.onClick.AddListener(() =>
        {
            OnSelectLineWeight(freehandThinLine);
        }); 
        freehandThinLine.frame.onClick.AddListener(() => {
            selectSfx.Play();
        });

        freehandMediumLine.frame.onClick.AddListener(() => {
            lineDrawer.SetLineFreehandWidthMedium();
        });
        freehandMediumLine.frame.onClick.AddListener(() =>
        {
            OnSelectLineWeight(freehandMediumLine);
        });
        freehandMediumLine.frame.onClick.AddListener(() => {
            selectSfx.Play();
        });

        freehandThickLine.frame.onClick.AddListener(() => {
            lineDrawer.SetLineFreehandWidthThick();
        });
        freehandThickLine.frame.onClick.AddListener(() =>
        {
            OnSelectLineWeight(freehandThickLine);
        }); 
        freehandThickLine.frame.onClick.AddListener(() => {
            selectSfx.Play();
        });

        freehandThickerLine.frame.onClick.AddListener(() => {
            lineDrawer.SetLineFreehandWidthThicker();
        });
        freehandThickerLine.frame.onClick.AddListener(() =>
        {
            OnSelectLineWeight(freehandThickerLine);
        }); 
        freehandThickerLine.frame.onClick.AddListener(() => {
            selectSfx.Play();
        });

        // The thin button's sound listener is added after this invoke, so the startup selection is
        // silent while later thin clicks play the sound.
        thinLine.frame.onClick.Invoke();
                thinLine.frame.onClick.AddListener(() => {
            selectSfx.Play();
        });
    }

    /// <summary>
    /// Hides the selected marker on all eight buttons and then shows the one on the given button,
    /// so exactly one marker is shown when the button is one of the eight.
    /// </summary>
    public void OnSelectLineWeight(BuilderCategoryButton selected)
    {
        thinLine.selected.gameObject.SetActive(false);
        mediumLine.selected.gameObject.SetActive(false);
        thickLine.selected.gameObject.SetActive(false);
        thickerLine.selected.gameObject.SetActive(false);
        freehandThinLine.selected.gameObject.SetActive(false);
        freehandMediumLine.selected.gameObject.SetActive(false);
        freehandThickLine.selected.gameObject.SetActive(false);
        freehandThickerLine.selected.gameObject.SetActive(false);

        selected.selected.gameObject.SetActive(true);
    }
}
