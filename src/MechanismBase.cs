/*
 * Empty MonoBehaviour base that gives mechanism components a common type.
 */
using UnityEngine;

public class MechanismBase : MonoBehaviour{
	public MechanismBase() {
	}
}
