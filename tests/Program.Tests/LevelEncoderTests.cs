/*
 * Walks one file through the older level editor, a LevelEncoder and an ObjectDesigner that share
 * the encoder's transform as bounds and the three frequency sliders: create a blank file, drag a
 * copy of the rock off the palette, name a set, set the easy frequency, save, and see the saved
 * set loaded back. The rock prefab and the palette object both carry a BoxCollider2D and type
 * ROCK.
 */
using System.IO;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>The older level editor: the encoder's file and set commands with the object designer's palette drags.</summary>
    public class LevelEncoderTests : AppTest
    {
        [Fact]
        public void ABlankFileGetsADraggedObjectAndASetSavedInTheLevelTextFormatAndShownAgain()
        {
            string folder = Path.Combine(Application.temporaryCachePath, "EncoderLevels");
            Directory.CreateDirectory(folder);
            LevelEncoder encoder = null;
            LevelEncoderObject palette = null;
            Engine.Build(() =>
            {
                MainCamera();
                encoder = Make<LevelEncoder>("Encoder");
                encoder.pathToLevels = folder;
                encoder.bounds = encoder.transform;
                encoder.fileNameText = Make<TMP_InputField>("File Name");
                encoder.setNameText = Make<TMP_InputField>("Set Name");
                encoder.confirmNewFileScreen = Make<RectTransform>("Confirm").gameObject;
                encoder.newFileName = Make<TextMeshProUGUI>("New File Name");
                encoder.easyFrequencySlider = Make<Slider>("Easy");
                encoder.mediumFrequencySlider = Make<Slider>("Medium");
                encoder.hardFrequencySlider = Make<Slider>("Hard");
                encoder.rock = Engine.MakePrefab("Rock", go => { go.AddComponent<BoxCollider2D>(); go.AddComponent<LevelEncoderObject>().type = "ROCK"; });
                palette = Make<LevelEncoderObject>("Rock Original");
                palette.gameObject.AddComponent<BoxCollider2D>();
                palette.type = "ROCK";
                // parent marks this as the palette original, which stays put; the drag produces a
                // separate rock under the encoder.
                palette.parent = true;
                palette.transform.position = new Vector3(-3, 3, 0);
                var designer = Make<ObjectDesigner>("Designer");
                designer.bounds = encoder.transform;
                designer.easyFrequencySlider = encoder.easyFrequencySlider;
                designer.mediumFrequencySlider = encoder.mediumFrequencySlider;
                designer.hardFrequencySlider = encoder.hardFrequencySlider;
                designer.lastMovedIndicator = Make<Transform>("Indicator").gameObject;
            });
            Engine.RunFrames(2);

            encoder.SetFileName("Sled Path");
            encoder.OpenConfirmFile();
            Assert.Equal("Sled Path", encoder.newFileName.text);
            // A blank file holds only a placeholder line, and creating it hides the confirm
            // screen.
            encoder.CreateBlankFile();
            Assert.False(encoder.confirmNewFileScreen.activeSelf);
            Assert.Equal("File Created, no sets added", File.ReadAllText(Path.Combine(folder, "Sled Path.txt")).Trim());

            // Press on the palette rock, move to world (4,-3,0) on the next frame and release; the
            // copy ends at (4,-3,0) local to the encoder, and the palette rock is still at
            // (-3,3,0).
            Input.mousePosition = Camera.main.WorldToScreenPoint(palette.transform.position);
            Input.Press(KeyCode.Mouse0);
            Engine.Frame();
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(4, -3, 0));
            Engine.Frame();
            Input.Release(KeyCode.Mouse0);
            Engine.Frame();
            LevelEncoderObject placed = encoder.GetComponentsInChildren<LevelEncoderObject>().Single();
            Assert.Equal(new Vector3(4, -3, 0), placed.transform.localPosition);
            Assert.Equal(new Vector3(-3, 3, 0), palette.transform.position);

            encoder.SetSetName("Hill");
            // SetEasyFrequency is called after the slider is moved; the file then shows 0.5 as 50,
            // beside 100 for the untouched medium and hard values.
            encoder.easyFrequencySlider.value = 0.5f;
            encoder.SetEasyFrequency();
            encoder.SaveDataToFile();
            string saved = File.ReadAllText(Path.Combine(folder, "Sled Path.txt"));
            Assert.Contains("Set: Hill", saved);
            Assert.Contains("-Freq: 50,100,100", saved);
            Assert.Contains("[ROCK|4,3|100,100,100]", saved);

            // NextFile and one frame rebuild the view from the folder's only file, restoring the
            // set name, the slider at 0.5 and one rock at (4,-3,0).
            encoder.NextFile();
            Engine.Frame();
            Assert.Equal("Hill", encoder.setNameText.text);
            Assert.Equal(0.5f, encoder.easyFrequencySlider.value);
            Assert.Equal(new Vector3(4, -3, 0), encoder.GetComponentsInChildren<LevelEncoderObject>().Single().transform.localPosition);
        }
    }
}
