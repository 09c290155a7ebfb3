/*
 * Covers the town facilities: the shop with its sold-out, discount and gold checks, the inn with
 * its rest, bonuses and endless dungeon, and the two smiths. ToEastgate moves a session from the
 * start town to the second town. Several tests write gold, hp, time stamps or items directly and
 * check the result of one button press.
 */
using UnityEngine;
using Xunit;

public class TownTests {
	//スタートから二つ目の町(54,2)へ（三段目を通る）
	static void ToEastgate(Play p){
		p.Do("swipe down");
		p.Walk("right", 8);
		p.Do("swipe up");
	}

	[Fact]
	public void TheShopSellsOnceRefusesWithoutGoldAndAddsTheSpecialCardLater(){
		using(Play p = new Play()){
			p.Field();
			Data.sd.gold = 100000000;
			// The first entry costs 13 gold. Once bought it shows SoldOut, and a second purchase
			// is refused.
			p.Do("swipe right", "press shop_button", "list 0");
			Assert.Equal(1, Data.sd.item[22]);
			Assert.Equal(100000000u - 13, Data.sd.gold);
			p.Do("list 1");
			Assert.Equal(1, Data.sd.item[106]);
			Assert.Contains("list 0: Copper Sword", p.Look);
			Assert.Contains("| SoldOut", p.Look);
			p.Do("list 0");
			Assert.Contains("You already have that one.", p.Look);
			p.Do("press shop_button", "swipe left");
			ToEastgate(p);
			Data.sd.item[215] = 1;//割引券で5%引き
			p.Do("press shop_button");
			// The full price of 99999950 at 5% off is 94999952.5, listed as 94999952.
			Assert.Contains("| 94999952", p.Look);
			Data.sd.item[215] = 0;
			p.Do("press shop_button", "press shop_button", "list 0");
			// Paying 13 twice and then 99999950 leaves 24 gold, so list 1 is refused and item 127
			// stays 0.
			Assert.Equal(100000000u - 13 - 13 - 99999950, Data.sd.gold);
			p.Do("list 1");
			Assert.Contains("You don't have enough gold.", p.Look);
			Assert.Equal(0, Data.sd.item[127]);
			//新しい旅のあとは特別なカード
			Assert.DoesNotContain("Hihiirokane", p.Look);
			Data.sd.etc[0] = 1;
			Data.sd.gold = 200000;
			// With etc[0] set the card appears, and list 3 draws it for 100000 of the 200000 gold.
			p.Do("press shop_button", "press shop_button");
			Assert.Contains("Hihiirokane Card", p.Look);
			p.Do("list 3");
			Assert.Equal(100000u, Data.sd.gold);
			Assert.Contains("You drew", p.Look);
		}
	}

	[Fact]
	public void TheInnRestsForGoldRefusesWithoutItAndPaysBonuses(){
		using(Play p = new Play()){
			p.Field().Do("swipe right");
			Data.sd.hp = 20;
			Data.sd.gold = 1000;
			p.Do("press inn_button");
			Assert.Contains("60 gold for a night's rest.", p.Look);
			// Resting for 60 gold restores hp from 20 to 50.
			p.Do("press YES_button");
			Assert.Equal(50, Data.sd.hp);
			Assert.Equal(1000u - 60, Data.sd.gold);
			//しばらくぶりに金貨を拾うとボーナス（宿屋のボタンで受け取る）
			Data.sd.move_num = 30;
			Data.sd.sub_time = System.DateTime.Now.Ticks - 300 * 10000000L;
			p.Walk("left", 4);
			// After sub_time is set 300 seconds back (10^7 ticks per second), a walk sets is_bonus
			// to 2. The inn button pays it out and clears is_bonus to 0.
			Assert.Equal(2, Data.is_bonus);
			uint gold = Data.sd.gold;
			p.Do("press inn_button");
			Assert.True(Data.sd.gold > gold);
			Assert.Equal(0, Data.is_bonus);
			p.Walk("right", 4);
			//お金が足りない
			Data.sd.gold = 59;
			p.Do("press inn_button");
			Assert.Contains("The inn costs 60 gold. Not enough!", p.Look);
			// At 59 gold, one short of 60, the rest is refused and gold is unchanged.
			Assert.Equal(59u, Data.sd.gold);
		}
	}

	[Fact]
	public void TheInnButtonGivesPowerWhenTooWeakAndGoldAfterAWhileAway(){
		using(Play p = new Play()){
			p.Field();
			Data.sd.move_num = 30;
			// inn_time is set 2000 seconds back. With hp at 5, the next step reports low HP and
			// sets is_bonus to 3, which the inn button turns into hp 50 and sp_skill 10000.
			Data.sd.inn_time = System.DateTime.Now.Ticks - 2000 * 10000000L;
			p.Walk("left", 4);
			p.Walk("down", 3);
			Data.sd.hp = 5;
			p.Do("swipe left");
			Assert.Contains("Your HP is too low", p.Look);
			Assert.Equal(3, Data.is_bonus);
			p.Do("press inn_button");
			Assert.Equal(50, Data.sd.hp);
			Assert.Equal(10000, Data.sd.sp_skill);
			//しばらく離れていたら
			Data.sd.neko_time = System.DateTime.Now.Ticks - 600 * 10000000L;
			// The save is written so the relaunch reads the older neko_time. After the tap
			// is_bonus is 1, and the inn pays the away earnings.
			Data.save();
			p.Start();
			p.Do("tap");
			Assert.Equal(1, Data.is_bonus);
			uint gold = Data.sd.gold;
			p.Do("press inn_button");
			Assert.True(Data.sd.gold > gold);
			Assert.Contains("While you were away you earned", p.Look);
		}
	}

	[Fact]
	public void AfterANewJourneyTheInnOpensTheEndlessDungeon(){
		using(Play p = new Play()){
			p.Field().Do("swipe right");
			Data.sd.etc[0] = 1;
			p.Do("press inn_button");
			// With etc[0] set, the inn starts a battle series with battle_num_max 99 and enemy IDs
			// of 140 or more.
			Assert.Equal(STATE.BATTLE, Data.is_state);
			Assert.Equal(99, Data.eventroot.battle_num_max);
			Assert.True(Data.Enemy[0].ID >= 140);
			p.Do("key Delete", "key Delete", "key Delete");
			Assert.Equal(2, Data.eventroot.battle_num);//次の戦い
			// Leaving by zoom and waiting returns to FIELD and records 1 in TownTalk[0, 0].
			p.Do("press zoom_button", "wait 2");
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal(1, Data.sd.TownTalk[0, 0]);//記録
			Assert.Contains("Endless record：1", p.Look);
		}
	}

	[Fact]
	public void TheSmithTempersForGoldAndTheWarSmithResetsOnlyMaxedGear(){
		using(Play p = new Play()){
			p.Field();
			Data.sd.gold = 1000;
			p.Do("swipe right", "swipe up", "swipe right");
			Assert.Contains("290 gold to temper your gear.", p.Look);
			p.Do("press YES_button");
			Assert.Equal(1000u - 290, Data.sd.gold);
			// Tempering costs 290 gold. Item 21 goes from 2 to 15 and item 105 from 2 to 9.
			Assert.Equal(2 + 13, Data.sd.item[21]);
			Assert.Equal(2 + 6 + 1, Data.sd.item[105]);
			p.Taps();
			p.Do("swipe left", "swipe down", "swipe down", "swipe down");
			// Fifty-seven steps down reach row 61, where the war smith refuses until every item
			// from 21 to 184 is 210. After that, YES resets them to 2.
			p.Walk("down", 57);
			Assert.Equal(61, Data.PosY);
			Assert.Contains("Come back when all your gear is at max level.", p.Look);
			for(int i = 21; i <= 184; i++){ Data.sd.item[i] = 210; }
			p.Do("swipe up", "swipe down");
			p.Do("press YES_button");
			Assert.Equal(2, Data.sd.item[21]);
			Assert.Equal(2, Data.sd.item[184]);
		}
	}
}
