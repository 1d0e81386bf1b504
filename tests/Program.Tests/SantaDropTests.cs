/*
 * Tests the SantaDrop merge game: moving the dropper, merging and scoring, powerups, losing,
 * confirm modals and onboarding. The constructor registers a scene with a camera, a floor, a
 * lose-area trigger, the dropper, the UI, sounds, two powerups and the game manager, all linked
 * through named fields. The config defines four piece levels worth 1, 2, 4 and 8 merge points,
 * plus a star piece used by the free-piece powerup. DropAndLand drops the held piece, waits until
 * a new drop is possible and then lets physics run for a second, so tests can chain drops.
 */
using System.Linq;
using Advent.Core;
using Advent.Games.SantaDrop;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;


namespace Program.Tests
{
    public class SantaDropTests : AppTest
    {
        Advent.Games.SantaDrop.GameManager game;
        PieceDropper dropper;
        UIManager ui;
        BoxCollider2D loseArea;
        FreePiecePowerup freePiece;
        DestroyOnePowerup destroyOne;

        public SantaDropTests()
        {
            Scene("SantaDrop", () =>
            {
                MainCamera();
                Make<EventSystem>("EventSystem");
                // The floor is 20 wide at y -5 so dropped pieces land on it, and the trigger lose
                // area sits at y 4, above where they rest.
                Make<BoxCollider2D>("Floor").size = new Vector2(20, 1);
                GameObject.Find("Floor").transform.position = new Vector3(0, -5, 0);
                loseArea = Make<BoxCollider2D>("Lose Area");
                loseArea.isTrigger = true;
                loseArea.size = new Vector2(20, 0.5f);
                loseArea.transform.position = new Vector3(0, 4, 0);
                var config = ScriptableObject.CreateInstance<GameConfig>();
                // The array index is the piece type: two type-0 pieces merge into type 1, which
                // adds its 2 points, so the score reads "2".
                config.GamePieceData = new[] { 1, 2, 4, 8 }.Select((points, i) => new GamePieceInfo { GamePiecePrefab = Piece("Piece" + i), MergePoints = points, GamePieceNextIcon = new Sprite { name = "icon" + i } }).ToArray();
                config.FreePieceData = new GamePieceInfo { GamePiecePrefab = Piece("Star") };
                config.BiggestInitialPieceToSpawn = 1;

                dropper = Make<PieceDropper>("Dropper");
                dropper.transform.position = new Vector3(0, 6, 0);
                // The dropper moves only along x from -4 to 4 at y 6. At speed 3, holding D for
                // 0.5 seconds moves it about 1.5 units, hence the 1.4 to 1.6 range.
                Set(dropper, "minXPosition", -4f);
                Set(dropper, "maxXPosition", 4f);
                Set(dropper, "minYPosition", 6f);
                Set(dropper, "maxYPosition", 6f);
                Set(dropper, "dropperSpeed", 3f);

                ui = Make<UIManager>("UI");
                Set(ui, "NextPieceIcon", Make<SpriteRenderer>("Next"));
                foreach (string text in new[] { "scoreText", "santaText", "gameOverScoreText", "gameOverSantasText" }) Set(ui, text, Make<TextMeshProUGUI>(text));
                var gameOver = Make<CanvasGroup>("Game Over").gameObject;
                Set(ui, "gameOverContainer", gameOver);
                Set(ui, "exitConfirmModal", Make<ConfirmModal>("Exit"));
                Set(ui, "restartConfirmModal", Make<ConfirmModal>("Restart"));

                var sfx = Make<SFXManager>("SFX");
                Set(sfx, "PieceDroppedSFX", new[] { Prefabs.Clip("drop") });
                Set(sfx, "PieceCombinationSFX", new[] { Prefabs.Clip("merge1"), Prefabs.Clip("merge2") });
                Set(sfx, "FreePieceCombinationSFX", Prefabs.Clip("starMerge"));
                Set(sfx, "OnGameStartSFX", Prefabs.Clip("start"));
                Set(sfx, "OnGameEndSFX", Prefabs.Clip("end"));
                freePiece = PowerupButton<FreePiecePowerup>("Free Piece");
                destroyOne = PowerupButton<DestroyOnePowerup>("Destroy One");

                game = Make<Advent.Games.SantaDrop.GameManager>("Game");
                Set(game, "Dropper", dropper);
                Set(game, "UIManager", ui);
                Set(game, "loseAreaCollider", loseArea);
                Set(game, "gameConfig", config);
                Set(game, "freePiecePowerup", freePiece);
                Set(game, "destroyOnePowerup", destroyOne);
                Set(game, "SparkleFX", Engine.MakePrefab("Sparkle", go => go.AddComponent<SparkleFX>().animatior = go.AddComponent<Animator>()));
                Set(game, "santaOverlay", Make<SpriteRenderer>("Santa Overlay"));
                // The pointer starts over the world origin, which lines up with the dropper's x of
                // 0.
                Input.mousePosition = Camera.main.WorldToScreenPoint(Vector3.zero);
            });
        }

        static GameObject Piece(string name) => Engine.MakePrefab(name, go =>
        {
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<CircleCollider2D>();
            // Each piece's animator gets three clips named Piece1_Out to Piece3_Out, each 0.3
            // seconds long.
            go.AddComponent<Animator>().runtimeAnimatorController = new AnimatorOverrideController
            {
                animationClips = Enumerable.Range(1, 3).Select(i => new AnimationClip { name = $"Piece{i}_Out", length = 0.3f }).ToArray()
            };
            go.AddComponent<GamePiece>();
        });

        static T PowerupButton<T>(string name) where T : Powerup
        {
            var powerup = Make<T>(name);
            Set(powerup, "myImage", powerup.gameObject.AddComponent<Image>());
            // With a cooldown of 1, clicking the free piece before any merge leaves the held piece
            // alone, while one merge makes the click work.
            Set(powerup, "cooldown", 1);
            return powerup;
        }

        GamePiece[] Pieces => Object.FindObjectsOfType<GamePiece>();
        /// <summary>
        /// Single requires exactly one piece held by the dropper.
        /// </summary>
        GamePiece Held => Pieces.Single(p => dropper.isHoldingGamePiece(p));
        string Score => Get<TextMeshProUGUI>(ui, "scoreText").text;

        void DropAndLand()
        {
            Input.Press(KeyCode.Space);
            Engine.Frame();
            Input.Release(KeyCode.Space);
            // The loop waits on the game's private canDrop flag and the dropper being enabled,
            // then the extra second lets the piece land and any merge finish.
            Assert.True(Engine.RunUntil(() => Get<bool>(game, "canDrop") && dropper.IsEnabled()));
            Engine.Tick(1f);
        }

        [Fact]
        public void KeysAndMouseMoveTheDropperAndTwoSamePiecesMergeIntoTheNextWithScore()
        {
            Assert.True(PlayGame("SantaDrop"));
            Input.Press(KeyCode.D);
            Engine.Tick(0.5f);
            Input.Release(KeyCode.D);
            Assert.InRange(dropper.transform.position.x, 1.4f, 1.6f);
            Assert.Equal(dropper.transform.position, Held.transform.position);
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(-1, 0, 0));
            Engine.Frame();
            // The pointer puts the dropper straight at x -1 in one frame, unlike the keys, which
            // move it at dropper speed.
            Assert.Equal(-1f, dropper.transform.position.x, 3);

            DropAndLand();
            DropAndLand();

            Assert.Equal("2", Score);
            Assert.Contains(Pieces, p => p.Type == 1 && p.name.StartsWith("Combined"));
            Assert.Equal(2, Pieces.Length);
            // Sounds play in order: start, one drop per piece, then merge1 for the first
            // combination.
            Assert.Equal(new[] { "start", "drop", "drop", "merge1" }, SfxPlayed);
        }

        [Fact]
        public void MergesChargeThePowerupsFreePieceSwapsTheHeldPieceAndDestroyOneRemovesAClickedPiece()
        {
            Open("SantaDrop");
            freePiece.OnClick();
            Assert.Equal(0, Held.Type);
            DropAndLand();
            DropAndLand();

            freePiece.OnClick();
            // The star piece has type -1. Merging it with the type-1 piece makes type 2, so the
            // score goes from 2 to 6 and the starMerge sound plays.
            Assert.Equal(-1, Held.Type);
            Assert.Equal("Star Piece", Held.name);
            DropAndLand();
            Assert.Equal("6", Score);
            Assert.Contains(Pieces, p => p.Type == 2);
            Assert.Contains("starMerge", SfxPlayed);

            destroyOne.OnClick();
            // Destroy One disables the dropper until a piece is clicked. The clicked type-2 piece
            // is gone after 0.5 seconds, and then the dropper works again.
            Assert.False(dropper.IsEnabled());
            GamePiece target = Pieces.Single(p => p.Type == 2);
            Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
            Input.Press(KeyCode.Mouse0);
            Engine.Frame();
            Input.Release(KeyCode.Mouse0);
            Engine.Tick(0.5f);
            Assert.True(target == null);
            Assert.True(dropper.IsEnabled());
        }

        [Fact]
        public void APieceLeftInTheLoseAreaEndsTheGameSavesTheHighScoresAndShowsTheModal()
        {
            Open("SantaDrop");
            // The seeded high score of 1 is below the coming score of 2, so ending the game
            // overwrites it.
            PlayerPrefs.SetInt("SantaDrop_HighScore", 1);
            DropAndLand();
            DropAndLand();
            // The lose area moves down to where pieces rest, and three seconds with a piece inside
            // it end the game.
            loseArea.transform.position = new Vector3(0, -4, 0);
            Input.Press(KeyCode.Space);
            Engine.Frame();
            Engine.Tick(3f);

            Assert.Equal(2, PlayerPrefs.GetInt("SantaDrop_HighScore"));
            Assert.Equal(0, PlayerPrefs.GetInt("SantaDrop_HighScoreSantas"));
            Assert.True(Get<GameObject>(ui, "gameOverContainer").activeSelf);
            Assert.Equal("Score: 2\nHigh Score: 2", Get<TextMeshProUGUI>(ui, "gameOverScoreText").text);
            Assert.False(dropper.IsEnabled());
            Assert.Contains("end", SfxPlayed);
        }

        [Fact]
        public void NewGameAndExitGoThroughConfirmModalsThatPauseTheDropper()
        {
            Open("SantaDrop");
            DropAndLand();
            DropAndLand();
            // Asking for a new game pauses the dropper. Confirming resets the score to "0" and
            // leaves one piece, the new held one.
            ui.ConfirmNewGame();
            Assert.False(dropper.IsEnabled());
            Get<ConfirmModal>(ui, "restartConfirmModal").onConfirm();
            Engine.Frame();
            Assert.Equal("0", Score);
            Assert.Single(Pieces);

            ui.ConfirmExit();
            Assert.False(dropper.IsEnabled());
            // Declining the exit enables the dropper again, and confirming it goes to the main
            // scene.
            Get<ConfirmModal>(ui, "exitConfirmModal").onDecline();
            Engine.Frame();
            Assert.True(dropper.IsEnabled());
            ui.ConfirmExit();
            Get<ConfirmModal>(ui, "exitConfirmModal").onConfirm();
            Assert.True(ArriveAt(SceneNavigator.mainScene.sceneName));
        }

        [Fact]
        public void OnboardingDisablesTheDropperUntilItCloses()
        {
            Open("SantaDrop");
            var rules = Make<SantaDropStepRules>("Rules");
            Set(rules, "dropper", dropper);
            // Preparing onboarding disables the dropper, and closing it enables the dropper again
            // after a short tick.
            rules.PrepareOnboarding();
            Engine.Tick(0.1f);
            Assert.False(dropper.IsEnabled());
            rules.CloseOnboarding();
            Engine.Tick(0.1f);
            Assert.True(dropper.IsEnabled());
        }
    }
}
