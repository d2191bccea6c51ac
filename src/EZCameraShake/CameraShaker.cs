using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
	/// <summary>
	/// Sits on the camera and moves its local position around the place where it rests while shakes run.
	/// Shakes running at once add up; when all have ended the camera is back at rest.
	/// </summary>
	public class CameraShaker : MonoBehaviour
	{
		/// <summary>
		/// The shaker in the scene.
		/// </summary>
		public static CameraShaker Instance;

		private Vector3 restPosition;
		private List<Shake> shakes = new List<Shake>();

		void Awake()
		{
			Instance = this;
		}

		public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
		{
			if (shakes.Count == 0)
				restPosition = transform.localPosition;
			shakes.Add(new Shake(magnitude, roughness, fadeInTime, fadeOutTime));
		}

		void Update()
		{
			if (shakes.Count == 0)
				return;

			Vector3 offset = Vector3.zero;
			for (int i = shakes.Count - 1; i >= 0; i--)
			{
				offset += shakes[i].Step(Time.deltaTime);
				if (shakes[i].state == CameraShakeState.Inactive)
					shakes.RemoveAt(i);
			}
			transform.localPosition = restPosition + offset;
		}

		/// <summary>
		/// One shake: fades in, then fades out and ends. Its offset reaches up to magnitude times the current
		/// fade and changes direction the faster the higher roughness is.
		/// </summary>
		private class Shake
		{
			public CameraShakeState state = CameraShakeState.FadingIn;
			private float magnitude, roughness, fadeInTime, fadeOutTime;
			private float fade, tick;
			private Vector3 seed = new Vector3(Random.Range(0f, 100f), Random.Range(0f, 100f), Random.Range(0f, 100f));

			public Shake(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
			{
				this.magnitude = magnitude;
				this.roughness = roughness;
				this.fadeInTime = fadeInTime;
				this.fadeOutTime = fadeOutTime;
			}

			public Vector3 Step(float deltaTime)
			{
				if (state == CameraShakeState.FadingIn)
				{
					fade = Mathf.Clamp(fade + deltaTime / fadeInTime, 0f, 1f);
					if (fade >= 1f)
						state = CameraShakeState.FadingOut;
				}
				else
				{
					fade = Mathf.Clamp(fade - deltaTime / fadeOutTime, 0f, 1f);
					if (fade <= 0f)
						state = CameraShakeState.Inactive;
				}

				tick += deltaTime * roughness * 10f;
				return new Vector3(Mathf.Sin(seed.x + tick), Mathf.Sin(seed.y + tick * 1.3f), Mathf.Sin(seed.z + tick * 0.7f)) * magnitude * fade;
			}
		}
	}
}
