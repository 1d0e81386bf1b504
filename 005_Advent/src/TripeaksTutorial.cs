using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SolitaireEngine;
using UnityEngine;
using UnityEngine.UI;

public class TripeaksTutorial : MonoBehaviour {
    public Canvas canvas;
    private RectTransform canvasRectTransform;

    public Text[] tutorialTexts;
    public int curTutorialStep = 0;
    public GameObject tutorialUIParent;

    public SolitaireComponent solitaire;
    public SolitaireStateManager stateManager;

    public bool tutorialActive;

    private void OnEnable()
    {
        // The subscription is only made for TriPeaks; OnDisable uses the same check so that add
        // and remove stay paired.
        if (SolitaireComponent.solitaireName == SolitaireGame.TRIPEAKS)
            solitaire.OnNewGame += StopTutorial;
    }

    private void OnDisable()
    {
        if (SolitaireComponent.solitaireName == SolitaireGame.TRIPEAKS)
            solitaire.OnNewGame -= StopTutorial;
    }

    // Use this for initialization
    void Start () {
        canvasRectTransform = canvas.GetComponent<RectTransform>();
    }    

    public void StopTutorial()
    {
        ///////////////////////////////
        // Do cleanup
        ///////////////////////////////
        curTutorialStep = 0;
        tutorialUIParent.SetActive(false);
        
        // Re-enable the Talon to deal
        solitaire.game.FindStack<Talon>().talonDealEnabled = true;

        tutorialActive = false;
    }

    public void StartTutorial()
    {
        ///////////////////////////////
        // Reset state
        ///////////////////////////////
        solitaire.NewGame(0);

        solitaire.game.comboBonusCardLocations.Clear();

        ///////////////////////////////
        // Disable functionality
        ///////////////////////////////
        
        // Prevent Talon deals until the Tutorial says so.
        solitaire.game.FindStack<Talon>().talonDealEnabled = false;

        ///////////////////////////////
        // Setup the stacks
        ///////////////////////////////
        TextAsset tutorialFile = Resources.Load<TextAsset>("Games/TriPeaks/tutorial");

        ///////////////////////////
        // Split the text by newlines
        ///////////////////////////
        string[] lines = Regex.Split(tutorialFile.text, "\r\n|\r|\n");

        ///////////////////////////
        // Process the lines of this board file.
        ///////////////////////////
        stateManager.LoadBoardStateFromTextLines(lines);
        
        ///////////////////////////////
        // Setup any UI overlays
        ///////////////////////////////
        curTutorialStep = 0;
        tutorialUIParent.SetActive(true);

        tutorialActive = true;
    }

    // Update is called once per frame
    void Update () {
        if (!tutorialActive || !tutorialUIParent.activeSelf)
        {
            return;
        }

        // Recomputed every frame, so dealing opens only while the board matches the
        // CanDealFromTalon pattern.
        solitaire.game.FindStack<Talon>().talonDealEnabled = CanDealFromTalon();

        /////////////////////////////////
        // Callbacks and sequence control
        /////////////////////////////////
        if (curTutorialStep == 0 && DetectStepTwo())        // Select column
        {
            // Set next
            curTutorialStep = 1;
        }

        if (curTutorialStep == 1 && DetectStepThree())      // Combo a few cards     
        {
            // Set next
            curTutorialStep = 2;
        }

        if (curTutorialStep == 2 && DetectStepFive())       // Move to foundation
        {
            // Set next
            curTutorialStep = 3;
        }

        if (curTutorialStep == 3 && DetectStepSix())       // Clear stacks
        {
            // Set next
            curTutorialStep = 4;
        }

        if (curTutorialStep == 4 && DetectStepSeven())       // Deal stacks
        {
            // Set next
            curTutorialStep = 5;
        }

        if (curTutorialStep == 5 && DetectStepCompleted())       // Completed!
        {
            // Set next
            curTutorialStep = 6;
        }

        //////////////////////////
        // Show current tutorial step
        //////////////////////////
        for (int tutCounter = 0; tutCounter < tutorialTexts.Length; ++tutCounter)
        {
            // Only the text whose index equals the current step is shown; step 6 shows nothing
            // unless a seventh text exists.
            tutorialTexts[tutCounter].enabled = tutCounter == curTutorialStep;
        }
    }

    //  Helper methods
    bool checkIfStacksOccupied(List<SolStack> stacks, params int[] indices)
    {
        foreach(int stackIdx in indices)
        {
            if (stacks[stackIdx].Count == 0)
                return false;
        }

        return true;
    }

    bool checkIfStacksEmpty(List<SolStack> stacks, params int[] indices)
    {
        foreach (int stackIdx in indices)
        {
            if (stacks[stackIdx].Count != 0)
                return false;
        }

        return true;
    }

    // Detection methods

    bool DetectStepOne()
    {
        return checkIfStacksOccupied(solitaire.game.stacks, 2, 6, 7, 13, 14, 15, 22, 23, 24, 25);
    }

    bool DetectStepTwo()
    {
        return checkIfStacksOccupied(solitaire.game.stacks, 2, 6, 7, 13, 14, 15, 23, 24, 25) && checkIfStacksEmpty(solitaire.game.stacks,22);
    }

    bool DetectStepThree()
    {
        return checkIfStacksOccupied(solitaire.game.stacks, 2, 6, 7, 13, 14, 15, 23) && checkIfStacksEmpty(solitaire.game.stacks, 22, 24, 25);
    }

    bool DetectStepFour()
    {
        return checkIfStacksOccupied(solitaire.game.stacks, 2, 6, 7, 13, 14, 23) && checkIfStacksEmpty(solitaire.game.stacks, 22, 24, 25, 15);
    }

    bool DetectStepFive()
    {
        return checkIfStacksOccupied(solitaire.game.stacks, 2, 6, 7, 13) && checkIfStacksEmpty(solitaire.game.stacks, 22, 24, 25, 15, 14, 23);
    }

    bool DetectStepSix()
    {
        return checkIfStacksOccupied(solitaire.game.stacks, 2) && checkIfStacksEmpty(solitaire.game.stacks, 22, 24, 25, 15, 14, 23, 6, 7, 13);
    }
    
    // Enable Talon deal functionality once all cards are cleared
    bool CanDealFromTalon()
    {
        // Also requires stack 29's top card to be an Ace; an empty stack 29 would index -1 and
        // throw.
        return checkIfStacksOccupied(solitaire.game.stacks, 2) && checkIfStacksEmpty(solitaire.game.stacks, 22, 24, 25, 15, 14, 23, 6, 7, 13) && solitaire.game.stacks[29][solitaire.game.stacks[29].Count - 1].rank == Rank.Ace;
    }

    bool DetectStepSeven()
    {
        // This step is reached once the top card of stack 29 is a Two.
        return checkIfStacksOccupied(solitaire.game.stacks, 2) && checkIfStacksEmpty(solitaire.game.stacks, 22, 24, 25, 15, 14, 23, 6, 7, 13) && solitaire.game.stacks[29][solitaire.game.stacks[29].Count - 1].rank == Rank.Two;
    }

    bool DetectStepCompleted()
    {
        return checkIfStacksEmpty(solitaire.game.stacks, 2, 6, 7, 13, 14, 15, 22, 23, 24, 25);
    }


    // Utilities
    
    //ConvertWorldPositionToCanvasPosition
    public Vector2 TransformWorldPointToCanvasPoint(Vector3 worldPosition)
    { 
        // Maps viewport 0..1 onto a canvas-centred origin, e.g. viewport x 0.75 on a 800-wide
        // canvas gives 600 - 400 = 200.
        Camera worldSpaceCamera = canvas.worldCamera;
        
        // Trabajamos con el tamaño del canvas en UI
        Vector2 proportionalSizeOfCanvas = canvasRectTransform.sizeDelta;
        
        // Calculamos la posición de nuestro elemento en el Viewport
        Vector3 worldPosition_viewportPosition = worldSpaceCamera.WorldToViewportPoint(worldPosition);

        // Calculamos la posición del elemento en nuestro objeto canvas (recordemos que la posición 0,0 en este caso se centraría en el canvas
        // por ello tenemos que restarle la mitad del tamaño del mismo, para llevarlo a la esquina del mismo.
        return new Vector2(
                (worldPosition_viewportPosition.x * proportionalSizeOfCanvas.x) - (canvasRectTransform.sizeDelta.x * 0.5f),
                (worldPosition_viewportPosition.y * proportionalSizeOfCanvas.y) - (canvasRectTransform.sizeDelta.y * 0.5f));
    }
}
