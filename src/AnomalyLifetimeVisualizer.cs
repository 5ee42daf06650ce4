/*
 * Maps a normalized lifetime onto a set of serialized visualizers, with dead as the value at 0 and
 * alive as the value at 1. Visualize passes the same value to each visualizer: one scales a
 * transform, one sets shader properties on every material of a renderer, and one tints the
 * particle start color. The float blends are linear formulas, so values outside 0 to 1 extrapolate
 * beyond dead and alive.
 */
using UnityEngine;

using FullInspector;


public class AnomalyLifetimeVisualizer : BaseBehavior
{
	interface Visualizer
	{
		void Visualize(float normalizedLifetime);
	}


	class ScaleObjVisualizer : Visualizer
	{
		[SerializeField]
		Transform obj = null;

		[SerializeField]
		float dead = 0f;

		[SerializeField]
		float alive = 0f;


		public void Visualize(float normalizedLifetime)
		{
			// Uniform scale; for example, with dead 0.5, alive 2 and a lifetime of 0.5, the result
			// is 0.5 + 1.5 * 0.5 = 1.25.
			obj.localScale = Vector3.one * (dead + (alive - dead) * normalizedLifetime);
		}
	}


	class ShaderVisualizer : Visualizer
	{
		interface Parameter
		{
			void Change(Material material, float normalizedLifetime);
		}


		class ColorParameter : Parameter
		{
			[SerializeField]
			string name = string.Empty;

			[SerializeField]
			Color dead = Color.black;

			[SerializeField]
			Color alive = Color.white;


			public void Change(Material material, float normalizedLifetime)
			{
				// Materials that lack the property are skipped, so one parameter list can serve
				// mixed materials.
				if (material.HasProperty(name))
				{
					material.SetColor(name, Color.Lerp(dead, alive, normalizedLifetime));
				}
			}
		}


		class FloatParameter : Parameter
		{
			[SerializeField]
			string name = string.Empty;

			[SerializeField]
			float dead = 0f;

			[SerializeField]
			float alive = 0f;


			public void Change(Material material, float normalizedLifetime)
			{
				if (material.HasProperty(name))
				{
					material.SetFloat(name, dead + (alive - dead) * normalizedLifetime);
				}
			}
		}


		[SerializeField]
		Renderer mesh = null;

		[SerializeField]
		Parameter[] parameters = null;


		public void Visualize(float normalizedLifetime)
		{
			// Renderer.materials gives this renderer its own material instances, so the changes
			// stay off shared assets.
			foreach (Material material in mesh.materials)
			{
				foreach (Parameter parameter in parameters)
				{
					parameter.Change(material, normalizedLifetime);
				}
			}
		}
	}


	class ParticleVisualizer : Visualizer
	{
		[SerializeField]
		ParticleSystem particles = null;

		[SerializeField]
		Color dead = Color.black;

		[SerializeField]
		Color alive = Color.white;


		public void Visualize(float normalizedLifetime)
		{
			particles.startColor = Color.Lerp(dead, alive, normalizedLifetime);
		}
	}


	/// <summary>
	/// Typed as the interface so that different visualizer kinds can sit in one array.
	/// </summary>
	[SerializeField]
	Visualizer[] visualizers = null;


	public void Visualize(float normalizedLifetime)
	{
		visualizers.ForEach(visualizer => visualizer.Visualize(normalizedLifetime));
	}
}
