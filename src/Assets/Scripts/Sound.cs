/*
 * Plays music and sound effects by name: the first call of any public method builds one object
 * holding a looping BGM source and four effect sources. A fade is only a countdown, so _Update
 * must run every frame to lower the volume, switch to the queued song at zero and jump back to the
 * loop start. Loop points are sample positions within the clip.
 */
using UnityEngine;
using System.Collections.Generic;

//BGMと効果音を名前で管理する
public static class Sound {
	const int SE_CH = 4;//効果音のチャンネル数
	class Bgm { public AudioClip clip; public int loopStart, loopEnd; }
	static Dictionary<string, Bgm> bgms = new Dictionary<string, Bgm>();
	static Dictionary<string, AudioClip> ses = new Dictionary<string, AudioClip>();
	static GameObject obj;
	static AudioSource bgmSource;
	static AudioSource[] seSource;
	static int seNext = 0;
	static float bgmVolume = 1.0f;
	static float seVolume = 1.0f;
	static bool mute = false;
	static float fadeTime = 0;//フェードの長さ
	static float fadeLeft = 0;//フェード残り
	static string fadeNext = null;//フェードのあとに鳴らす曲
	public static string nowBgm = "0";//今の曲（"0"は無音）

	//再生用のオブジェクト
	static void Init(){
		if(obj != null){ return; }
		obj = new GameObject("Sound");
		bgmSource = obj.AddComponent<AudioSource>();
		bgmSource.loop = true;
		seSource = new AudioSource[SE_CH];
		for(int i = 0; i < SE_CH; i++){ seSource[i] = obj.AddComponent<AudioSource>(); }
		SetVolume();
	}
	static void SetVolume(){
		// The fade factor is the share of the fade still left, so 0.25 s left of a 1 s fade plays
		// at a quarter of bgmVolume; mute overrides both volumes.
		float fade = (fadeLeft > 0 && fadeTime > 0) ? fadeLeft / fadeTime : 1.0f;
		bgmSource.volume = mute ? 0 : bgmVolume * fade;
		foreach(AudioSource s in seSource){ s.volume = mute ? 0 : seVolume; }
	}

	public static void LoadBgm(string name, string file, int loopStart, int loopEnd){
		bgms[name] = new Bgm{ clip = Resources.Load<AudioClip>(file), loopStart = loopStart, loopEnd = loopEnd };
	}
	public static void LoadSe(string name, string file){
		ses[name] = Resources.Load<AudioClip>(file);
	}

	public static void PlayBgm(string name){
		Init();
		// Any direct play cancels a pending fade and its queued song.
		fadeLeft = 0;
		fadeNext = null;
		// Unknown names fall back to silence.
		if(name == "0" || !bgms.ContainsKey(name)){
			nowBgm = "0";
			bgmSource.Stop();
		}else{
			nowBgm = name;
			bgmSource.clip = bgms[name].clip;
			bgmSource.Play();
		}
		SetVolume();
	}
	//今の曲をフェードアウトして次の曲へ（"0"は無音、同じ曲ならそのまま）
	public static void StopBgm_Fade(float time, string next){
		Init();
		// A request for the song already playing is ignored unless a fade is running; a call made
		// during a fade restarts the fade toward the new song.
		if(next == nowBgm && fadeLeft <= 0){ return; }
		if(nowBgm == "0" || time <= 0){ PlayBgm(next); return; }
		fadeTime = fadeLeft = time;
		fadeNext = next;
	}

	public static void PlaySe(string name, int ch = -1){
		Init();
		AudioClip clip;
		if(!ses.TryGetValue(name, out clip) || clip == null){ return; }
		if(ch < 0 || ch >= SE_CH){
			// Channels are used in turn, so seNext 3 plays on channel 3 and wraps to 0.
			ch = seNext;
			seNext = (seNext + 1) % SE_CH;
		}
		seSource[ch].PlayOneShot(clip);
	}

	public static void SetBgmVolume(float v){ Init(); bgmVolume = Mathf.Clamp01(v); SetVolume(); }
	public static void SetSEVolume(float v){ Init(); seVolume = Mathf.Clamp01(v); SetVolume(); }
	//ミュート
	public static void VolumeDown(){ Init(); mute = true; SetVolume(); }
	public static void VolumeUp(){ Init(); mute = false; SetVolume(); }

	//Data.Updateから毎フレーム
	public static void _Update(){
		Init();
		if(fadeLeft > 0){
			fadeLeft -= Time.deltaTime;
			// PlayBgm clears fadeLeft, so the new song starts at full volume.
			if(fadeLeft <= 0){ PlayBgm(fadeNext); }
			SetVolume();
		}
		//ループ
		Bgm bgm;
		// loopEnd must exceed loopStart, so 0,0 turns looping off; the jump happens on the first
		// frame past loopEnd.
		if(bgmSource.isPlaying && bgms.TryGetValue(nowBgm, out bgm) && bgm.loopEnd > bgm.loopStart && bgmSource.timeSamples >= bgm.loopEnd){
			bgmSource.timeSamples = bgm.loopStart;
		}
	}
}
