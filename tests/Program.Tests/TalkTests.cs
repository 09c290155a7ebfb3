/*
 * Exercises the town talk list: the elder's dialogue, the setting toggles and the quest board,
 * which pays an item once a counter is met. The quest test walks real routes and retries a dungeon
 * for its boss. It then writes save fields directly to reach the post-clear, daily and ad
 * branches.
 */
using UnityEngine;
using Xunit;

public class TalkTests {
	[Fact]
	public void TheElderTalksAndTheTogglesSwitchTheirSettings(){
		using(Play p = new Play()){
			// list 0 starts the elder's talk, and Taps() ends it and returns to FIELD.
			p.Field().Do("swipe right", "press talk_button", "list 0");
			Assert.Contains("Welcome to Willet. I am the elder here.", p.Look);
			p.Taps();
			Assert.Equal(STATE.FIELD, Data.is_state);
			p.Do("press talk_button");
			Assert.Contains("list 1: Battery saver: OFF", p.Look);
			// The three entries set flag 8395, etc[16] and etc[17] to 1, and the battery saver
			// line now reads ON.
			p.Do("list 1", "list 2", "list 3");
			Assert.Equal(1, Data.GetFlag(8395));
			Assert.Equal(1, Data.sd.etc[16]);
			Assert.Equal(1, Data.sd.etc[17]);
			Assert.Contains("list 1: Battery saver: ON", p.Look);
			//逆向きのスワイプ
			p.Do("press talk_button", "swipe right");
			Assert.Equal(46, Data.PosX);
		}
	}

	[Fact]
	public void QuestsPayWhenDoneAndTheEventAndAdQuestsFollow(){
		using(Play p = new Play()){
			p.Field();
			p.ToRoad();
			// Thirty steps down bring move_num to at least 30, which the exploration quest then
			// reports as done.
			p.Walk("down", 30);
			Assert.True(Data.sd.move_num >= 30);
			p.Walk("up", 32);
			p.Walk("right", 7);
			p.Do("swipe up", "press talk_button");
			Assert.Equal(54, Data.PosX);
			Assert.Contains("list 0: Explore new tiles: done!", p.Look);
			// Claiming it sets quest_touha to 1 and adds item 209.
			p.Do("list 0");
			Assert.Equal(1, Data.sd.quest_touha);
			Assert.Equal(1, Data.sd.item[209]);
			//最初の迷宮のボスを倒す
			p.Do("press talk_button", "swipe down");
			for(int i = 0; i < 20 && Data.PosX > 42; i++){ p.Do("swipe left"); }
			p.Walk("down", 2);
			p.Do("swipe left");
			// Up to 30 retries are allowed. Beating enemy 23 raises dungeon_num to 1, which the
			// boss quest then reports as done.
			for(int i = 0; i < 30 && Data.Enemy[0].ID != 23; i++){ p.Do("press zoom_button", "swipe left"); }//ボスが出るまで出直す
			Assert.Equal(23, Data.Enemy[0].ID);
			p.Win();
			Assert.Equal(1u, Data.sd.dungeon_num);
			p.Do("swipe right");
			p.Walk("up", 2);
			for(int i = 0; i < 20 && Data.PosX < 54; i++){ p.Do("swipe right"); }
			p.Do("swipe up", "press talk_button");
			Assert.Contains("list 2: Beat dungeon bosses: done!", p.Look);
			p.Do("list 2");
			Assert.Equal(1, Data.sd.quest_dungeon);
			Assert.Equal(1, Data.sd.item[232]);//帽子のお守り
			//クリアのあとの特別な依頼
			p.Do("press talk_button");
			// Setting flag 8346 directly makes list 0 offer the letter, and finishing the letter
			// sets flag 8397.
			Data.SetFlag(8346);
			p.Do("press talk_button", "list 0");
			Assert.Contains("A letter from the elder", p.Look);
			p.Taps();
			Assert.Equal(1, Data.GetFlag(8397));
			//日課と広告の依頼
			Data.sd.etc[0] = 1;
			Data.sd.etc_int[3] = 10;
			Data.sd.etc_int[1] = 30;
			Data.sd.event_num = 9;
			// With these values the board shows the daily quest and the ad quest. The ad entry
			// prints an ad and resets etc_int[1] from 30 to 0. list 1 raises etc_int[4] to 1 and
			// gives item 249.
			p.Do("press talk_button");
			Assert.Contains("Raise your Endless record to 5 wins", p.Look);
			Assert.Contains("ad shown", p.Printed("list 0"));
			Assert.Equal(0, Data.sd.etc_int[1]);
			p.Do("list 1");
			Assert.Equal(1, Data.sd.etc_int[4]);
			Assert.Equal(1, Data.sd.item[249]);
		}
	}
}
