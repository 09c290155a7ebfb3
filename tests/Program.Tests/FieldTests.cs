/*
 * Checks walking by swipes from the start tile (46,2) and the spots near it that give something
 * only once.
 */
using UnityEngine;
using Xunit;

public class FieldTests {
	[Fact]
	public void SwipesWalkTheFieldWallsStopAndNewStepsAreCounted(){
		using(Play p = new Play()){
			p.Field();
			int steps = Data.sd.move_num;
			p.Do("swipe up");
			Assert.Equal(46, Data.PosX);
			Assert.Equal(1, Data.PosY);
			// The tap closes the sign message opened by the first step.
			p.Do("tap", "swipe up");//上は壁
			Assert.Equal(1, Data.PosY);
			p.Do("swipe down");//来た所は数えない
			Assert.Equal(2, Data.PosY);
			Assert.Equal(steps + 1, Data.sd.move_num);
		}
	}

	[Fact]
	public void FieldSpotsGiveGoldMpHpTheChestAndShowSignsAndNotices(){
		using(Play p = new Play()){
			p.Field();
			p.Do("swipe up");
			Assert.Contains("Rest at the inn when you are hurt.", p.Look);
			p.Do("tap", "swipe down", "swipe down");
			Assert.Contains("West: the sealed dungeon.", p.Look);
			p.Do("swipe left");
			Assert.Equal(1, Data.sd.item[23]);//宝箱の剣
			Assert.Contains("New weapon: Bronze Sword", p.Look);
			p.Do("tap", "swipe up", "swipe left");
			// Each spot gives only once: 42 gold, then 12 MP and 8 HP on top of the 10 set here.
			Assert.Equal(42u, Data.sd.gold);
			Data.sd.mp = 10;
			Data.sd.hp = 10;
			p.Do("swipe left");
			Assert.Equal(22, Data.sd.mp);
			p.Do("swipe left");
			Assert.Equal(18, Data.sd.hp);
			//使った所はもう何も出ない
			p.Do("swipe right");
			Assert.Equal(22, Data.sd.mp);
		}
	}
}
