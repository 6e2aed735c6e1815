// Stand-in for the Unity engine's own components that the scripts ask for (ParticleSystem,
// Renderer and Material, Animator, AudioSource) and the Sprite and Texture assets. Nothing is drawn
// or played: each keeps the values the scripts set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 velocity { get; set; }
		}

		/// <summary>
		/// Particles exist here only as SetParticles leaves them; this stub never emits or moves
		/// any, unlike Unity's system, which spawns and simulates them each frame.
		/// </summary>
		private Particle[] particles = new Particle[0];

		public Color startColor { get; set; }
		public bool enableEmission { get; set; }

		public int particleCount
		{
			get { return particles.Length; }
		}

		public int GetParticles(Particle[] buffer)
		{
			int count = Math.Min(buffer.Length, particles.Length);
			Array.Copy(particles, buffer, count);
			return count;
		}

		public void SetParticles(Particle[] buffer, int size)
		{
			particles = new Particle[size];
			Array.Copy(buffer, particles, size);
		}
	}

	public class Material : Object
	{
		private Dictionary<string, float> floats = new Dictionary<string, float>();

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}

		public float GetFloat(string name)
		{
			return floats.GetValueOrDefault(name);
		}
	}

	public class Renderer : Component
	{
		public Material material { get; set; } = new Material();
	}

	public class Animator : Behaviour
	{
		private Dictionary<string, int> integers = new Dictionary<string, int>();
		private Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetInteger(string name, int value)
		{
			integers[name] = value;
		}

		public int GetInteger(string name)
		{
			return integers.GetValueOrDefault(name);
		}

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		public bool GetBool(string name)
		{
			return bools.GetValueOrDefault(name);
		}
	}

	public class AudioSource : Behaviour
	{
		/// <summary>
		/// Play does nothing in this stub, where Unity starts playing the source's clip.
		/// </summary>
		public void Play()
		{
		}
	}

	public class Texture : Object
	{
	}

	public class Sprite : Object
	{
	}
}
