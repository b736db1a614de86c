/*
 * Drives a fan's spin and particles each frame from the ForceField component of its entity in the
 * verified Quantum frame.
 */
using UnityEngine;
using Quantum;
public class FanVisualController : MonoBehaviour
{
	public Transform fanVisual;
	EntityView view;
	public ParticleSystem fanParticles;

	// Start is called before the first frame update
	void Start()
	{
		view = GetComponent<EntityView>();
	}

	void LateUpdate()
	{
		// Each guard returns early until the runner, game, verified frame and entity all exist, so
		// the fan stays unchanged before the simulation starts or after the entity is gone.
		if (QuantumRunner.Default == null)
			return;

		if (QuantumRunner.Default.Game == null)
			return;

		if (QuantumRunner.Default.Game.Frames.Verified == null)
			return;

		Frame f = QuantumRunner.Default.Game.Frames.Verified;

		if (!f.Exists(view.EntityRef))
			return;

		ForceField field = f.Get<ForceField>(view.EntityRef);

		// A target with magnitude below 1 counts as off. Otherwise particle speed is 0.75 times
		// the current force, and the visual turns by force times 100 degrees per second, with the
		// sign setting the direction.
		if (Mathf.Abs(field.ForceTarget.AsFloat) < 1f)
		{
			ParticleSystem.EmissionModule em = fanParticles.emission;

			if (em.enabled == true)
				em.enabled = false;

			em = fanParticles.emission;
			if (em.enabled == true)
				em.enabled = false;
		}
		else
		{
			ParticleSystem.EmissionModule em = fanParticles.emission;

			if (em.enabled == false)
				em.enabled = true;

			ParticleSystem.MainModule m = fanParticles.main;
			m.startSpeed = field.CurrentForce.AsFloat * 0.75f;

			fanVisual.Rotate(new Vector3(0, field.CurrentForce.AsFloat, 0) * Time.deltaTime * 100);
		}
		Debug.Log(field.CurrentForce.AsFloat);
	}
}
