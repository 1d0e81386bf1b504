/*
 * Drives the memory card game scene with button clicks and simulated time, then checks dealing,
 * pair and mismatch handling, winning, restarting, skipping and leaving. The constructor registers
 * a builder for the "Memory" scene and opens it, so every test starts in a freshly dealt game. The
 * builder wires a GameControl to a card creator, modals, clips and a box-lid animation. Card
 * builds the card prefab with its flip rig and match effects, Cards reads the dealt cards back
 * from the grid, and Pair picks two unmatched cards. Flip clicks a card, and Engine.Tick advances
 * time before each assertion.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class MemoryTests : AppTest
    {
        /// <summary>
        /// Assigned inside the scene builder so the tests can reach the controller, its modals and
        /// its texts.
        /// </summary>
        GameControl game;
        BoxTopAnimation box;

        public MemoryTests()
        {
            Scene("Memory", () =>
            {
                var creator = Make<MemoryPieceCreator>("Creator");
                creator.memoryPiecePrefab = Engine.MakePrefab("Card", Card).GetComponent<MemoryPiece>();
                creator.memoryPieceGrid = Make<RectTransform>("Grid");
                // Nine faces, face0 to face8. The first test expects 18 cards, two per index, each
                // showing the sprite named after its index.
                creator.memoryPieceSprites = Enumerable.Range(0, 9).Select(i => new Sprite { name = "face" + i }).ToList();
                game = Make<GameControl>("Game");
                game.memoryPieceCreator = creator;
                game.gameTimerText = Make<TextMeshProUGUI>("Timer");
                game.winModalTimeText = Make<TextMeshProUGUI>("Win Time");
                // One second before a mismatched pair flips back. The first test checks a
                // half-second tick falls before it and a two-second total falls after it.
                game.nonmatchCardFlipTimerAmount = 1f;
                // The win canvas waits this long, so the win tests see it off right after the last
                // pair and on after a further 1.1 seconds.
                game.endGameLoadTime = 1f;
                game.gameOverCanvas = Make<Canvas>("Game Over").gameObject;
                game.restartModal = Make<ConfirmModal>("Restart");
                game.skipGameModal = Make<ConfirmModal>("Skip");
                game.exitModal = Make<ConfirmModal>("Exit");
                // The strings are passed to Set as member names, so they have to match
                // GameControl's members exactly.
                foreach (string clip in new[] { "newGameSound", "winSound", "matchFailedSound" }) Set(game, clip, Prefabs.Clip(clip));
                Set(game, "flipSounds", new[] { Prefabs.Clip("flip1"), Prefabs.Clip("flip2") });
                box = Make<BoxTopAnimation>("Box");
                box.boxTop = Make<Image>("Lid", box);
                box.boxTopButton = box.boxTop.gameObject.AddComponent<Button>();
                game.optionalBoxTopAnimation = box;
            });
            Open("Memory");
        }

        static void Card(GameObject go)
        {
            var piece = go.AddComponent<FancyMemoryPiece>();
            piece.button = go.AddComponent<Button>();
            // A persistent listener to OnClicked, which makes clicking the card's button the path
            // that Flip relies on.
            piece.button.onClick.AddPersistentListener(piece, "OnClicked");
            piece.coverImage = Make<Image>("Cover", piece);
            piece.pieceImage = Make<Image>("Face", piece);
            piece.flipRenderTexture = Make<RawImage>("Flip View", piece);
            piece.sfxSkipGameFlipSounds = new[] { Prefabs.Clip("skipFlip") };
            piece.flipPrefab = Engine.MakePrefab("Flip Rig", rig =>
            {
                var flip = rig.AddComponent<CardFlipAnimation>();
                flip.cardFlipAnimator = rig.AddComponent<Animator>();
                // Both states last 0.3 seconds, which is well inside the half-second tick the
                // first test waits before checking that a card is revealed.
                flip.cardFlipAnimator.AddState("Reveal", 0.3f, typeof(CardRevealedBehaviour));
                flip.cardFlipAnimator.AddState("Hide", 0.3f, typeof(CardHiddenBehaviour));
                flip.cardFlipEvents = rig.AddComponent<CardFlipEvents>();
                flip.renderCamera = Make<Camera>("Camera", flip);
                flip.backRenderer = Make<SpriteRenderer>("Back", flip);
                flip.faceRenderer = Make<SpriteRenderer>("Face", flip);
            }).GetComponent<CardFlipAnimation>();
            piece.matchAnimation = Make<CardMatchAnimation>("Match", piece);
            piece.matchAnimation.sparkleController = Make<CardFlipSparkleParticles>("Sparkles", piece.matchAnimation);
            // The match test reads Emitted on this particle system to confirm that the match
            // effect played.
            piece.matchAnimation.sparkleController.sparkleParticles = piece.matchAnimation.sparkleController.gameObject.AddComponent<ParticleSystem>();
            piece.matchAnimation.sparkleController.sparkleStreamData = new CardFlipSparkleParticles.SparkleStreamData[1];
            piece.matchAnimation.glowEffectRawImageSprite = Make<RawImage>("Glow", piece.matchAnimation);
            Set(piece.matchAnimation, "matchSuccessSound", Prefabs.Clip("match"));
        }

        /// <summary>
        /// Includes inactive children and is re-read on every access, so after a restart it returns
        /// the newly dealt cards instead of the destroyed ones.
        /// </summary>
        List<FancyMemoryPiece> Cards => game.memoryPieceCreator.memoryPieceGrid.GetComponentsInChildren<FancyMemoryPiece>(true).ToList();

        (FancyMemoryPiece, FancyMemoryPiece) Pair(bool matching)
        {
            var cards = Cards.Where(c => !c.Matched).ToList();
            var a = cards[0];
            // Always pairs the first unmatched card with the next card whose index equals it
            // (matching) or differs from it. First throws if no such card remains.
            return (a, cards.Skip(1).First(c => (c.MemoryPieceIndex == a.MemoryPieceIndex) == matching));
        }

        /// <summary>
        /// Clicks the button rather than calling the piece, so the persistent OnClicked wiring is
        /// exercised too.
        /// </summary>
        static void Flip(MemoryPiece card) => Click(card.button);

        [Fact]
        public void APairStaysUpWithItsMatchEffectAndAMismatchFlipsBack()
        {
            Assert.Equal(18, Cards.Count);
            // Every index must appear exactly twice, which gives 9 pairs for the 18 cards.
            Assert.All(Cards.GroupBy(c => c.MemoryPieceIndex), g => Assert.Equal(2, g.Count()));
            Assert.All(Cards, c => Assert.Equal(c.pieceImage.sprite.name, "face" + c.MemoryPieceIndex));

            var (a, b) = Pair(matching: false);
            Flip(a);
            Flip(b);
            // Half a second is past the 0.3-second reveal but short of the one-second mismatch
            // timer, so b is still face up.
            Engine.Tick(0.5f);
            Assert.Equal(FancyMemoryPiece.PieceState.Revealed, b.pieceState);
            // Two seconds in all: the timer text has ticked, both cards have flipped back, and the
            // selection count is back to zero.
            Engine.Tick(1.5f);
            Assert.Equal("00:01", game.gameTimerText.text);
            Assert.Equal(FancyMemoryPiece.PieceState.Hidden, a.pieceState);
            Assert.Equal(0, game.AmountSelected);

            var (c, d) = Pair(matching: true);
            Flip(c);
            Flip(d);
            // A matching pair stays face up, is marked matched, and its sparkles emit.
            Engine.Tick(2f);
            Assert.True(c.Matched && d.Matched);
            Assert.Equal(FancyMemoryPiece.PieceState.Revealed, d.pieceState);
            Assert.True(d.matchAnimation.sparkleController.sparkleParticles.Emitted > 0);
        }

        [Fact]
        public void FindingAllPairsSavesTheBestTimeAndShowsTheWinCanvas()
        {
            // Records the victory event so that, at the end, Events must hold exactly one.
            Listen("VictoryAnimationTriggered");
            // A stored best of 999 seconds lets this run of about a second beat it. The saved
            // value must land between 0.1 and 5.
            PlayerPrefs.SetFloat("memory_high_score", 999f);
            foreach (var group in Cards.GroupBy(c => c.MemoryPieceIndex))
            {
                foreach (var card in group) Flip(card);
                // Nine pairs at 0.1 seconds each come to about 0.9 seconds, which is still short
                // of the end-game delay.
                Engine.Tick(0.1f);
            }
            Assert.False(game.gameOverCanvas.activeSelf);
            Engine.Tick(1.1f);
            Assert.True(game.gameOverCanvas.activeSelf);
            Assert.InRange(PlayerPrefs.GetFloat("memory_high_score"), 0.1f, 5f);
            Assert.StartsWith("Best Time: 00:0", game.winModalTimeText.text);
            Assert.Single(Events);
        }

        [Fact]
        public void ARestartRightAfterTheLastPairKeepsTheWinCanvasOffTheNewGame()
        {
            // Every pair is flipped with no time passing, and then the restart is confirmed. The
            // 1.1-second tick outlasts the win delay, so a pending win canvas from the finished
            // game must not appear in the new game.
            foreach (var group in Cards.GroupBy(c => c.MemoryPieceIndex))
                foreach (var card in group) Flip(card);
            game.ClickedOpenRestart();
            game.restartModal.onConfirm();
            Engine.Tick(1.1f);
            Assert.False(game.gameOverCanvas.activeSelf);
        }

        [Fact]
        public void RestartAndSkipGoThroughTheirModalsAndOpenTheLidOnce()
        {
            var (a, b) = Pair(matching: true);
            Flip(a);
            Flip(b);
            // A snapshot of the old cards. After the restart they must compare equal to null,
            // which is Unity's test for a destroyed object.
            var before = Cards;
            game.ClickedOpenRestart();
            Assert.True(game.restartModal.gameObject.activeSelf);
            game.restartModal.onConfirm();
            Engine.RunFrames(1);
            Assert.False(game.restartModal.gameObject.activeSelf);
            Assert.All(before, c => Assert.True(c == null));
            Assert.Equal(18, Cards.Count);
            // The lid button stays disabled while the lid animates. After 3.1 seconds the lid sits
            // at (-15, 15, 0).
            Assert.False(box.boxTopButton.enabled);
            Engine.Tick(3.1f);
            Assert.Equal(new Vector3(-15, 15, 0), box.boxTop.transform.position);

            // Skipping reveals and matches every card, but shows no win canvas and stores no best
            // time.
            game.ClickOpenSkipGame();
            game.skipGameModal.onConfirm();
            Engine.Tick(3f);
            Assert.All(Cards, c => Assert.True(c.Matched));
            Assert.All(Cards, c => Assert.Equal(FancyMemoryPiece.PieceState.Revealed, c.pieceState));
            Assert.False(game.gameOverCanvas.activeSelf);
            Assert.False(PlayerPrefs.HasKey("memory_high_score"));
        }

        [Fact]
        public void ExitModalLeavesForTheLastHubAndBackButtonReturnsToTheLastScene()
        {
            game.ClickOpenExit();
            game.exitModal.onConfirm();
            // Confirming exit arrives at SceneNavigator's main scene.
            Assert.True(ArriveAt(SceneNavigator.mainScene.sceneName));

            PlayerPrefs.SetString("LAST_SCENE_VISIT", "Homebase");
            Make<BackToLastSceneButton>("Back").OnClick();
            Assert.True(ArriveAt("Homebase"));
            // This button has a backup navigator aimed at Memory. With the same stored last scene
            // of Homebase, it arrives at Memory instead.
            var back = Make<BackToLastSceneButton>("Back");
            back.backupSceneNav = back.gameObject.AddComponent<SceneNavigationComponent>();
            back.backupSceneNav.sceneToNavigateTo = "Memory";
            PlayerPrefs.SetString("LAST_SCENE_VISIT", "Homebase");
            back.OnClick();
            Assert.True(ArriveAt("Memory"));
        }
    }
}
