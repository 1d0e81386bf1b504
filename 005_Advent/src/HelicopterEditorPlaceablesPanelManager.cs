/*
 * At Start, builds the editor's lists of placeable objects with one panel per pool entry, each
 * cloned from the template. ItemPickup objects go to the collectibles list in blue. Everything
 * else goes to the obstacles list, red for Obstacle and dark green otherwise. Tab buttons switch
 * which list is visible, and the arrow buttons tween the obstacles list's horizontal scroll.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HelicopterEditorPlaceablesPanelManager : MonoBehaviour
{
    public LevelObjectManager levelObjectManager;

    public HelicopterEditorObjectPanel template;

    public ScrollRect obstaclesScrollRect;
    public ScrollRect collectiblesScrollRect;

    public Button leftButton;
    public Button rightButton;

    public Button obstaclesButton;
    public Button collectiblesButton;

    void Start()
    {
        foreach(var poolEntry in levelObjectManager.poolEntries)
        {
            HelicopterEditorObjectPanel objectPanel;

            // The category is taken from the LevelObject component on the pool's template prefab.
            LevelObject levelObject = poolEntry.pool.template.GetComponent<LevelObject>();

            if (levelObject is ItemPickup)
            {
                objectPanel = GameObject.Instantiate(template, collectiblesScrollRect.content);
                objectPanel.image.color = Color.blue;
            }
            else if(levelObject is Obstacle)
            {
                objectPanel = GameObject.Instantiate(template, obstaclesScrollRect.content);
                objectPanel.image.color = Color.red;
            }
            else
            {
                objectPanel = GameObject.Instantiate(template, obstaclesScrollRect.content);
                objectPanel.image.color = new Color(0f, 0.4f, 0f);
            }

            // One chained assignment makes the pool entry's name the GameObject name, the visible
            // title and the lookup key.
            objectPanel.gameObject.name = objectPanel.title.text = objectPanel.objectKey = poolEntry.name;
            // A clone copies the template's active state, so each panel is turned on here even if
            // the template is inactive.
            objectPanel.gameObject.SetActive(true);
        }
        leftButton.onClick.AddListener(ScrollLeft);
        rightButton.onClick.AddListener(ScrollRight);

        obstaclesButton.onClick.AddListener(PressObstaclesButton);
        collectiblesButton.onClick.AddListener(PressCollectiblesButton);
    }

    void ScrollLeft()
    {
        // Scrolls a quarter of the range over half a second, and the clamp keeps the target within
        // 0..1. For example, a position of 0.1 goes to 0 instead of -0.15.
        obstaclesScrollRect.DOHorizontalNormalizedPos(Mathf.Clamp01(obstaclesScrollRect.horizontalNormalizedPosition - 0.25f), 0.5f);
    }

    void ScrollRight()
    {
        obstaclesScrollRect.DOHorizontalNormalizedPos(Mathf.Clamp01(obstaclesScrollRect.horizontalNormalizedPosition + 0.25f), 0.5f);
    }

    private void PressObstaclesButton()
    {
        obstaclesScrollRect.gameObject.SetActive(true);
        collectiblesScrollRect.gameObject.SetActive(false);

        // The button of the visible tab is disabled so it reads as selected, and the other tab is
        // re-enabled.
        obstaclesButton.interactable = false;
        collectiblesButton.interactable = true;

        // Both lists go back to their start, so a switched-to tab always opens at the left.
        obstaclesScrollRect.horizontalNormalizedPosition = collectiblesScrollRect.horizontalNormalizedPosition = 0;
    }

    private void PressCollectiblesButton()
    {
        obstaclesScrollRect.gameObject.SetActive(false);
        collectiblesScrollRect.gameObject.SetActive(true);

        obstaclesButton.interactable = true;
        collectiblesButton.interactable = false;

        obstaclesScrollRect.horizontalNormalizedPosition = collectiblesScrollRect.horizontalNormalizedPosition = 0;
    }
}
