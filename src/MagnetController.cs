/*
 * Moves a set of elements between stored layouts (states) according to which of two connectors the
 * camera currently lines up with. While a layer-9 collider is inside the trigger, FixedUpdate
 * polls both connectors and turns the result into a command. The transition table then picks the
 * next state, and the elements and materials ease toward that state. When the collider leaves, the
 * magnet falls back to the neutral transition, eases out and disables itself.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Collider))]
public class MagnetController : MonoBehaviour {
	[System.Serializable]
	public class State {
		[HideInInspector]
		public int id;
		public Vector3[] elementsPositions;
	}

	public enum Command {
		Neutral, Positive, Negative
	}

	[System.Serializable]
	public class Transition {
		public int currentState, nextState;
		public Command command;
		
		public Transition(int s, Command c) {
			currentState = s;
			command = c;
		}

		/// <summary>
		/// Hashing and equality use only currentState and command, so a lookup key built without
		/// nextState still finds the configured transition.
		/// </summary>
		public override int GetHashCode ()
		{
			return 17 + 31*currentState.GetHashCode() + 31*command.GetHashCode();
		}

		public override bool Equals (object obj)
		{
			var t = obj as Transition;
			return t != null && this.currentState == t.currentState && this.command == t.command;
		}
	}

	public MagnetSound soundController;

	public float connectionFadeTimer;

	public Transform[] elements;

	public State[] states;
	public Transition[] transitions;

	public MagnetConnector positive, negative;

	public int selectedState;

	private State currentState;
	private Dictionary<Transition, State> transitionsDictionary = new Dictionary<Transition, State>();

	private float currentFadeTimer;

	private bool deactivating;
	public Material[] materials;
	private Color[] originalColors;

	/// <summary>
	/// State ids are array indices and states[0] is the rest state. Transitions are keyed by (from
	/// state, command), and Dictionary.Add throws if two transitions share a key.
	/// </summary>
	void Awake () {
		for (int i = 0; i < states.Length; i++) {
			states[i].id = i;
		}

		currentState = states[0];
		foreach(var t in transitions) {
			transitionsDictionary.Add(t, states[t.nextState]);
		}
		originalColors = new Color[materials.Length];
		for (int i = 0; i < materials.Length; i++) {
			originalColors[i] = materials[i].color;
		}

		// Material colors are stored before SetWhite runs two seconds later; ChangeColors and
		// OnDestroy rely on them.
		Invoke("SetWhite", 2);
	}

	void SetWhite() {
		for (int i = 0; i < materials.Length; i++) {
			materials[i] .color = Color.white;
		}
	}

	void OnTriggerEnter(Collider c) {
		if(c.gameObject.layer != 9) {
			return;
		}

		// If the component was disabled, setting enabled runs OnEnable right after this reset,
		// which sets the timer to connectionFadeTimer instead.
		currentFadeTimer = 0;
		deactivating = false;
		enabled = true;
	}

	void OnTriggerExit(Collider c) {
		if(c.gameObject.layer != 9) {
			return;
		}

		// Leaving forces the neutral command, then MoveElements reuses currentFadeTimer as a lerp
		// factor that rises toward 1.
		currentState = GetNextState(false, false);
		currentFadeTimer = 0;
		deactivating = true;

		soundController.PlaySound(1, 0);
	}

	void OnEnable() {
		currentFadeTimer = connectionFadeTimer;
	}

	void FixedUpdate () {
		if(!deactivating) {
			var nextState = GetNextState();
			if(nextState == currentState) {
				currentFadeTimer = 0;
			} else {
				// Falling back to the rest state waits until the mismatch has lasted over
				// connectionFadeTimer seconds, and plays the transition sound. Any other state
				// switches at once and with no sound.
				if (nextState == states [0]) {
					currentFadeTimer += Time.deltaTime;
					if (currentFadeTimer > connectionFadeTimer) {
						soundController.PlaySound (currentState.id, nextState.id);
						currentState = nextState;
					}
				} else {
					currentState = nextState;
				}
			}
		}
		MoveElements();
		ChangeColors();
	}

	State GetNextState() {
		return GetNextState(positive.CheckConnection(), negative.CheckConnection());
	}

	State GetNextState(bool pos, bool neg) {
		Command c;

		// Both connectors lined up at once counts as Neutral, the same as neither.
		if(!pos && !neg) {
			c = Command.Neutral;
		} else if((pos && !neg)) {
			c = Command.Positive;
		} else if(!pos && neg) {
			c = Command.Negative;
		} else {
			c = Command.Neutral;
		}

		// A pair with no configured transition keeps the current state.
		var t = new Transition(currentState.id, c);
		State next;
		if(transitionsDictionary.TryGetValue(t, out next)) {
			return next;
		}

		return currentState;
	}

	void MoveElements() {
		float timeMultiplier;
		if(deactivating) {
			// The factor grows at a quarter of time, so from 0 it passes 1, and the component
			// disables, after about four seconds.
			currentFadeTimer += Time.deltaTime*0.25f;
			timeMultiplier = currentFadeTimer;
			if(timeMultiplier > 1) {
				enabled = false;
			}
		} else {
			// While active, each step moves a deltaTime fraction of the remaining gap, which gives
			// an easing approach. elements and elementsPositions are indexed in parallel.
			timeMultiplier = Time.deltaTime;
		}
		for (int i = 0; i < elements.Length; i++) {
			elements[i].localPosition = Vector3.Lerp(elements[i].localPosition, currentState.elementsPositions[i], timeMultiplier);
		}
	}

	void ChangeColors() {
		float timeMultiplier = Time.deltaTime*4;
		// This needs at least three materials. State 0 returns all of them to the first stored
		// color. States 1 and 2 differ only in material 0, which takes stored color 1 or 2. Other
		// ids leave the colors unchanged.
		switch(currentState.id) {
		case 0:
			foreach(var m in materials) {
				m.color = Color.Lerp(m.color, originalColors[0], timeMultiplier);
			}
			break;
		case 1:
			materials[0].color = Color.Lerp(materials[0].color, originalColors[1], timeMultiplier);
			materials[1].color = Color.Lerp(materials[1].color, originalColors[1], timeMultiplier);
			materials[2].color = Color.Lerp(materials[2].color, originalColors[2], timeMultiplier);
			break;
		case 2:
			materials[0].color = Color.Lerp(materials[0].color, originalColors[2], timeMultiplier);
			materials[1].color = Color.Lerp(materials[1].color, originalColors[1], timeMultiplier);
			materials[2].color = Color.Lerp(materials[2].color, originalColors[2], timeMultiplier);
			break;
		}
	}

	/// <summary>
	/// Records the elements' current local positions into the selected state; MovePositions applies
	/// them back.
	/// </summary>
	public void CopyPositions() {
		states[selectedState].elementsPositions = new Vector3[elements.Length];
		for (int i = 0; i < elements.Length; i++) {
			states[selectedState].elementsPositions[i] = elements[i].localPosition;
		}
	}

	public void MovePositions() {
		var positions = states[selectedState].elementsPositions;
		for (int i = 0; i < positions.Length; i++) {
			elements[i].localPosition = positions[i];
		}
	}

	//ReEnableColor
	void OnDestroy() {
		for (int i = 0; i < materials.Length; i++) {
			materials[i].color = originalColors[i];
		}
	}
}
