/*
 * Runs a toggle puzzle over the animables, each of which has an on/off state. Every button press
 * flips a list of them, alternating between the button's first and second lists on successive
 * presses. Once every state is on, the puzzle is solved: the bars toggle, the final animations
 * that are IActivable run, and further presses are ignored.
 */
using System;
using UnityEngine;

public class SpawningFlinter : MonoBehaviour {

	public Order[] buttonOrder;
	public AnimableObject[] animables;
	public BarsMover[] bars;
	public MonoBehaviour[] finalAnimations;

	private bool[] buttonStates;
	private bool[] animableStates;
	private bool solved;

	void Awake ()
	{
		buttonStates = new bool[buttonOrder.Length];
		animableStates = new bool[animables.Length];
		Randomize();
	}

	void Start ()
	{
		// Plays the animables that start on, so what is shown matches the random states.
		for(var i = 0; i < animableStates.Length; i++)
		{
			if(animableStates[i])
				animables[i].OnActivatorEnter();
		}
	}

	void Randomize ()
	{
		var passed = true;
		for(var i = 0; i < animableStates.Length; i++)
		{
			// Rolls of 51 to 99 count as on, just under half. A roll with every state on is redone
			// so the puzzle does not start solved.
			var state = UnityEngine.Random.Range(0,100) > 50;
			animableStates[i] = state;
			passed &= state;
		}
		if(passed)
			Randomize();
	}

	public void ButtonPressed(int button){
		if(solved)
			return;
		var order = buttonOrder[button];
		var state = buttonStates[button];
		var next = state ? order.second : order.first;
		foreach(var n in next)
		{
			animables[n].OnActivatorEnter();
			animableStates[n] = !animableStates[n];
		}
		buttonStates[button] = !state;
		var final = true;
		foreach(var a in animableStates)
		{
			final &= a;
		}
		if(final){
			solved = final;
			foreach(var b in bars){
				b.OnActivatorEnter();
			}

			IActivable activable;
			foreach(var f in finalAnimations){
				// Only entries that implement IActivable are activated.
				activable = f as IActivable;
				if(activable != null)
					activable.OnActivatorEnter();
			}
		}
	}

	[Serializable]
	public class Order{
		public int[] first;
		public int[] second;
	}
}
