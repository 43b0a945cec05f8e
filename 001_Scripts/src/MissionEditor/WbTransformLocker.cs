using UnityEngine;

// keeps the transform of its object where it was when the locker came onto it
[ExecuteInEditMode]
public class WbTransformLocker : MonoBehaviour {

	Vector3 lockedPosition;
	Quaternion lockedRotation;
	Vector3 lockedScale;

	void Awake()
	{
		// These are local values, so the object still follows its parent. Because of
		// ExecuteInEditMode, Update resets them in edit mode too.
		lockedPosition = transform.localPosition;
		lockedRotation = transform.localRotation;
		lockedScale = transform.localScale;
	}

	void Update()
	{
		transform.localPosition = lockedPosition;
		transform.localRotation = lockedRotation;
		transform.localScale = lockedScale;
	}
}
