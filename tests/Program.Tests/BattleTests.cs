/*
 * Drives real battles through Play commands, entering the first dungeon from the start tile to
 * test flinging, skills, retreat and defeat, and checks the game state and the text that Look
 * reports.
 */
using UnityEngine;
using Xunit;

public class BattleTests {
	//46,2から最初の迷宮の部屋(41,5)に入る
	static void IntoFirstDungeon(Play p){
		// From (46,2) the hero walks four tiles left and three down; swiping left then enters the
		// room.
		p.Walk("left", 4);
		p.Walk("down", 3);
		p.Do("swipe left");
	}

	[Fact]
	public void FlingingBreaksTheEnemiesAndVictoryPaysAndGrowsTheEquipment(){
		using(Play p = new Play()){
			p.Field();
			Data.sd.item[21] = 28;//次の勝利で剣がレベルアップ
			int maxmp = Data.sd.maxmp;
			IntoFirstDungeon(p);
			Assert.Equal(STATE.BATTLE, Data.is_state);
			Assert.Contains("enemy 0:", p.Look);
			// The blocks of the first two enemies are counted before any fling, so the drags must
			// break some.
			int blocks = Data.Enemy[0].block_num + Data.Enemy[1].block_num;
			p.Do("drag 0 300", "drag -250 -100");
			Assert.True(Data.Enemy[0].block_num + Data.Enemy[1].block_num < blocks);
			uint gold = Data.sd.gold;
			// Fight flings toward PlayerTarget until the battle ends, and the victory opens a
			// message event that reports the gold.
			p.Fight();
			Assert.Equal(STATE.EVENT_1, Data.is_state);
			Assert.Contains("gold!", p.Look);
			Assert.True(Data.sd.gold > gold);
			p.Do("tap");
			Assert.Contains("grew stronger!", p.Look);
			p.Do("tap");
			Assert.Contains("is now Lv2!", p.Look);
			// The level-up also raises max MP by 2.
			Assert.Equal(maxmp + 2, Data.sd.maxmp);
			p.Taps();
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal(41, Data.PosX);
			Assert.True(Data.sd.item[105] > 2);
			Assert.True(Data.sd.break_num >= 2);
		}
	}

	[Fact]
	public void EveryEnemyOfTheFirstDungeonStandsInsideTheStage(){
		using(Play p = new Play()){
			p.Field();
			p.Walk("left", 4);
			p.Walk("down", 3);
			string[] rooms = {"swipe left", "swipe right"};
			// Eight seeds alternate between the two rooms, with odd seeds swiping right and even
			// ones left, and each room is left again with the retreat button.
			for(int seed = 1; seed <= 8; seed++){
				if(seed == 5){ p.Do("swipe down", "swipe down"); }//下の部屋(41,7 43,7)へ
				// Setting the seed before entering makes each run lay out the same enemies.
				Random.seed = seed;
				p.Do(rooms[seed % 2]);
				Assert.Equal(STATE.BATTLE, Data.is_state);
				for(int i = 0; i < Data.nEnemyCount; i++){
					foreach(BlockController b in Data.Enemy[i].gameObject.GetComponentsInChildren<BlockController>()){
						Assert.InRange(b.transform.position.x, Data.STAGE_LEFT, Data.STAGE_RIGHT);
						Assert.InRange(b.transform.position.y, Data.STAGE_DOWN, Data.STAGE_UP);
					}
				}
				p.Do("press zoom_button");
			}
			Assert.Equal(7, Data.PosY);
		}
	}

	[Fact]
	public void TapCastsTheWeaponSkillForMpAndFullSpGivesPowerMode(){
		using(Play p = new Play()){
			p.Field();
			Data.sd.sp_skill = 10000;
			IntoFirstDungeon(p);
			// This is the cost of the equipped weapon's skill; MP starts at 50 in a new game.
			int cost = Data.SkillCost(Data.csv_item[Data.sd.equip[0]].ETC);
			p.Do("tap");
			Assert.Equal(50 - cost, Data.sd.mp);
			Assert.True(p.Look.Contains("【Rush(MP" + cost), p.Look);
			Data.sd.mp = 0;
			p.Do("tap");
			Assert.Contains("Not enough MP", p.Look);
			// With no MP the inn button is offered, and with full SP it starts power mode 4 and
			// spends all of the SP.
			Assert.Contains("inn_button", p.Look);
			p.Do("press inn_button");
			Assert.Equal(4, Data.playercontroller.PowUpType);
			Assert.Equal(0, Data.sd.sp_skill);
		}
	}

	[Fact]
	public void TheArrowButtonRetreatsAndZeroHpSendsTheHeroBack(){
		using(Play p = new Play()){
			p.Field();
			IntoFirstDungeon(p);
			// The arrow button leaves at once, to (42,5) next to the room.
			p.Do("press zoom_button");
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal(42, Data.PosX);
			Assert.Equal(5, Data.PosY);
			Assert.DoesNotContain("enemy", p.Look);
			p.Do("swipe left");
			Assert.Equal(STATE.BATTLE, Data.is_state);
			Data.sd.hp = 1;
			// At most 30 one-second waits are allowed for the enemies to bring HP from 1 to 0.
			for(int i = 0; i < 30 && Data.is_state == STATE.BATTLE; i++){ p.Do("wait 1"); }
			Assert.Equal(0, Data.sd.hp);
			p.Do("wait 3");
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal(42, Data.PosX);
			//弱っていると迷宮に入れない
			p.Do("swipe left");
			Assert.Equal(42, Data.PosX);
			Assert.Contains("Your HP is too low", p.Look);
		}
	}
}
