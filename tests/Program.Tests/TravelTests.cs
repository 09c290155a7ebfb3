/*
 * Checks travel: warp points that need a second known portal, the arrow that returns to the last
 * town, and a seal gate that opens once every room of its dungeon has been walked. Positions are
 * checked after each step to prove where a warp or return lands.
 */
using UnityEngine;
using Xunit;

public class TravelTests {
	[Fact]
	public void WarpsNeedTwoKnownPortalsAndTheArrowGoesBackToTheLastTown(){
		using(Play p = new Play()){
			p.Field().Do("swipe down", "swipe right", "swipe down");
			Assert.Contains("A warp point.", p.Look);
			// With only one portal known, Right_button leaves PosX at 47 and reports that no other
			// warp point has been found.
			p.Do("press Right_button");
			Assert.Equal(47, Data.PosX);
			Assert.Contains("You haven't found another warp point yet.", p.Look);
			p.Do("swipe up");
			p.Walk("right", 7);
			p.Do("swipe up", "swipe right");
			Assert.Equal(55, Data.PosX);
			// Once the portal at 55 is known, the same button warps to (47, 4).
			p.Do("press Right_button");
			Assert.Equal(47, Data.PosX);
			Assert.Equal(4, Data.PosY);
			Assert.Contains("Willet east gate", p.Look);
			//最後の町(54,2)へ戻る
			p.Do("swipe down", "press zoom_button");
			Assert.Contains("Go back to the last town?", p.Look);
			// YES lands at (54, 2) in the FIELD state.
			p.Do("press YES_button");
			Assert.Equal(54, Data.PosX);
			Assert.Equal(2, Data.PosY);
			Assert.Equal(STATE.FIELD, Data.is_state);
		}
	}

	[Fact]
	public void TheSealGateOpensOnceEveryRoomOfItsDungeonIsWalked(){
		using(Play p = new Play()){
			p.Field();
			// Writing 448 at (42, 7) means that tile must also be walked before the seal breaks.
			Data.mapdata.layer2_old.Set(42, 7, 448);//門と同じ列にもこの地域の場所
			p.Walk("left", 4);
			p.Walk("down", 4);
			Assert.Equal(6, Data.PosY);//封印の門
			Assert.Contains("A seal blocks the way.", p.Look);
			p.Do("swipe left", "swipe up");
			p.Win();
			p.Walk("down", 2);
			p.Win();
			p.Do("swipe up");
			p.Walk("right", 2);
			p.Do("swipe up");
			p.Win();
			p.Walk("down", 2);
			p.Win();
			p.Do("swipe up", "swipe left");
			Assert.Contains("A seal blocks the way.", p.Look);//(42,7)がまだ
			Assert.Equal(0, Data.GetFlag(8192 + 100));
			// Stepping onto (42, 7) and back completes the rooms, so the gate now breaks.
			p.Do("swipe down", "swipe up");
			Assert.Contains("The seal of the dungeon breaks!", p.Look);
			p.Taps();
			Assert.Equal(1, Data.GetFlag(8192 + 100));
			// The break sets flag 8292 and crystal_num to 1 and clears the room flag 4096 + 41 +
			// 320 = 4457.
			Assert.Equal(1u, Data.sd.crystal_num);
			Assert.Equal(0, Data.GetFlag(4096 + 41 + 5 * 64));//部屋はまた戦える
		}
	}
}
