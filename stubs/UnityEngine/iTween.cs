// Stand-in for the iTween plug-in: moves, scales, rotates, shakes, colours and values over (scaled) time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class iTween
{
	public enum EaseType { linear, easeInOutQuad, easeInQuart, easeOutBounce, easeOutExpo }
	enum Kind { Move, MoveAdd, Scale, Rotate, RotateAdd, ShakePosition, ShakeScale, Color, Value }

	internal static List<iTween> tweens = new List<iTween>();
	GameObject target;
	Kind kind;
	Hashtable args;
	float time, delay, elapsed;
	EaseType ease;
	bool started, isLocal;
	Vector3 from, to, last;
	Color cfrom, cto;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		for(int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) => Add(target, Kind.Move, args);
	public static void MoveAdd(GameObject target, Hashtable args) => Add(target, Kind.MoveAdd, args);
	public static void ScaleTo(GameObject target, Hashtable args) => Add(target, Kind.Scale, args);
	public static void RotateTo(GameObject target, Hashtable args) => Add(target, Kind.Rotate, args);
	public static void RotateAdd(GameObject target, Hashtable args) => Add(target, Kind.RotateAdd, args);
	public static void ShakePosition(GameObject target, Hashtable args) => Add(target, Kind.ShakePosition, args);
	public static void ShakeScale(GameObject target, Hashtable args) => Add(target, Kind.ShakeScale, args);
	public static void ValueTo(GameObject target, Hashtable args) => Add(target, Kind.Value, args);
	public static void ColorTo(GameObject target, Color color, float time) => Add(target, Kind.Color, Hash("time", time, "easetype", EaseType.linear), color);

	static float F(Hashtable h, string key, float def) => h.ContainsKey(key) ? Convert.ToSingle(h[key]) : def;

	static void Add(GameObject target, Kind kind, Hashtable args, Color color = default)
	{
		// Only time and delay are read for timing. iTween's speed, looptype and ignoretimescale
		// keys are ignored here.
		var tw = new iTween { target = target, kind = kind, args = args, cto = color, time = F(args, "time", 1f), delay = F(args, "delay", 0f) };
		// Only an EaseType value counts here. An ease name given as a string, which iTween
		// accepts, falls back to easeOutExpo.
		tw.ease = args["easetype"] is EaseType e ? e : EaseType.easeOutExpo;
		tw.isLocal = args["isLocal"] is bool b && b;
		tweens.Add(tw);
		if(tw.delay <= 0 && tw.time <= 0) tw.Advance(0);
	}

	// one frame of every tween whose object is active
	internal static void StepAll()
	{
		foreach(var tw in tweens.ToArray()){
			if(tw.target == null){ tweens.Remove(tw); continue; }
			if(tw.target.activeInHierarchy) tw.Advance(Time.deltaTime);
		}
	}

	Vector3 Keys(Vector3 v)
	{
		return new Vector3(F(args, "x", v.x), F(args, "y", v.y), F(args, "z", v.z));
	}

	void Begin()
	{
		started = true;
		Transform t = target.transform;
		switch(kind){
		case Kind.Move: from = isLocal ? t.localPosition : t.position; to = Keys(from); break;
		case Kind.MoveAdd: from = t.position; to = from + Keys(Vector3.zero); break;
		case Kind.Scale: from = t.localScale; to = Keys(from); break;
		case Kind.Rotate:
			from = isLocal ? t.localEulerAngles : t.eulerAngles;
			to = Keys(from);
			to = new Vector3(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z));
			break;
		case Kind.RotateAdd: from = isLocal ? t.localEulerAngles : t.eulerAngles; to = from + Keys(Vector3.zero); break;
		case Kind.ShakePosition: case Kind.ShakeScale: to = Keys(Vector3.zero); last = Vector3.zero; break;
		case Kind.Color: cfrom = GetColor(); break;
		case Kind.Value: from = new Vector3(F(args, "from", 0), 0, 0); to = new Vector3(F(args, "to", 0), 0, 0); break;
		}
	}

	void Advance(float dt)
	{
		elapsed += dt;
		if(elapsed < delay) return;
		if(!started) Begin();
		float t = time <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / time);
		Apply(t, Ease(t));
		if(t < 1) return;
		tweens.Remove(this);
		// oncompletetarget and oncompleteparams are ignored, so the message goes to the tweened
		// object with no argument. iTween honours both keys.
		if(args["oncomplete"] is string s && s != string.Empty) target.SendMessage(s);
	}

	void Apply(float t, float p)
	{
		Transform tr = target.transform;
		Vector3 v = from + (to - from) * p;
		switch(kind){
		case Kind.Move: if(isLocal) tr.localPosition = v; else tr.position = v; break;
		case Kind.MoveAdd: tr.position = v; break;
		case Kind.Scale: tr.localScale = v; break;
		case Kind.Rotate: case Kind.RotateAdd: if(isLocal) tr.localEulerAngles = v; else tr.eulerAngles = v; break;
		case Kind.ShakePosition: case Kind.ShakeScale:
			// a random offset that dies out; the object ends where it began
			Vector3 off = t >= 1 ? Vector3.zero : new Vector3(UnityEngine.Random.Range(-to.x, to.x), UnityEngine.Random.Range(-to.y, to.y), UnityEngine.Random.Range(-to.z, to.z)) * (1 - t);
			if(kind == Kind.ShakePosition) tr.position = tr.position - last + off; else tr.localScale = tr.localScale - last + off;
			last = off;
			break;
		case Kind.Color: SetColor(Color.Lerp(cfrom, cto, p)); break;
		// onupdatetarget is ignored here, so the value goes to the tweened object, whereas iTween
		// sends it to the given target.
		case Kind.Value: if(args["onupdate"] is string s && s != string.Empty) target.SendMessage(s, v.x); break;
		}
	}

	Color GetColor()
	{
		if(target.GetComponent<SpriteRenderer>() is SpriteRenderer sr) return sr.color;
		if(target.GetComponent<Graphic>() is Graphic g) return g.color;
		return target.GetComponent<Renderer>() is Renderer r ? r.material.color : Color.white;
	}
	void SetColor(Color c)
	{
		if(target.GetComponent<SpriteRenderer>() is SpriteRenderer sr) sr.color = c;
		else if(target.GetComponent<Graphic>() is Graphic g) g.color = c;
		else if(target.GetComponent<Renderer>() is Renderer r) r.material.color = c;
	}

	float Ease(float t)
	{
		switch(ease){
		case EaseType.linear: return t;
		case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2;
		case EaseType.easeInQuart: return t * t * t * t;
		case EaseType.easeOutBounce:
			if(t < 1 / 2.75f) return 7.5625f * t * t;
			if(t < 2 / 2.75f){ t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if(t < 2.5f / 2.75f){ t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		default: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
		}
	}
}
