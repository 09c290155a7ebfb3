/*
 * Checks that a first start plays the opening event with no gold and then offers the tutorial to
 * field music. It also checks that after quitting, a relaunch continues at the saved position with
 * a welcome-back message.
 */
using UnityEngine;
using Xunit;

public class StartTests {
	[Fact]
	public void NewGameRunsTheOpeningAndALaterStartContinuesFromTheSave(){
		using(Play p = new Play()){
			Assert.Contains("Long ago the world was broken into blocks.", p.Look);
			Assert.Equal(STATE.EVENT_1, Data.is_state);
			Assert.Equal(0u, Data.sd.gold);//金貨なしで始まる
			p.Do("tap");//演出のあと
			Assert.Equal("bgm_hutuu", Sound.nowBgm);
			Assert.Contains("Shall I tell you how to play?", p.Look);
			// Declining the tutorial and one right swipe moves PosX from 46 to 47, which the save
			// must keep.
			p.Do("press NO_button", "tap", "swipe right");
			Assert.Equal(47, Data.PosX);
			p.Do("quit");
			p.Start();
			Assert.Contains("Welcome back.", p.Look);
			Assert.Equal(47, Data.PosX);
			Assert.Equal(2, Data.PosY);
			// The loop relaunches twice, so event_num has to stay 0 across repeated continues, not
			// just one.
			for(int i = 0; i < 2; i++){//続きからの開始は心を増やさない
				p.Do("tap", "quit");
				p.Start();
				Assert.Equal(0, Data.sd.event_num);
			}
		}
	}
}
