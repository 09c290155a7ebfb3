// Stand-in for Unity's renderers, camera and audio: values only, nothing is drawn or sounds.
using System;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Material() { }
		public Material(Material source) { color = source.color; }
	}

	public class Renderer : Component
	{
		Material _material;
		bool own;
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		// its own instance, as Unity gives on first use
		public Material material
		{
			get
			{
				if(!own){ _material = _material == null ? new Material() : new Material(_material); own = true; }
				return _material;
			}
			set { _material = value; own = true; }
		}
		internal override Component Copy()
		{
			var r = (Renderer)base.Copy();
			r.own = false;
			return r;
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TrailRenderer : Renderer { }

	public class Camera : Behaviour
	{
		static Camera cached;
		public float fieldOfView = 60f;
		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				if(cached == null || !cached.gameObject.activeInHierarchy || cached.gameObject.tag != "MainCamera"){
					var go = GameObject.FindGameObjectWithTag("MainCamera");
					cached = go == null ? null : go.GetComponent<Camera>();
				}
				return cached;
			}
		}
		public float aspect => (float)Screen.width / Screen.height;

		// viewport x, y in 0..1; z the distance in front of the camera
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			// This is always a perspective projection from fieldOfView, and orthographicSize is
			// never read. Unity projects with orthographicSize for an orthographic camera.
			float h = v.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			var local = new Vector3((v.x * 2 - 1) * h * aspect, (v.y * 2 - 1) * h, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 ScreenToWorldPoint(Vector3 v) => ViewportToWorldPoint(new Vector3(v.x / Screen.width, v.y / Screen.height, v.z));
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public int timeSamples;
		public bool isPlaying => playing && clip != null;
		public void Play() { timeSamples = 0; playing = clip != null; }
		public void Stop() { playing = false; }
		/// <summary>
		/// The body is empty, so nothing plays and no state changes, whereas Unity plays the clip
		/// alongside whatever the source is already playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	}
}
