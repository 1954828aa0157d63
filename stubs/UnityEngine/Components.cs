// Stand-in for the Unity engine: camera, audio, renderers, materials, particles and text meshes. Nothing is
// drawn or heard: sounds are printed, the rest is kept as plain data.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Camera : Behaviour {
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		/// <summary>The first camera in the scene tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (GameObject go in Scene.Objects()) {
					Camera c = go.GetComponent<Camera>();
					if (c != null && go.CompareTag("MainCamera")) { return c; }
				}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }
		/// <summary>A perspective ray through a screen point (origin bottom-left) from the camera's transform.</summary>
		public Ray ScreenPointToRay(Vector3 position) {
			float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			float nx = (position.x / Screen.width) * 2 - 1;
			float ny = (position.y / Screen.height) * 2 - 1;
			Vector3 local = new Vector3(nx * tan * Aspect, ny * tan, 1);
			return new Ray(transform.position, transform.rotation * local);
		}
		/// <summary>Left, right, bottom, top, near and far, their normals pointing inward.</summary>
		internal Plane[] FrustumPlanes() {
			Quaternion q = transform.rotation;
			Vector3 f = q * Vector3.forward, r = q * new Vector3(1, 0, 0), u = q * Vector3.up, p = transform.position;
			float tv = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2), th = tv * Aspect;
			return new Plane[] {
				new Plane(r + f * th, p), new Plane(-r + f * th, p), new Plane(u + f * tv, p), new Plane(-u + f * tv, p),
				new Plane(f, p + f * nearClipPlane), new Plane(-f, p + f * farClipPlane)
			};
		}
	}

	public static class GeometryUtility {
		public static Plane[] CalculateFrustumPlanes(Camera camera) { return camera.FrustumPlanes(); }
	}

	public class AudioClip : Object {
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public bool isPlaying;
		public void Play() { isPlaying = true; if (clip != null) { Console.WriteLine("sound " + clip.name); } }
		/// <summary>Prints the clip it would play.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Console.WriteLine("sound " + clip.name); }
	}

	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		Dictionary<string, float> floats = new Dictionary<string, float>();
		public Material(string name) { this.name = name; }
		public Material(Material source) {
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			floats = new Dictionary<string, float>(source.floats);
		}
		public void SetFloat(string property, float value) { floats[property] = value; }
		public float GetFloat(string property) { float v; return floats.TryGetValue(property, out v) ? v : 0; }
	}

	/// <summary>Renderer.material gives this renderer its own copy of its shared material on first use, as Unity does.</summary>
	public class Renderer : Component {
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[] { new Material("Default-Diffuse") };
		bool instanced;
		public Material sharedMaterial { get { return sharedMaterials[0]; } set { sharedMaterials[0] = value; } }
		public Material[] materials {
			get {
				if (!instanced) {
					sharedMaterials = Array.ConvertAll(sharedMaterials, m => new Material(m));
					instanced = true;
				}
				return sharedMaterials;
			}
		}
		public Material material { get { return materials[0]; } }
		internal override void CopyFrom(Component source, Dictionary<object, object> map) {
			enabled = ((Renderer)source).enabled;
			sharedMaterials = (Material[])((Renderer)source).sharedMaterials.Clone();
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class ParticleSystem : Component {
		public bool isPlaying;
		public void Play() { isPlaying = true; }
	}

	public class TextMesh : Component {
		public string text = "";
	}
}
