// Stand-in only: the loop that Unity's player runs (frames, pointer and keys, prefab assets), for the start and the tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		internal static List<(Object obj, float due)> destroys = new List<(Object, float)>();
		public static bool quit;
		// what the scripts threw: as in Unity, logged and the frame goes on
		public static List<Exception> errors = new List<Exception>();

		// one frame: Start, Update, coroutines, tweens, due Destroys
		public static void Step()
		{
			Time.time += Time.deltaTime;
			var list = MonoBehaviour.all.ToArray();
			foreach(var m in list){
				if(Live(m) && !m.started){ m.started = true; Try(() => m.Call("Start")); }
			}
			foreach(var m in list){
				if(Live(m) && m.started) Try(m.DoUpdate);
			}
			foreach(var m in list){
				if(m.coroutines.Count == 0) continue;
				if(m.destroyed || !m.gameObject.activeInHierarchy){ m.coroutines.Clear(); continue; }
				foreach(var co in m.coroutines.ToArray()){
					Try(() => {
						bool keep = false;
						try{ keep = !co.Due || co.Step(); }
						finally{ if(!keep) m.coroutines.Remove(co); }
					});
				}
			}
			Try(iTween.StepAll);
			foreach(var d in destroys.ToArray()){
				if(d.due > Time.time + 1e-5f) continue;
				destroys.Remove(d);
				if(d.obj is GameObject go){
					go.transform.parent?.children.Remove(go.transform);
					go.DestroyTree();
				}else if(d.obj is Component c){
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				}
			}
			GameObject.all.RemoveAll(g => g.destroyed);
			MonoBehaviour.all.RemoveAll(m => m.destroyed);
			Input.down.Clear();
			Input.mouseDown = false;
		}
		static void Try(Action a)
		{
			try{
				a();
			}catch(Exception e){
				if(e is System.Reflection.TargetInvocationException t && t.InnerException != null) e = t.InnerException;
				errors.Add(e);
				Console.Error.WriteLine("error: " + e);
			}
		}
		static bool Live(MonoBehaviour m) => !m.destroyed && m.enabled && m.gameObject.activeInHierarchy;

		public static void PointerDown(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); Input.mouseDown = true; }
		public static void PointerMove(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); }
		public static void KeyDown(string name) { Input.held.Add(name.ToLowerInvariant()); Input.down.Add(name.ToLowerInvariant()); }
		public static void KeyUp(string name) { Input.held.Remove(name.ToLowerInvariant()); }

		// a prefab asset at a Resources path: not in the scene, never updated, woken only in its clones
		public static GameObject Asset(string path, bool active, params Type[] types)
		{
			var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			go.asset = true;
			go.active = active;
			foreach(var t in types) go.AddComponent(t);
			Resources.prefabs[path] = go;
			return go;
		}

		// empties the scene and the engine's state
		public static void Reset()
		{
			foreach(var go in GameObject.all) go.DestroyTree();
			GameObject.all.Clear();
			MonoBehaviour.all.Clear();
			iTween.tweens.Clear();
			destroys.Clear();
			Resources.prefabs.Clear();
			Input.held.Clear();
			Input.down.Clear();
			Input.mouseDown = false;
			Time.time = 0;
			Time.timeScale = 1;
			// Reset sets a fixed 720 by 1280 screen, where Unity reports the real display's size.
			Screen.width = 720;
			Screen.height = 1280;
			PlayerPrefs.Forget();
			errors.Clear();
			quit = false;
		}
	}
}
