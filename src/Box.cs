/*
 * Clears the Animator's "shake" flag when shaking ends, then calls Manager.Instance.GetGacha.
 */
using UnityEngine;

public class Box: MonoBehaviour {
	Animator animator;

	public Box() {

	}


	void Awake() {
		animator = GetComponent<Animator> ();
	}

	public void shakeEnd() {
		animator.SetBool ("shake", false);
		Manager.Instance.GetGacha ();
	}
	


}
