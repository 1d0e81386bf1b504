/*
 * Lets the player draw a snowflake by dragging on one wedge while a copy of each stroke is created
 * under every wedge parent, and saves, loads, clears, undoes and redoes those strokes. Update
 * turns a mouse press over a wedge collider into AddLine, which creates one SnowflakeLine per
 * wedge and keeps them in currentLines. Dragging moves one proxy, and its local transform is
 * copied to every current line's own proxy. Saving walks the wedge parents' children into JSON and
 * then renders a PNG, and loading rebuilds the children from that JSON. currentLineIndex counts
 * strokes and gates Undo, and undoQueue holds removed strokes for Redo until the next AddLine
 * clears it.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Profiling;
using Advent.Core;

public class SnowflakeLineDrawer : MonoBehaviour
{
    /// <summary>
    /// Base file name, without extension, used under Application.persistentDataPath for both the
    /// .json design and the .png capture; Start may overwrite it from PlayerPrefs.
    /// </summary>
    public string snowflakeDataFilenameToLoad;

    public Canvas canvas;
    public Canvas snowflakeCanvas;
    public GameObject snowflakeLinePrefab;
    /// <summary>
    /// Parents whose children are the stroke copies, one child per stroke per wedge; a parent's
    /// position in this list is the wedgeId saved in JSON.
    /// </summary>
    public List<GameObject> wedgeParents;
    /// <summary>
    /// Matched to wedgeParents by index and handed to each SnowflakeLine, so it must be at least as
    /// long as wedgeParents.
    /// </summary>
    public List<GameObject> canvasWedgeParents;
    public bool freehandModeOn;

    private bool isLineStarted;
    /// <summary>
    /// Number of strokes on the design: AddLine and Redo raise it, DestroyLastCreatedLine lowers
    /// it, ClearDesign zeroes it, and Undo does nothing while it is zero.
    /// </summary>
    private int currentLineIndex = 0;
    private int currentPoint = 0;
    public float lineWidth = 4.5f;
    public float lineWidthThin = 4.5f;
    public float lineWidthMedium = 9f;
    public float lineWidthThick = 14f;
    public float lineWidthThicker = 17f;
    /// <summary>
    /// World-space distance the mouse must travel in freehand mode before the current lines are
    /// told to advance a point.
    /// </summary>
    public float minimumVertexDistance = 1f;
    public List<GameObject> mouseLocationProxies = new List<GameObject>();
    public GameObject mainMouseProxy;
    public int maskSortingOffsetIncrement = 1000;
    /// <summary>
    /// The lines of the stroke being drawn, one per wedge; emptied and refilled at each AddLine.
    /// </summary>
    private List<SnowflakeLine> currentLines = new List<SnowflakeLine>();
    /// <summary>
    /// Snapshots taken by Undo, newest last; Redo pops the newest and any new stroke empties the
    /// list.
    /// </summary>
    private List<SnowflakeDataObject> undoQueue = new List<SnowflakeDataObject>();
    public Advent.Core.ConfirmModal confirmModal;
    public AudioSource drawLineSfx;
    public AudioSource resetSfx;
    public AudioSource transitionSfx;
    public Texture2D LineTexture;
    public float LineTextureScale;
    public Camera snowflakeRenderTextureCamera;

    [SerializeField]
    private string objectToEditPlayerPrefKey = "SnowflakeToEdit";

    public static Texture2D _grabTexture;
    /// <summary>
    /// Lazily loads Snowflake.png from persistentDataPath on first read; if reading throws, the
    /// cache stays null and the next read tries the file again. The setter replaces the cache,
    /// which grabTextureCR uses to hand out a fresh capture.
    /// </summary>
    public static Texture2D grabTexture
    {
        get
        {
            if(_grabTexture == null)
            {
                try
                {
                    byte[] fileData = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Snowflake.png"));
                    _grabTexture = new Texture2D(2, 2);
                    _grabTexture.LoadImage(fileData);
                }
                catch
                {
                    _grabTexture = null;
                }
            }
            return _grabTexture;
        }
        set
        {
            _grabTexture = value;
        }
    }

    private void Start()
    {
        isLineStarted = false;
            
        // The modal's confirm action clears the design and its decline action does nothing.
        confirmModal.SetupModal(ClearDesign, DeclineConfirmModal); 
        
        LoadSnowflakeFromGallery();
           

    }

    private void LoadSnowflakeFromGallery()
    {
        // Only a stored key triggers a load; without it nothing is loaded or cleared.
        if (PlayerPrefs.HasKey(objectToEditPlayerPrefKey))
        {
            snowflakeDataFilenameToLoad = PlayerPrefs.GetString(objectToEditPlayerPrefKey, "SnowflakeEmpty");
            LoadSnowflake();
        }
    }


    /// <summary>
    /// Drag state kept across frames: startingDragPos is the press point in world space,
    /// freehandStartPos the point of the last freehand step, and initialWedge the wedge whose space
    /// the drag is measured in.
    /// </summary>
    private Vector3 dragOffset;
    Vector3 startingDragPos;
    Vector3 freehandStartPos;
    GameObject initialWedge;
    void Update()
    {
        var mouseCanvasPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // A zero-direction 2D raycast returns the colliders under the mouse point; if several
        // wedges overlap, the last one tagged SnowflakeWedge in the results wins.
        RaycastHit2D[] raycastHit = Physics2D.RaycastAll(new Vector2(mouseCanvasPosition.x, mouseCanvasPosition.y), Vector2.zero);
        if (raycastHit.Length > 0)
        {
            GameObject wedgeUnderMouse = null;
            for (int i = 0; i < raycastHit.Length; i++)
            {
                if (raycastHit[i].collider.tag ==  "SnowflakeWedge")
                {
                    wedgeUnderMouse = raycastHit[i].collider.gameObject;
                }
            }

            // Declared per frame, so it holds the press point only on the press frame and is zero
            // on later drag frames.
            Vector3 initialMousePositionInWedgeSpace = Vector3.zero;

            if (Input.GetMouseButtonDown(0) && !isLineStarted)
            {
                // A press over UI or off every wedge starts no stroke.
                if (IsPointerOverUIObject()) return;
                if (wedgeUnderMouse == null) return;

                if (wedgeUnderMouse != null)
                {
                    initialMousePositionInWedgeSpace = wedgeUnderMouse.transform.InverseTransformPoint(mouseCanvasPosition);
                    // The stroke starts at the press point in wedge-local space, and AddLine
                    // places a copy at those local coordinates under every wedge parent.
                    AddLine(initialMousePositionInWedgeSpace.x, initialMousePositionInWedgeSpace.y, 0, 1f);
                    initialWedge = wedgeUnderMouse;

                }

                mainMouseProxy.transform.localPosition = initialMousePositionInWedgeSpace;
                startingDragPos = GetWorldCoordinate(Input.mousePosition);
                freehandStartPos = startingDragPos;

                isLineStarted = true;
            }

            if (Input.GetMouseButton(0) && isLineStarted)
            {
                Vector3 last_mouse_pos = GetWorldCoordinate(Input.mousePosition);

                //Simple drag effect
                dragOffset = startingDragPos
                                - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                // The world-space offset from the press point is turned into the initial wedge's
                // local axes, so the stroke follows the mouse even when that wedge is rotated or
                // scaled.
                dragOffset = initialWedge.transform.InverseTransformVector(dragOffset);

                // Example: on the press frame the initial point (5,2,0) and a zero offset put the
                // proxy at (5,2,0); on later frames the initial point is zero, so moving the mouse
                // +3 along the wedge's x gives an offset of (-3,0,0) and a proxy at (3,0,0).
                Vector3 mouseLocation = initialMousePositionInWedgeSpace - dragOffset;
                mouseLocation.z = 0;

                mainMouseProxy.transform.localPosition = mouseLocation;
                UpdateAllRelatedLines(currentLineIndex);

                // In freehand mode, once the mouse has moved more than minimumVertexDistance from
                // the last step, every current line advances via IncrementCurrentPoint and the
                // step point moves to the mouse; straight modes never advance, so dragging only
                // moves the proxy.
                if (freehandModeOn && Vector3.Distance(last_mouse_pos, freehandStartPos) > minimumVertexDistance)
                {
                    foreach (var item in currentLines)
                    {
                        item.IncrementCurrentPoint();
                    }
                    freehandStartPos = last_mouse_pos;
                }
            }

        }
        
        // Checked outside the raycast branch so releasing over empty space still ends the stroke.
        if (isLineStarted && Input.GetMouseButtonUp(0))
        {
            isLineStarted = false;
            // The stroke's lines stay in currentLines; only their lineStarted flags are reset.
            ClearIsLineStartedFlagsOnCurrentLines();
        }
    }

    void ClearIsLineStartedFlagsOnCurrentLines()
    {
        foreach (var line in currentLines)
        {
            line.lineStarted = false;
        }
    }

    [ContextMenu("Save Snowflake")]
    public void SaveSnowflake()
    {
        // Serializes every child of every wedge parent in hierarchy order, with wedgeId set to the
        // parent's index in wedgeParents.
        var sampleData = new SnowflakeDataObject();
        var wedgeIndex = 0;
        var snowflake = new List<SnowflakeLineObject>();
        foreach (var lineParent in wedgeParents)
        {
            var lineIndex = 0;
            foreach (Transform line in lineParent.transform)
            {
                var lineToAdd = line.GetComponent<SnowflakeLine>();
                var item = new SnowflakeLineObject();

                item.wedgeId = wedgeIndex;
                // Width is read at index 0 of the line and stored once per line.
                item.lineWidth = lineToAdd.line.GetWidth(0);
                var points = new List<SnowflakePoint>();
                foreach (var point in lineToAdd.line.points3)
                {
                    var newPoint = new SnowflakePoint();
                    newPoint.x = point.x;
                    newPoint.y = point.y;
                    newPoint.z = point.z;
                    points.Add(newPoint);
                }
                item.points = points.ToArray();
                snowflake.Add(item);

                lineIndex++;
            }

            wedgeIndex++;
        }
        sampleData.lines = snowflake.ToArray();

        string json = JsonUtility.ToJson(sampleData);
        // The JSON is written before the capture, and both files share the base name.
        File.WriteAllText(Application.persistentDataPath + "/" + snowflakeDataFilenameToLoad + ".json", json);
        grabTextureCR();
    }

    void grabTextureCR()
    {
        // Both evaluate to 512, so the capture is 512 by 512 with a 24-bit depth buffer.
        int width = Mathf.Max(512, 1);
        int height = Mathf.Max(512, 1);
        RenderTexture snipTexture = new RenderTexture(width, height, 24);

        snowflakeRenderTextureCamera.clearFlags = CameraClearFlags.SolidColor;

        // The render texture must be active before ReadPixels, which copies from the active render
        // texture into grabTexture.
        RenderTexture.active = snipTexture;
        snowflakeRenderTextureCamera.gameObject.SetActive(true);
        // The canvas is switched to camera space so the capture camera draws it;
        // ResetSnowflakeCanvasAfterCapture switches it back to overlay.
        PrepSnowflakeCanvasForCapture();
        snowflakeRenderTextureCamera.targetTexture = snipTexture;
        snowflakeRenderTextureCamera.Render();
        // Assigning through the property replaces the static cache, so later reads of grabTexture
        // return this capture without touching disk.
        grabTexture = new Texture2D(snipTexture.width, snipTexture.height, TextureFormat.RGBA32, false);
        grabTexture.ReadPixels(new Rect(0, 0, snipTexture.width, snipTexture.height), 0, 0);
        grabTexture.Apply();
        // The capture is copied out, so the render texture made for it is freed.
        RenderTexture.active = null;
        snowflakeRenderTextureCamera.targetTexture = null;
        snipTexture.Release();
        Destroy(snipTexture);
        snowflakeRenderTextureCamera.gameObject.SetActive(false);
        ResetSnowflakeCanvasAfterCapture();
        // Encoding happens after the canvas reset, and the PNG is written next to the JSON.
        byte[] bytes = grabTexture.EncodeToPNG();
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, snowflakeDataFilenameToLoad + ".png"), bytes);

    }
    public void PrepSnowflakeCanvasForCapture()
    {
        snowflakeCanvas.renderMode = RenderMode.ScreenSpaceCamera;

        snowflakeCanvas.worldCamera = snowflakeRenderTextureCamera;
    }

    public void ResetSnowflakeCanvasAfterCapture()
    {
        snowflakeCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
    }

    [ContextMenu("Load Snowflake")]
    void LoadSnowflake()
    {
        // Clearing first empties undo history, resets the stroke count and plays the reset sound,
        // even when no file is found.
        ClearDesign();
        Debug.Log("Loading " + snowflakeDataFilenameToLoad);

        string path = Application.persistentDataPath + "/" + snowflakeDataFilenameToLoad + ".json";
        // A missing file or blank JSON leaves the design empty.
        if (File.Exists(path))
        {
            string json = File.ReadAllText(path);

            if (!string.IsNullOrWhiteSpace(json))
            {
                SnowflakeDataObject loadedData = JsonUtility.FromJson<SnowflakeDataObject>(json);
                int lineCount = 1;
                for (int i = 0; i < loadedData.lines.Length; i++)
                {
                    var wedgeId = loadedData.lines[i].wedgeId;
                    // wedgeId indexes both wedge lists, so each saved id must be below their
                    // counts.
                    var parent = wedgeParents[wedgeId];
                    var newLine = Instantiate(snowflakeLinePrefab, parent.transform, false);
                    newLine.name = "SnowflakeLine";
                    newLine.GetComponent<SnowflakeLine>().CreateLineFromData(loadedData.lines[i], canvasWedgeParents[wedgeId].transform, LineTexture, LineTextureScale);
                    lineCount++;
                }
                // Example: 24 saved lines end with lineCount at 25, and 25 / 12 in integer
                // division gives a stroke count of 2.
                currentLineIndex = lineCount / 12;
            }
        }
    }

    [ContextMenu("Clear Design")]
    public void ClearDesign()
    {
        // Destroy takes effect at the end of the frame, so the children still exist until then.
        for (int i = 0; i < wedgeParents.Count; i++)
        {
            foreach (GameObject child in HelperChildren.GetChildren(wedgeParents[i]))
            {
                Destroy(child);
            }
        }
        currentLines.Clear();
        undoQueue.Clear();
        isLineStarted = false;
        currentLineIndex = 0;
        PlayClearSfx();
    }

    public void DeclineConfirmModal()
    {

    }
    /// <summary>
    /// Snapshots the last child of every wedge parent into one SnowflakeDataObject, pushes it for
    /// Redo, then destroys those children. Every wedge parent needs a child whenever
    /// currentLineIndex is above zero, since GetChild with index -1 throws.
    /// </summary>
    public void Undo()
    {
        if (currentLineIndex == 0) return;
        var sampleData = new SnowflakeDataObject();
        var wedgeIndex = 0;
        var snowflake = new List<SnowflakeLineObject>();
        foreach (var lineParent in wedgeParents)
        {
            var lineToAdd = lineParent.transform.GetChild(lineParent.transform.childCount - 1).GetComponent<SnowflakeLine>();
            var item = new SnowflakeLineObject();

            item.wedgeId = wedgeIndex;
            item.lineWidth = lineToAdd.line.GetWidth(0);
            var points = new List<SnowflakePoint>();
            foreach (var point in lineToAdd.line.points3)
            {
                var newPoint = new SnowflakePoint();
                newPoint.x = point.x;
                newPoint.y = point.y;
                newPoint.z = point.z;
                points.Add(newPoint);
            }
            item.points = points.ToArray();
            snowflake.Add(item);

            wedgeIndex++;
        }
        sampleData.lines = snowflake.ToArray();
        undoQueue.Add(sampleData);
        DestroyLastCreatedLine();
    }

    /// <summary>
    /// Removes the last child under each wedge parent as one stroke.
    /// </summary>
    void DestroyLastCreatedLine()
    {
        if (currentLineIndex == 0) return;
        foreach (var lineParent in wedgeParents)
        {
            Destroy(lineParent.transform.GetChild(lineParent.transform.childCount - 1).gameObject);
        }
        currentLineIndex--;
    }   

    /// <summary>
    /// Rebuilds the newest snapshot under the wedge parents named by its wedgeIds, raises the
    /// stroke count and pops the snapshot; with an empty queue it does nothing.
    /// </summary>
    public void Redo()
    {
        if (undoQueue.Count == 0) return;

        var lastUndo = undoQueue[undoQueue.Count - 1];
        for (int i = 0; i < lastUndo.lines.Length; i++)
        {
            var wedgeId = lastUndo.lines[i].wedgeId;
            var parent = wedgeParents[wedgeId];
            var newLine = Instantiate(snowflakeLinePrefab, parent.transform, false);
            newLine.name = "SnowflakeLine_" + currentLineIndex;
            newLine.GetComponent<SnowflakeLine>().CreateLineFromData(lastUndo.lines[i], canvasWedgeParents[wedgeId].transform, LineTexture, LineTextureScale);
        }
        currentLineIndex++;
        undoQueue.RemoveAt(undoQueue.Count - 1);
    }
    

    /// <summary>
    /// Starts a new stroke. A new drawing discards redo history, and currentLines is refilled with
    /// one SnowflakeLine per wedge, each set up with the current lineWidth and its matching canvas
    /// wedge parent.
    /// </summary>
    public void AddLine(float xPos, float yPos, float rotation, float scale = 1f, int sortingNumber = -1, bool flipX = false, bool flipY = false)
    {
        undoQueue.Clear();
        currentLines.Clear();
        PlayDrawLineSfx();
        int maskSortingCount = 0;
        int index = 0;

        foreach (var lineParent in wedgeParents)
        {
            var newLine = Instantiate(snowflakeLinePrefab, lineParent.transform, false);
            newLine.name = "SnowflakeLine_" + currentLineIndex;
            newLine.transform.localPosition = new Vector3(xPos, yPos, 0);
            newLine.transform.Rotate(0, 0, rotation);
            newLine.transform.localScale = new Vector3(scale, scale, 1);
            maskSortingCount += maskSortingOffsetIncrement;
            var snowflakeReference = newLine.GetComponent<SnowflakeLine>();
            currentLines.Add(snowflakeReference);
            // Setup receives the line's world position after its local placement, so each wedge
            // copy gets its own world start point.
            snowflakeReference.Setup(canvas.gameObject, newLine.transform.position, lineWidth, canvasWedgeParents[index].transform, LineTexture, LineTextureScale);
            index++;
        }
        currentLineIndex++;
    }

    /// <summary>
    /// Rebuilds mouseLocationProxies from currentLines on every call, then copies the main proxy
    /// onto each.
    /// </summary>
    public void UpdateAllRelatedLines(int lineIndex)
    {
        mouseLocationProxies.Clear();
        foreach (var item in currentLines)
        {
            mouseLocationProxies.Add(item.gameObject);
        }
        moveAllShapes(mainMouseProxy);
    }

    /// <summary>
    /// Copies local position, rotation and scale, so each line's proxy takes the same values in its
    /// own parent's space.
    /// </summary>
    void moveAllShapes(GameObject selectedObject)
    {
        foreach (var lineObject in mouseLocationProxies)
        {
            var mouseProxy = lineObject.GetComponent<SnowflakeLine>().mouseLocationProxy;
            mouseProxy.transform.localPosition = new Vector3(selectedObject.transform.localPosition.x, selectedObject.transform.localPosition.y, selectedObject.transform.localPosition.z);
            mouseProxy.transform.localRotation = new Quaternion(selectedObject.transform.localRotation.x, selectedObject.transform.localRotation.y, selectedObject.transform.localRotation.z, selectedObject.transform.localRotation.w);
            mouseProxy.transform.localScale = new Vector3(selectedObject.transform.localScale.x, selectedObject.transform.localScale.y, selectedObject.transform.localScale.z);
        }
    }

    /// <summary>
    /// A fixed depth of 1 is used for z before the screen point is converted.
    /// </summary>
    private Vector3 GetWorldCoordinate(Vector3 mousePosition)
    {
        Vector3 mousePos = new Vector3(mousePosition.x, mousePosition.y, 1);

        return Camera.main.ScreenToWorldPoint(mousePos);
    }

    /// <summary>
    /// Straight modes turn freehand off; the freehand setters below use the same widths with
    /// freehand on.
    /// </summary>
    public void SetLineWidthThin()
    {
        freehandModeOn = false;
        lineWidth = lineWidthThin;
    }
    public void SetLineWidthMedium()
    {
        freehandModeOn = false;
        lineWidth = lineWidthMedium;
    }
    public void SetLineWidthThick()
    {
        freehandModeOn = false;
        lineWidth = lineWidthThick;
    }
    public void SetLineWidthThicker()
    {
        freehandModeOn = false;
        lineWidth = lineWidthThicker;
    }
    public void SetLineFreehandWidthThin()
    {
        freehandModeOn = true;
        lineWidth = lineWidthThin;
    }
    public void SetLineFreehandWidthMedium()
    {
        freehandModeOn = true;
        lineWidth = lineWidthMedium;
    }
    public void SetLineFreehandWidthThick()
    {
        freehandModeOn = true;
        lineWidth = lineWidthThick;
    }
    public void SetLineFreehandWidthThicker()
    {
        freehandModeOn = true;
        lineWidth = lineWidthThicker;
    }

    private void PlayClearSfx()
    {
        resetSfx.Play();
    }
    private void PlayDrawLineSfx()
    {
        drawLineSfx.Play();
    }

    /// <summary>
    /// Any hit from any EventSystem raycaster counts as being over UI.
    /// </summary>
    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

        return results.Count > 0;
    }
}
