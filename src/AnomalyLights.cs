/*
 * Emits particles from Update at the rate read from the particle system at Start, whose own
 * emission is set to zero. Output is capped by SetCount, and each particle is placed inside the
 * room when one is set. Every frame the object returns to its parent's origin and is raised by the
 * shape radius plus wallsMargin. Point light range ramps by changeValueRage once the delay has
 * passed, and ChangePointLight chooses the direction and speed of that ramp.
 */
using System;
using System.Linq;

using UnityEngine;

public class AnomalyLights : MonoBehaviour
{
	public ParticleSystem mainParticles = null;

	public Light[] pointLight;
	public float SpeedChangeValueRage;
	public float delayOnPointLight;
	public float maxValueRageInRoom;
	public float maxValueRageInStreet;

	// injected params
	public float wallsMargin = 0.2f;


	float currentTime = 0;
	float changeValueRage = 0;

	float emissionRate;
	float tti = 0.0f;
	int maxParticles = 0;

	RoomShape room = null;
	LayerMask mask;
	System.Random random;

	private void Start()
	{
		// The rate is saved and the system's own emission zeroed, so only the Emit calls in Update
		// create particles.
		emissionRate = mainParticles.emissionRate;
		mainParticles.emissionRate = 0f;
		// A negative value means shrinking, so the lights stay off until ChangePointLight(true) is
		// called.
		changeValueRage = -1;
		// The seed plus a fixed label makes room positions repeat for the same seed.
		random = new StateRandom((int)R.Seed, "AnomalyLights");
	}


	void Update()
	{
		transform.localPosition = Vector3.zero;

		Vector3 pos = transform.position;
		pos.y = mainParticles.shape.radius + wallsMargin;
		transform.position = pos;

		float dt = Time.deltaTime;

		if (emissionRate > 0f)
		{
			// tti counts down to the next emission; at rate 4 the interval is 0.25, so a
			// 0.6-second frame starting at 0 runs the loop three times and leaves tti at 0.15.
			tti -= dt;

			while (tti < 0f)
			{
				tti += 1f / emissionRate;

				// At the cap the emission slot is still used up, so time is consumed and nothing
				// is queued.
				if (mainParticles.particleCount < maxParticles)
				{
					if (room != null)
					{
						var emitParams = new ParticleSystem.EmitParams();
						emitParams.position = room.GetRandomPointIn(random, wallsMargin);

						mainParticles.Emit(emitParams, 1);
					}
					else
					{
						mainParticles.Emit(1);
					}
				}
			}
		}

		if(pointLight.Length != 0)
			if (currentTime > delayOnPointLight)
			{
				// Lights stay on while growing or while range is still positive, and switch off
				// once range is zero or less while shrinking; growth stops at the room or street
				// maximum, and shrinking has no bound.
				if (changeValueRage > 0 || pointLight[0].range > 0)
				{
					pointLight.ForEach(l => l.transform.SetActive(true));

					if (pointLight[0].range < (room != null ? maxValueRageInRoom : maxValueRageInStreet) || changeValueRage < 0)
						pointLight.ForEach(l => l.range += dt * changeValueRage);
				}
				else
					pointLight.ForEach(l => l.transform.SetActive(false));
			}

		if (currentTime < delayOnPointLight)
			currentTime += dt;
	}

	public void SetRoom(RoomShape room)
	{
		this.room = room;
	}

	public void SetCount(int count)
	{
		// The system's own limit is never lowered here, so live particles are not culled, while
		// the new count caps future emission.
		mainParticles.maxParticles = Mathf.Max(count, maxParticles);
		maxParticles = count;
	}

	public void Reset()
	{
		mainParticles.maxParticles = 0;
		maxParticles = 0;

		if (pointLight.Length != 0)
			pointLight.ForEach(l => l.transform.SetActive(false));
	}

	public void SetDelay(float delay)
	{
		tti = delay;
	}

	public void ChangePointLight(bool Activation)
	{
		if (pointLight.Length != 0)
		{
			if (Activation)
			{
				// The mask is recomputed only on activation; deactivation keeps the previous one.
				mask = ShapeGenerator.GetRoomLightMask(room == null ? null : room);
			}

			pointLight.ForEach(l => l.cullingMask = mask);

			// With a speed of 2, deactivation gives -4, activation in a room gives 1, and
			// activation on the street gives 1 × 3 = 3.
			changeValueRage = Activation == false ? SpeedChangeValueRage * -2 : SpeedChangeValueRage * 0.5f;

			currentTime = Activation == true && room != null ? 0 : currentTime;

			// for street ambient
			if (room == null)
			{
				if (Activation)
					changeValueRage *= 3f;
			}
		}

	}
}
