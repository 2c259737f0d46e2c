/*
 * Each update, sets the Animator's "Running" flag from whether the subclass reports its needs
 * satisfied, as long as the prop's simulation record exists.
 */
using UnityEngine;

public abstract class AnimatedMachineBehaviour : PropBehaviour
{
	protected AnimatedMachineBehaviour(PropPrototypeId propPrototypeId)
		: base(propPrototypeId)
	{
	}

	protected abstract bool IsConnected();

	protected abstract bool IsSatisfied();

	public unsafe override void Update()
	{
		base.Update();
		Animator animator = GetComponent<Animator>();
		if (animator != null && propHandle.tryGetPointer() != null)
		{
			animator.SetBool("Running", IsSatisfied());
		}
	}
}
