/*
 * Builds a Mahjong scene in code and tests play through GameManager. The scene has a top-down
 * camera, audio clips, a tile prefab, win and lose end panels, a HUD and a board selection panel,
 * with nonpublic fields filled by name through Set. Live, FreePair and ClickOn find removable
 * tiles and click them through simulated mouse input at their screen position. Deal replaces the
 * board with a few chosen tiles by invoking GameManager's nonpublic SpawnTileAtPosition. The tests
 * cover selecting and matching, layout changes, undo, redo, hint, shuffle and guide, win and loss,
 * and the rule for which tiles are free.
 */
using System;
using System.Linq;
using System.Reflection;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class MahjongTests : AppTest
    {
        GameManager gm;
        Mahjong_GamePanel hud;
        Mahjong_EndPanel win, lose;
        GameboardSelectionPanel selection;

        public MahjongTests()
        {
            // MahjongBoard.Selection is static, so it keeps its value across test instances. It is
            // reset here because the layout tests change it to 1 and 2, while other tests expect
            // layout 0 with its 144 tiles.
            MahjongBoard.Selection = 0;
            Scene("Mahjong", () =>
            {
                var cam = Make<Camera>("Main Camera");
                cam.tag = "MainCamera";
                // Rotating 90 degrees about X points the camera straight down at the tiles from
                // above, so WorldToScreenPoint in ClickOn lands the mouse on a tile.
                cam.transform.position = new Vector3(8, 10, 6);
                cam.transform.rotation = Quaternion.Euler(90, 0, 0);
                cam.orthographicSize = 8;
                var audio = Make<MahjongAudioManager>("Audio");
                foreach (string clip in new[] { "clipSelect", "clipDeselect", "clipMatch", "clipShuffle", "clipIncorrect", "onboardSelect", "win" })
                    Set(audio, clip, Prefabs.Clip(clip));
                gm = Make<GameManager>("Game Manager");
                gm.tilePrefab = Engine.MakePrefab("Tile", Tile);
                gm.tileParent = Make<Transform>("Tiles");
                // One sprite is made per MahjongTileType name, so every tile type has a sprite.
                Set(gm, "mahjongSprites", Enum.GetNames(typeof(MahjongTileType)).Select(n => new Sprite { name = n }).ToList());
                Set(gm, "panelWin", win = EndPanel("Win"));
                Set(gm, "panelLose", lose = EndPanel("Lose"));
                hud = Make<Mahjong_GamePanel>("HUD");
                hud.Timer = Make<TextMeshProUGUI>("Timer", hud);
                hud.Matches = Make<TextMeshProUGUI>("Matches", hud);
                selection = Make<GameboardSelectionPanel>("Board Selection");
                selection.gameManager = gm;
                selection.selectionPanel = Make<RectTransform>("Panel", selection).gameObject;
                selection.ConfirmationPanel = Make<RectTransform>("Confirm", selection).gameObject;
                selection.ConfirmationPanel.SetActive(false);
                selection.tGroup = Make<ToggleGroup>("Toggles", selection);
                selection.FirstToggle = Make<Toggle>("First", selection.tGroup);
                selection.SecondToggle = Make<Toggle>("Second", selection.tGroup);
                selection.ThirdToggle = Make<Toggle>("Third", selection.tGroup);
                foreach (var t in new[] { selection.FirstToggle, selection.SecondToggle, selection.ThirdToggle }) t.group = selection.tGroup;
                selection.toggleSFX = Prefabs.Clip("toggle");
            });
            Open("Mahjong");
        }

        static void Tile(GameObject go)
        {
            var tile = go.AddComponent<MahjongTile>();
            // The box collider gives each tile something for the mouse click to hit.
            go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.2f, 0.5f);
            tile.Model = Make<Renderer>("Model", tile).gameObject;
            foreach (string part in new[] { "picture", "shadow", "border" }) Set(tile, part, Make<SpriteRenderer>(part, tile));
            var tint = Make<SpriteRenderer>("Tint", tile).gameObject.AddComponent<ApplyColorTint>();
            tint.myMaterial = new Material();
        }

        static Mahjong_EndPanel EndPanel(string name)
        {
            var panel = Make<Mahjong_EndPanel>(name);
            var body = Make<RectTransform>("Body", panel);
            // Body is child 0 of the panel and starts inactive, and the tests read
            // GetChild(0).activeSelf to tell whether a panel is showing.
            body.gameObject.SetActive(false);
            panel.DoneButton = Make<Button>("Done", body);
            panel.PlayAgainButton = Make<Button>("Play Again", body);
            panel.BoardSelectionButton = Make<Button>("Boards", body);
            panel.FinalTimeText = Make<TextMeshProUGUI>("Final", body);
            panel.BestTimeText = Make<TextMeshProUGUI>("Best", body);
            panel.sceneNav = panel.gameObject.AddComponent<SceneNavigationComponent>();
            return panel;
        }

        /// <summary>
        /// Flattens the three-dimensional tiles array and drops empty or destroyed cells, using
        /// Unity's null comparison for destroyed objects.
        /// </summary>
        MahjongTile[] Live => gm.tiles.Cast<MahjongTile>().Where(t => t != null).ToArray();

        /// <summary>
        /// Returns the first pair of distinct removable tiles whose ids are equal when sameType is
        /// true, or different when it is false, or null if there is none. Only the same-type search
        /// shuffles, and it repeats until two free tiles share an id. For example, free ids A, B, A
        /// with sameType true give the first and third tiles.
        /// </summary>
        MahjongTile[] FreePair(bool sameType = true)
        {
            // A deal may open with no free pair; a shuffle gives another arrangement.
            while (sameType && !Live.Where(gm.CanRemove).GroupBy(t => t.id).Any(g => g.Count() > 1)) gm.Shuffle();
            var free = Live.Where(gm.CanRemove).ToArray();
            return free.SelectMany(a => free.Where(b => b != a && (a.id == b.id) == sameType).Select(b => new[] { a, b })).FirstOrDefault();
        }

        void ClickOn(MahjongTile tile)
        {
            // The button is held for one frame so the game's per-frame input handling sees the
            // press before it is released.
            Input.mousePosition = Camera.main.WorldToScreenPoint(tile.transform.position);
            Input.Press(KeyCode.Mouse0);
            Engine.RunFrames(1);
            Input.Release(KeyCode.Mouse0);
        }

        /// <summary>Leaves only the given tiles on a fresh grid, as a saved position would.</summary>
        void Deal(params (MahjongTileType type, int x, int y, int z)[] cells)
        {
            // Destroyed tiles are removed only at the end of a frame, so a frame runs before the
            // array is replaced.
            gm.ClearBoard();
            Engine.RunFrames(1);
            // The cells are indexed x, y, z, the same way the tests read gm.tiles, with y as the
            // stacking layer.
            gm.tiles = new MahjongTile[15, 6, 9];
            var spawn = typeof(GameManager).GetMethod("SpawnTileAtPosition", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var c in cells) spawn.Invoke(gm, new object[] { c.type, new Vector3Int(c.x, c.y, c.z) });
        }

        [Fact]
        public void ClicksSelectAFreeTileMatchAPairAndFlashAWrongOne()
        {
            // The default layout 0 deals 144 tiles.
            Assert.Equal(144, gm.TilesToGo);
            Assert.Equal(144, gm.tileParent.childCount);

            // Selecting one tile and then a free tile of a different type flashes the second tile
            // as Incorrect. Clicking the first tile again clears its selection.
            var wrong = FreePair(sameType: false);
            ClickOn(wrong[0]);
            Assert.Equal(TileHighlightState.Selected, wrong[0].GetCurrentState);
            ClickOn(wrong[1]);
            Assert.Equal(TileHighlightState.Incorrect, wrong[1].GetCurrentState);
            // After half a second the incorrect flash has returned to Normal.
            Engine.Tick(0.5f);
            Assert.Equal(TileHighlightState.Normal, wrong[1].GetCurrentState);
            ClickOn(wrong[0]);
            Assert.Equal(TileHighlightState.Normal, wrong[0].GetCurrentState);

            var pair = FreePair();
            ClickOn(pair[0]);
            ClickOn(pair[1]);
            Assert.Equal(142, gm.TilesToGo);
            Assert.Equal("1", hud.Matches.text);
            Assert.True(pair[0].isMatched && pair[1].isMatched);
            // Matched tiles stay in place for a moment and are destroyed within 1.2 seconds, after
            // which both references compare equal to null.
            Engine.Tick(1.2f);
            Assert.True(pair[0] == null && pair[1] == null);
            Assert.True(gm.CurrentTime > TimeSpan.Zero);
        }

        [Fact]
        public void ChoosingALayoutAfterConfirmationRebuildsTheBoard()
        {
            // With OpenPanel(true), a toggle only opens the confirmation and input stays blocked.
            // Selection changes to 2, with a rebuilt board of 168 tiles, only after
            // ConfirmBoardChange.
            selection.OpenPanel(true);
            Assert.True(gm.BlockInput);
            selection.ThirdToggle.OnPointerClick(null);
            Assert.True(selection.ConfirmationPanel.activeSelf);
            Assert.Equal(0, MahjongBoard.Selection);

            selection.ConfirmBoardChange();
            Assert.Equal(2, MahjongBoard.Selection);
            Assert.Equal(168, gm.TilesToGo);
            Assert.False(selection.selectionPanel.activeSelf);
            Assert.False(gm.BlockInput);

            // Setting layout 1 from the menu and then resetting deals 140 tiles, so layouts 0, 1
            // and 2 give 144, 140 and 168 tiles.
            Make<MahjongBoardSelection>("Menu").SetBoard(1);
            gm.ResetBoard();
            Assert.Equal(140, gm.TilesToGo);
        }

        [Fact]
        public void ChoosingALayoutOnTheFirstRunDealsItOnce()
        {
            // With OpenPanel(false), a toggle applies the layout at once, with no confirmation
            // step.
            selection.OpenPanel(false);
            selection.SecondToggle.OnPointerClick(null);
            Assert.Equal(1, MahjongBoard.Selection);
            Assert.Equal(140, gm.TilesToGo);
        }

        [Fact]
        public void UndoRedoHintShuffleKeysGuideAndNewDeal()
        {
            // Undo restores both tiles and the match count, and redo reapplies the match without
            // adding a second entry to Moves.
            var pair = FreePair();
            gm.TryMatch(pair[0], pair[1]);
            gm.UndoMove();
            Assert.Equal(144, gm.TilesToGo);
            Assert.Equal("0", hud.Matches.text);
            gm.RedoMove();
            Assert.Equal(142, gm.TilesToGo);
            Assert.Single(gm.Moves);

            // FreePair is called for its side effect of shuffling until a free pair exists, so the
            // H key has a pair to mark and exactly two tiles show Hint.
            FreePair();
            Input.Press(KeyCode.H);
            Engine.RunFrames(1);
            Input.Release(KeyCode.H);
            Assert.Equal(2, Live.Count(t => t.GetCurrentState == TileHighlightState.Hint));

            var before = Live.ToDictionary(t => t, t => t.position);
            Input.Press(KeyCode.S);
            Engine.RunFrames(1);
            Input.Release(KeyCode.S);
            // Vector3Int has no ordering of its own, so positions are sorted by their text. The
            // shuffle keeps the same set of cells, updates each tile's array cell to match its
            // position, and clears the hints.
            Assert.Equal(before.Values.OrderBy(p => p.ToString()), Live.Select(t => t.position).OrderBy(p => p.ToString()));
            Assert.All(Live, t => Assert.Same(t, gm.tiles[t.position.x, t.position.y, t.position.z]));
            Assert.Equal(0, Live.Count(t => t.GetCurrentState == TileHighlightState.Hint));

            gm.ToggleGuide();
            Assert.All(Live, t => Assert.Equal(gm.CanRemove(t), t.GuideOn));
            Assert.Contains(Live, t => t.GetCurrentState == TileHighlightState.Hidden);

            gm.ResetBoard();
            Assert.Equal(144, gm.TilesToGo);
            Assert.Empty(gm.Moves);
        }

        [Fact]
        public void WinSavesTheBestTimePerLayoutRaisesVictoryAndDoneGoesHome()
        {
            Listen("VictoryAnimationTriggered");
            // The two Dot1 tiles sit on layer 0 with no tile beside them, so both are free.
            // Matching them empties the board.
            Deal((MahjongTileType.Dot1, 3, 0, 3), (MahjongTileType.Dot1, 6, 0, 3));
            ClickOn(gm.tiles[3, 0, 3]);
            ClickOn(gm.tiles[6, 0, 3]);

            Assert.True(win.transform.GetChild(0).gameObject.activeSelf);
            // MAHJONGBEST_0 is the key written when winning while Selection is 0. An immediate win
            // shows a best time of 00:00.
            Assert.True(PlayerPrefs.HasKey("MAHJONGBEST_0"));
            Assert.Equal("00:00", win.BestTimeText.text);
            Assert.Single(Events);
            Assert.True(gm.BlockInput);

            Click(win.DoneButton);
            Assert.True(Engine.RunUntil(() => ActiveScene == "Homebase"));
        }

        [Fact]
        public void ASlowerWinKeepsTheSavedBestTime()
        {
            PlayerPrefs.SetFloat("MAHJONGBEST_0", 0.01f);
            Open("Mahjong");
            Deal((MahjongTileType.Dot1, 3, 0, 3), (MahjongTileType.Dot1, 6, 0, 3));
            ClickOn(gm.tiles[3, 0, 3]);
            // The pause makes this run take longer than the stored 0.01, so the win must leave
            // that saved value unchanged.
            System.Threading.Thread.Sleep(50);
            ClickOn(gm.tiles[6, 0, 3]);
            Assert.True(win.transform.GetChild(0).gameObject.activeSelf);
            Assert.Equal(0.01f, PlayerPrefs.GetFloat("MAHJONGBEST_0"));
        }

        [Fact]
        public void LastPairWithOneTileUnderTheOtherLoses()
        {
            // After the Dot1 pair goes, only the Winter pair is left. It is stacked at layers 0
            // and 1 of cell (9, 3), so the lower tile can never be freed and the game is lost
            // without saving a best time.
            Deal((MahjongTileType.Dot1, 3, 0, 3), (MahjongTileType.Dot1, 6, 0, 3),
                 (MahjongTileType.Winter, 9, 0, 3), (MahjongTileType.Winter, 9, 1, 3));
            ClickOn(gm.tiles[3, 0, 3]);
            ClickOn(gm.tiles[6, 0, 3]);
            Assert.True(lose.transform.GetChild(0).gameObject.activeSelf);
            Assert.False(win.transform.GetChild(0).gameObject.activeSelf);
            Assert.False(PlayerPrefs.HasKey("MAHJONGBEST_0"));
        }

        [Fact]
        public void ATileUnderAnotherOrBetweenTwoCannotBeSelected()
        {
            // Dot1 is covered by Dot2 on the layer above, so it is not free. Dot4 at x 8 has
            // neighbours at x 7 and x 9, so it is blocked on both sides. Dot5 at x 9 has a
            // neighbour only on its left, so it is free. Clicking a blocked tile marks it
            // Incorrect.
            Deal((MahjongTileType.Dot1, 5, 0, 3), (MahjongTileType.Dot2, 5, 1, 3),
                 (MahjongTileType.Dot3, 7, 0, 3), (MahjongTileType.Dot4, 8, 0, 3), (MahjongTileType.Dot5, 9, 0, 3));
            Assert.False(gm.CanRemove(gm.tiles[5, 0, 3]));
            Assert.False(gm.CanRemove(gm.tiles[8, 0, 3]));
            Assert.True(gm.CanRemove(gm.tiles[9, 0, 3]));
            gm.OnTileClicked(gm.tiles[8, 0, 3]);
            Assert.Equal(TileHighlightState.Incorrect, gm.tiles[8, 0, 3].GetCurrentState);
        }
    }
}
