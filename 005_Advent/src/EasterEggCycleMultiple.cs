using System.Collections.Generic;
using Advent.Core;
using UnityEngine;

/// <summary>
/// Cycles a set of decor pieces together; each tap returns a state number that applyCurrentState
/// can take back to restore the same look.
/// </summary>
[SelectionBase]
public class EasterEggCycleMultiple : MonoBehaviour, IAdventEECycle, InteractiveObject
{
    public List<Decor> MultiDecor;
    [Tooltip("If true you can make different number of decor pieces and they will change randomly. ")]
    public bool ChangeAllAtOnce;
    /// <summary>
    /// Encoding base for the two-piece state: each index plus one must stay below 100, so a piece
    /// can hold at most 99 options.
    /// </summary>
    private int _calculationBase = 100;
    private int TotalOptions;
    [HideInInspector]
    public bool advance;
    AudioClip _audiClip;

    void Awake()
    {
        if(ChangeAllAtOnce == true)
        {
            // In all-at-once mode TotalOptions ends as the largest option count.
            TotalOptions = MultiDecor[0].decorOptions.Count;
            for (int i = 0; i < MultiDecor.Count; i++)
            {
                if (TotalOptions <= MultiDecor[i].decorOptions.Count)
                {
                    TotalOptions = MultiDecor[i].decorOptions.Count;
                }
                else
                {   
                    continue;
                }
			}
        }
        else
        {
			TotalOptions = MultiDecor[0].decorOptions.Count;
			//I tested this out with different numbers of decor and did not do any complex factorial math just standard multiplication
			for (int i = 1; i < MultiDecor.Count; i++)
			{
                // Product of all option counts, e.g. 3, 4 and 2 options give 24 combinations.
                TotalOptions = TotalOptions * MultiDecor[i].decorOptions.Count;
			}
		}

        _audiClip = Resources.Load("UI/Click_1_18_10") as AudioClip;

    }

	//IAdventEECycle interface implementation
	public int cycleDecor()
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(_audiClip);
        if (ChangeAllAtOnce == true)
        {
			for (int i = 0; i < MultiDecor.Count; i++)
			{
				// Every piece wraps at TotalOptions, and a piece with fewer options than
				// TotalOptions shows the index wrapped to its own count.
				MultiDecor[i].currentPick++;
				if (MultiDecor[i].currentPick > TotalOptions - 1)
				{
					MultiDecor[i].currentPick = 0;
				}
				MultiDecor[i].decorSprite.sprite = MultiDecor[i].decorOptions[MultiDecor[i].currentPick % MultiDecor[i].decorOptions.Count];
			}
            return MultiDecor[0].currentPick;

		}

        else
        {
			// Works like an odometer: a piece only advances when the one before it wrapped back to
			// zero.
			advance = true;
            for (int i = 0; i < MultiDecor.Count; i++)
			{
                if (advance == true)
                {
                    advance = false;
					MultiDecor[i].currentPick++;
					if (MultiDecor[i].currentPick > MultiDecor[i].decorOptions.Count - 1)
					{
                        advance = true;
						MultiDecor[i].currentPick = 0;
					}

					MultiDecor[i].decorSprite.sprite = MultiDecor[i].decorOptions[MultiDecor[i].currentPick];
				}
			}
            // Only the first two pieces are encoded, so a third piece's index is not saved or
            // restored.
            return CombineNumbers(MultiDecor[0].currentPick, MultiDecor[1].currentPick);
		}    
    }

    public void applyCurrentState(int apply)
    {
        if (ChangeAllAtOnce == true)
        {
            for (int i = 0; i < MultiDecor.Count; i++)
            {
                // The same index goes to every piece, wrapped to each list's own count.
                MultiDecor[i].decorSprite.sprite = MultiDecor[i].decorOptions[apply % MultiDecor[i].decorOptions.Count];
                MultiDecor[i].currentPick = apply;
            }
        }
        else
        {
            // Decoding gives exactly two indexes, so only the first two pieces are restored.
            List<int> numbers = GetNumbers(apply);
            int i = 0;
            foreach(int item in numbers)
            {
                // Minus one comes from a zero digit, which CombineNumbers never produces for valid
                // indexes.
                if(item == -1)
                {
                    break;
                }
                MultiDecor[i].decorSprite.sprite = MultiDecor[i].decorOptions[item];
				MultiDecor[i].currentPick = item;
				i++;
			}
        }
    }

    //this is used to calculate back the indexes of decor so at load time we can quickly get them
    private int CombineNumbers(int a, int b)
    {
        // Shifting by one keeps index zero from vanishing in the sum: indexes 0 and 2 encode as
        // 100 * 1 + 3 = 103.
        a = a + 1;
        b = b + 1;
        return _calculationBase * a + b;
    }

    //this is used to seperate back the indexes of decor so at load time we can quickly get them
    private List<int> GetNumbers(int combinedVal)
    {
        // Reverses CombineNumbers: 103 gives 1 and 3, minus one each gives 0 and 2.
        int a = combinedVal / _calculationBase;
        int b = combinedVal % _calculationBase;

        a = a - 1;
        b = b - 1;

        List<int> numbers = new List<int>();
        numbers.Add(a);
        numbers.Add(b);
        return numbers;
    }

    /// <summary>
    /// Picks a random state, shows it and returns its number so it can be stored.
    /// </summary>
    public int applyRandom()
    {
        int index = 0;
        if (ChangeAllAtOnce == true)
        {
            index = UnityEngine.Random.Range(0, TotalOptions);
        }
        else
        {
			index = CombineNumbers(UnityEngine.Random.Range(0, MultiDecor[0].decorOptions.Count), UnityEngine.Random.Range(0, MultiDecor[1].decorOptions.Count));
		}
        applyCurrentState(index);
        return index;
    }


	[System.Serializable]
    public class Decor
    {
		[Tooltip("The Image that will get the new Decor")]
		public SpriteRenderer decorSprite;
		[Tooltip("Sprite or Icons that we want to see what we are changing from")]
		public List<Sprite> decorOptions;

		[HideInInspector]
        public int currentPick;
	}
}
