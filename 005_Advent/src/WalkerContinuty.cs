using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands out walker states through a shuffled queue so that linked walkers never show the same
/// state at once.
/// </summary>
public class WalkerContinuty : MonoBehaviour
{

	public List<GameObject> WalkingPeople;
	public Queue<int> CurrentPeople;
	List<int> ShuffleStates;

	public int maxWalkerStates;

	private void Start()
	{
		//When anyone is being picked, they should do a check back to the GameManager,
		//find out if the state chosen is currently in use by another person,
		//and will only stop chaging states once a safe state has been returned.
		CurrentPeople = new Queue<int>();
		ShuffleStates = new List<int>();

		for (int i = 0; i < maxWalkerStates; i++)
		{
			ShuffleStates.Add(i);
		}

		HelperList.ShuffleList<int>(ShuffleStates);

		// Each walker in the list takes one state, so WalkingPeople must not hold more walkers
		// than maxWalkerStates, or Dequeue will throw.
		for (int i = 0; i < maxWalkerStates; i++)
		{
			CurrentPeople.Enqueue(ShuffleStates[i]);
		}

		foreach (GameObject person in WalkingPeople)
		{
			if (person.GetComponentInChildren<Walker>())
			{
				// Sequenced walkers take no state here.
				if (!person.GetComponentInChildren<Walker>().Sequencing)
				{
					person.GetComponentInChildren<Walker>().pickNewWalkerFromQueue(CurrentPeople.Dequeue());
				}
			}
			else if (person.GetComponentInChildren<WalkerCurve>())
			{
				person.GetComponentInChildren<WalkerCurve>().pickNewWalkerFromQueue(CurrentPeople.Dequeue());
			}
		}
	}

	public int pickNewFromQueue(int returnToQueue)
	{
		CurrentPeople.Enqueue(returnToQueue);
		return CurrentPeople.Dequeue();
	}
}
