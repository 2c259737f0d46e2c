/*
 * Turns a collectable into a hold-to-disassemble interaction with particle feedback. StartVisuals
 * tweens progress from 0 to 1 over interactionTime. UpdateVisuals maps progress onto the particle
 * emission rate and colour. EndVisuals hands off the playing system and resets.
 * IsBeingInteractedWith reports any nonzero progress.
 */
using DG.Tweening;
using Unity.VisualScripting;
using UnityEngine;

public class DeconstructableSingleItemBehavior : CollectableItemBehavior
{
	private Tween tween;

	private float progress;

	public ParticleSystem takenSystem;

	public float removeTime = 0.25f;

	public int deconParticles = 1000;

	public DeconstructableSingleItemBehavior(PropPrototypeId propPrototypeId)
		: base(propPrototypeId)
	{
	}

	public override float interactionTime()
	{
		return removeTime;
	}

	public override void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage)
	{
		base.GetPrimaryVerb(out text, out actionEnabled, out errorMessage);
		text = "Disassemble " + PropPrototypes.instance[PropPrototypeId].name;
	}

	public override void StartVisuals()
	{
		takenSystem.Play();
		tween = DOTween.To(delegate(float x)
		{
			progress = x;
		}, 0f, 1f, interactionTime()).SetEase(Ease.Linear);
		tween.Play();
	}

	public override void EndVisuals()
	{
		// A copy takes over as takenSystem while the old system is detached and given
		// OneTimeParticle, so its burst can play out on its own.
		GameObject replacement = Object.Instantiate(takenSystem.gameObject, takenSystem.transform.parent);
		takenSystem.TriggerSubEmitter(0);
		takenSystem.transform.SetParent(null);
		takenSystem.AddComponent<OneTimeParticle>();
		takenSystem.Stop(withChildren: false);
		takenSystem = replacement.GetComponent<ParticleSystem>();
		ResetVisuals();
	}

	public override void ResetVisuals()
	{
		takenSystem.Stop();
		tween.Kill();
		progress = 0f;
		UpdateVisuals();
	}

	public override void UpdateVisuals()
	{
		ParticleSystem.EmissionModule emission = takenSystem.emission;
		// Progress 0.5 with 1000 deconParticles gives 500 particles per second and a hue of 60, at
		// half alpha.
		emission.rateOverTime = progress * deconParticles;
		ParticleSystem.MainModule main = takenSystem.main;
		Color color = Utils.HSVToRGB(progress * 120f, 1f, 1f);
		color.a = 0.5f;
		main.startColor = color;
	}

	public override bool IsBeingInteractedWith()
	{
		return progress > 0f;
	}
}
