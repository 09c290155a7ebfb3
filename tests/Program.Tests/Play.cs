/*
 * Wraps one game run for a test: each Play gets a fresh data folder through UNITY_DATA_PATH,
 * builds the game and advances 120 frames, then turns text commands into input and reads the
 * screen back. Dispose fails the test if any script raised an error, then removes the folder.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

//一つのゲーム：新しいデータフォルダで起動し、打つ命令で遊ぶ
public class Play : IDisposable {
	readonly string dir = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));

	public Play(){
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dir);
		Start();
	}
	//起動（同じデータフォルダで何度でも）
	public void Start(){
		Game.Build();
		Game.Frames(120);
	}
	public string Do(params string[] commands){
		string output = string.Empty;
		foreach(string c in commands){ output += Game.Run(c); }
		return output;
	}
	public string Look { get { return Game.Look(); } }
	//オープニングを飛ばしてフィールドに出る
	public Play Field(){
		// The sequence tap, NO, tap skips the opening and reaches the field.
		Do("tap", "press NO_button", "tap");
		Assert.Equal(STATE.FIELD, Data.is_state);
		return this;
	}
	//何度も同じ向きに歩く
	public void Walk(string dir, int n){
		for(int i = 0; i < n; i++){ Do("swipe " + dir); }
	}
	//戦いが終わるまで狙いの方へはじく
	public void Fight(int max = 60){
		for(int i = 0; i < max && Data.is_state == STATE.BATTLE; i++){
			// Each drag is 300 units long toward PlayerTarget, with at most max flings.
			Vector3 d = (Data.PlayerTarget - Data.playercontroller.pos).normalized * 300;
			Do("drag " + (int)d.x + " " + (int)d.y);
		}
	}
	//メッセージを送り切る
	public void Taps(int max = 12){
		for(int i = 0; i < max && Data.is_state == STATE.EVENT_1; i++){ Do("tap"); }
	}
	//Deleteキーで敵を壊して勝ち、報酬を送る
	public void Win(){
		// The Delete key breaks the enemies, with at most 10 tries, and the reward messages are
		// then tapped through.
		for(int i = 0; i < 10 && Data.is_state == STATE.BATTLE; i++){ Do("key Delete"); }
		Taps();
	}
	//スタート(46,2)から道(47,5)へ
	public void ToRoad(){
		Do("swipe down", "swipe right", "swipe down", "swipe down");
	}
	//標準出力に出たもの（open: share: ad shown）
	public string Printed(params string[] commands){
		System.IO.TextWriter old = Console.Out;
		System.IO.StringWriter w = new System.IO.StringWriter();
		Console.SetOut(w);
		// Console.Out is restored even if a command throws.
		try{ Do(commands); }finally{ Console.SetOut(old); }
		return w.ToString();
	}

	public void Dispose(){
		Assert.Empty(Host.errors);
		if(Directory.Exists(dir)){ Directory.Delete(dir, true); }
	}
}
