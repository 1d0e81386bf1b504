/*
 * A mouse-driven editor for placing LevelEncoderObjects. Left-clicking a parent drags off a
 * non-parent copy, while left-clicking a copy drags the copy itself. Right-click deletes copies,
 * and pressing space mid-drag leaves the dragged object behind and continues with a new copy. The
 * last object grabbed by click is kept in lastMoved. The indicator follows it, and the three
 * sliders show and edit its easy, medium and hard frequencies. The sliders are locked while there
 * is no such object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectDesigner : MonoBehaviour
{
    public Transform bounds;
    GameObject current;
    LevelEncoderObject lastMoved;
    public Slider easyFrequencySlider;
    public Slider mediumFrequencySlider;
    public Slider hardFrequencySlider;
    bool dragging = false;
    public GameObject lastMovedIndicator;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            current = FindObject();
            if (current == null)
                return;

            // Duplicate replaces current before lastMoved is set, so the copy is what gets dragged
            // and edited while the parent stays put.
            if (current.GetComponent<LevelEncoderObject>().parent)
            {
                Duplicate();
            }

            lastMoved = current.GetComponent<LevelEncoderObject>();
            SetSliderFrequencies();
            dragging = true;
        }

        if (Input.GetMouseButtonDown(1))
        {
            current = FindObject();
            if (current == null)
                return;
            // Parents can't be deleted, so a template always remains to copy from.
            if (current.GetComponent<LevelEncoderObject>().parent)
                return;

            // If this was lastMoved, Unity's null check treats it as null once destroyed, so the
            // sliders lock.
            Destroy(current);
        }

        if (Input.GetMouseButtonUp(0))
        {
            current = null;
            dragging = false;
        }

        if(dragging && current != null)
        {
            Vector3 mousePosition = Input.mousePosition;
            mousePosition.z = 10f; // distance from camera to object
            current.transform.position = Camera.main.ScreenToWorldPoint(mousePosition);

            if(Input.GetKeyDown("space"))
            {
                // The copy becomes current, so the original stays at this spot and the drag
                // continues with the copy; lastMoved is not changed.
                Duplicate();
            }
        }

        if(lastMoved != null)
        {
            lastMovedIndicator.transform.position = lastMoved.transform.position;
            UnlockFrequencies();
        }
        else
        {
            // Parks the indicator at a distant point instead of hiding it.
            lastMovedIndicator.transform.position = new Vector3(1000, 100, 0);
            LockFrequencies();
        }
    }

    GameObject FindObject()
    {
        // The z component is dropped. OverlapPoint returns a single collider, so if that collider
        // lacks a LevelEncoderObject nothing is picked.
        Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Collider2D col = Physics2D.OverlapPoint(pos);
        if (col != null)
        {
            Debug.Log(col.gameObject.name);
            if (col.gameObject.GetComponent<LevelEncoderObject>() != null)
                return col.gameObject;
        }
        return null;
    }

    void Duplicate()
    {
        var dup = Instantiate(current);
        dup.transform.parent = bounds;
        dup.transform.position = current.transform.position;
        dup.transform.rotation = current.transform.rotation;
        // Copies are marked non-parent, so clicking them drags them instead of spawning more, and
        // right-click can delete them.
        dup.GetComponent<LevelEncoderObject>().parent = false;
        current = dup;
    }

    void SetSliderFrequencies()
    {
        easyFrequencySlider.value = lastMoved.easyFreq;
        mediumFrequencySlider.value = lastMoved.mediumFreq;
        hardFrequencySlider.value = lastMoved.hardFreq;
    }

    /// <summary>
    /// Writes to lastMoved, so it depends on an object having been grabbed; the sliders are only
    /// interactable then.
    /// </summary>
    public void SetEasyFrequency()
    {
        lastMoved.easyFreq = easyFrequencySlider.value;
    }

    public void SetMediumFrequency()
    {
        lastMoved.mediumFreq = mediumFrequencySlider.value;
    }

    public void SetHardFrequency()
    {
        lastMoved.hardFreq = hardFrequencySlider.value;
    }

    void LockFrequencies()
    {
        easyFrequencySlider.interactable = false;
        mediumFrequencySlider.interactable = false;
        hardFrequencySlider.interactable = false;
    }

    void UnlockFrequencies()
    {
        easyFrequencySlider.interactable = true;
        mediumFrequencySlider.interactable = true;
        hardFrequencySlider.interactable = true;
    }
}
