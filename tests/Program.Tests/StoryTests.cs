/*
 * Follows the story progression: a talk tile that needs a heart, a road story tile that grants
 * one, and the giant, whose defeat changes the next opening. Both tests begin with Field() and
 * ToRoad() and call Win() to finish each battle met on the way.
 */
using UnityEngine;
using Xunit;

public class StoryTests {
	[Fact]
	public void TheTalkTileWantsAHeartWhichTheStoryTileGives(){
		using(Play p = new Play()){
			p.Field();
			// Four steps right stop at 49 while event_num is 0, and the tile reports the missing
			// heart.
			p.Walk("right", 4);
			Assert.Equal(49, Data.PosX);//はね返された
			Assert.Contains("Not enough hearts (1 more needed)", p.Look);
			p.Walk("left", 3);
			p.ToRoad();
			p.Walk("right", 3);
			p.Win();
			p.Do("swipe right");
			p.Win();
			p.Do("swipe right");
			// After two won battles the player reaches 52. The memory there raises event_num to 1,
			// which lets the talk tile at 50 open and set its flag.
			Assert.Equal(52, Data.PosX);
			Assert.Contains("A memory: a girl waves from a hill.", p.Look);
			p.Taps();
			Assert.Equal(1, Data.sd.event_num);
			Assert.Contains("A piece of your heart came back", p.Look);
			p.Walk("left", 5);
			p.Walk("up", 3);
			p.Walk("right", 3);
			Assert.Equal(50, Data.PosX);
			Assert.Contains("Let me tell you a story.", p.Look);
			p.Taps();
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal(1, Data.GetFlag(8192 + 60));//もう出ない
		}
	}

	[Fact]
	public void TheGiantFallsIntoItsStoryAndTheNextStartIsTheEpilogue(){
		using(Play p = new Play()){
			p.Field();
			p.ToRoad();
			p.Walk("right", 3);
			// Up to six rounds of win, step and clear text are allowed. The loop stops as soon as
			// PosX reaches 55, where enemy 150 waits.
			for(int i = 0; i < 6 && Data.PosX < 55; i++){
				p.Win();
				p.Do("swipe right");
				p.Taps();
			}
			Assert.Equal(55, Data.PosX);
			Assert.Equal(150, Data.Enemy[0].ID);
			// Beating the giant sets flag 8346 and raises event_num from 1 to 2.
			p.Win();
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal(1, Data.GetFlag(8346));//クリア
			Assert.Equal(2, Data.sd.event_num);
			p.Start();
			Assert.Contains("The giant is gone and the road is open.", p.Look);
		}
	}
}
