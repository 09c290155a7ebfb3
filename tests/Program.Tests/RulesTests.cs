/*
 * Tests the rules beneath the play one at a time, calling Data, EventRoot, BlockRoot,
 * PlayerController and Sound directly once the field or the first battle is reached, with values
 * set by hand to reach each case.
 */
using System.Linq;
using UnityEngine;
using Xunit;

//遊び方の下にある決まり：フラグとラベル、値段と在庫、セーブ、ブロック、勝ち負け、ダメージ、装備の成長、地図
public class RulesTests {
	/// <summary>
	/// Walks from the start to the first dungeon room and returns the battle's first enemy.
	/// </summary>
	static BlockRoot IntoBattle(Play p){
		p.Field();
		p.Walk("left", 4);
		p.Walk("down", 3);
		p.Do("swipe left");
		Assert.Equal(STATE.BATTLE, Data.is_state);
		return Data.Enemy[0];
	}

	[Fact]
	public void EventFlagsHideDoneRowsAndLabelsStartTheirRows(){
		using(Play p = new Play()){
			p.Field();
			// CheckFlag reports a row as done once flag 8192 plus its SET_FLAG is set.
			int talkTile = System.Array.FindIndex(Data.csv_ev, e => e.TYPE == 'X');
			Assert.False(Data.eventroot.CheckFlag(talkTile));
			Data.SetFlag(8192 + Data.csv_ev[talkTile].SET_FLAG);
			Assert.True(Data.eventroot.CheckFlag(talkTile));
			Data.ResetFlag(8192 + Data.csv_ev[talkTile].SET_FLAG);
			Assert.Equal(0, Data.GetFlag(8192 + Data.csv_ev[talkTile].SET_FLAG));
			// Reading at FLAG_MAX gives 2 instead of throwing, and SetFlag(-1) must not throw
			// either.
			Assert.Equal(2, Data.GetFlag(Data.FLAG_MAX));//範囲の外
			Data.SetFlag(-1);
			//ラベルの次の行から始まる
			Data.eventroot.DirectEvent(27);
			Assert.Equal(STATE.EVENT_1, Data.is_state);
			p.Do("wait 1");
			Assert.Contains("Quit the game?", p.Look);
			p.Do("press NO_button");
			p.Taps();
			Assert.Equal(STATE.FIELD, Data.is_state);
		}
	}

	[Fact]
	public void ShopPricesRiseWithPurchasesJourneysAndStockRunsOut(){
		using(Play p = new Play()){
			p.Field();
			Data.sd.gold = 1000;
			p.Do("swipe right", "press shop_button");
			ListController card = list(3);
			// The first purchase of row 3 costs 10, and the price is 241 after one sale.
			Assert.Equal(10u, card.CalcGold());
			p.Do("list 3");
			Assert.Equal(241u, list(3).CalcGold());//二つ目は高い
			// Of the two further buys only one sells, because stock caps at 2; the other is
			// answered with sold out.
			p.Do("list 3", "list 3");
			Assert.Equal(2, Data.sd.TownShop[0, 3]);//カードは二枚まで
			Assert.Equal(2, Data.sd.item[189]);
			Assert.Contains("Sorry - sold out.", p.Look);
			Assert.Equal(6, Data.sd.str);
			Data.sd.etc[0] = 1;//新しい旅は倍
			// With etc[0] set, row 0 costs 6700, and holding item 216 brings it down to 6000.
			Assert.Equal(6700u, list(0).CalcGold());
			Data.sd.item[216] = 2;//商品券で一割引き
			Assert.Equal(6000u, list(0).CalcGold());
			p.Do("press shop_button", "swipe left");
			p.Do("swipe down");
			p.Walk("right", 8);
			// At another shop, with item 215 cleared and one earlier sale of its row 1, that fixed
			// price reads 10000.
			p.Do("swipe up", "press shop_button");
			Data.sd.item[215] = 0;
			Data.sd.TownShop[1, 1] = 1;//決まった値段も二つ目は倍
			Assert.Equal(10000u, list(1).CalcGold());
		}
	}
	static ListController list(int n){
		// The rows of the open shop list are children of list_menu, in order.
		return GameObject.Find("list_menu").transform.GetChild(n).GetComponent<ListController>();
	}

	[Fact]
	public void TheSaveKeepsEverythingThroughPlayerPrefs(){
		using(Play p = new Play()){
			p.Field();
			Data.sd.gold = 777;
			Data.sd.TownShop[3, 2] = 5;
			Data.sd.item[300] = 4;
			Data.SetFlag(8192 + 77);
			Data.PosX = 50;
			Data.save();
			// load builds a separate SaveData from PlayerPrefs, and after DeleteAll it returns
			// null.
			Data.SaveData sd = Data.load();
			Assert.NotSame(Data.sd, sd);
			Assert.Equal(777u, sd.gold);
			Assert.Equal(5, sd.TownShop[3, 2]);
			Assert.Equal(4, sd.item[300]);
			Assert.Equal(Data.sd.map_flag, sd.map_flag);
			Assert.Equal(50, sd.mapx);
			PlayerPrefs.DeleteAll();
			Assert.Null(Data.load());
		}
	}

	[Fact]
	public void BlocksBreakNearAHitAcrossAWeakPointAndAtRandom(){
		using(Play p = new Play()){
			BlockRoot enemy = IntoBattle(p);
			// Takes this enemy's active blocks once, so later asserts read the same array.
			BlockController[] blocks = Data.block.Where(b => b.block_root == enemy && b.gameObject.activeSelf).ToArray();
			BlockController weak = blocks.First(b => b.type == Block.TYPE.WAKEPOINT);
			Assert.Equal(weak.transform.position, enemy.TargetBreak());
			int start = enemy.block_num;
			BlockController flat = blocks.First(b => b.type == Block.TYPE.FLAT);
			// A circle of radius 0.01 around a flat block meets only that block; a second call
			// finds it no longer live and hits nothing.
			Assert.Equal(1, enemy.BlockBreak(flat.transform.position, 0.01f, 9));
			Assert.Equal(start - 1, enemy.block_num);
			Assert.Equal(0, enemy.BlockBreak(flat.transform.position, 0.01f, 9));//もう壊れている
			// A radius of 5 covers the whole body, so max stops the hits at 3.
			Assert.Equal(3, enemy.BlockBreak(enemy.transform.position, 5f, 3));
			int before = enemy.block_num;
			weak.HitBlock(1);//十字に壊れる
			// Hitting a weak point breaks its cross as well, so more than one block goes.
			Assert.True(enemy.block_num < before - 1);
			Assert.Equal(enemy.wake_num, blocks.Count(b => b.type == Block.TYPE.WAKEPOINT && b.step != Block.STEP.DEAD));
			before = enemy.block_num;
			// Here RandomBreak lowers block_num by exactly num.
			enemy.RandomBreak(4);
			Assert.Equal(before - 4, enemy.block_num);
			//重ねたブロックは一枚ずつはがれてから壊れる
			BlockController layered = blocks.First(b => b.type == Block.TYPE.FLAT && b.step != Block.STEP.DEAD);
			layered.type = Block.TYPE.DAMAGE_01;
			// A DAMAGE_01 block turns NORMAL on the first hit and HitBlock returns false; only the
			// second hit breaks it, leaving five below before.
			Assert.False(layered.HitBlock(1));
			Assert.Equal(Block.TYPE.NORMAL, layered.type);
			layered.HitBlock(1);
			Assert.Equal(before - 5, enemy.block_num);
		}
	}

	[Fact]
	public void AnEnemyDiesWithItsLastBlockAndTheLastOneWinsTheBattle(){
		using(Play p = new Play()){
			BlockRoot first = IntoBattle(p);
			int count = Data.nEnemyCount;
			Assert.True(count >= 2);
			// 500 exceeds the body, so every block breaks; one frame later Update calls Dead and
			// the destroyed object compares equal to null.
			first.RandomBreak(500);
			p.Do("wait 0.1");
			Assert.True(first == null);//消えた
			Assert.Equal(count - 1, Data.nEnemyCount);
			Assert.Equal(1u, Data.sd.break_num);
			Assert.Equal(STATE.BATTLE, Data.is_state);
			Assert.Contains("Enemy defeated!", p.Look);
			// Breaking the rest ends the battle, with no enemies left and EventRoot at step 1.
			for(int i = 1; i < Data.nEnemyCountMAX; i++){ Data.Enemy[i].RandomBreak(500); }
			p.Do("wait 0.1");
			Assert.Equal(0, Data.nEnemyCount);
			Assert.Equal(1, Data.eventroot.step);
			Assert.Contains("Victory!", p.Look);
		}
	}

	[Fact]
	public void DamageIsAtLeastOneThenInvincibleAndPowerModeBlocksIt(){
		using(Play p = new Play()){
			IntoBattle(p);
			PlayerController pc = Data.playercontroller;
			// Even zero damage costs 1 HP, after which the hero is invincible until muteki_time is
			// cleared.
			pc.damage(0);
			Assert.Equal(49, Data.sd.hp);
			pc.damage(5);//無敵の間
			Assert.Equal(49, Data.sd.hp);
			pc.muteki_time = 0;
			pc.PowUpTime = 3;
			// PowUpType 1 with time left blocks damage; type 2 does not, so the 5 is taken.
			pc.PowUpType = 1;
			pc.damage(5);
			Assert.Equal(49, Data.sd.hp);
			pc.PowUpType = 2;
			pc.damage(5);
			Assert.Equal(44, Data.sd.hp);
			//敵の攻撃の子は撃った敵のダメージ（最初の敵が倒れたあとも）
			Data.Enemy[0].RandomBreak(500);
			p.Do("wait 0.1");
			pc.muteki_time = 0;
			pc.PowUpTime = 0;
			Data.Enemy[1].DamageNum = 4;
			// A POINT2 shot owned by enemy 1 is moved onto the hero and deals that enemy's
			// DamageNum of 4, even though enemy 0 has fallen.
			Data.PlayEffectDot(EFF_MOVE.POINT2, 1, Vector3.zero, 0, 1);
			Data.Eff.First(e => e.gameObject.activeSelf && e.movetype == EFF_MOVE.POINT2).transform.position = pc.pos;
			p.Do("wait 1.5");
			Assert.Equal(40, Data.sd.hp);
			pc.muteki_time = 0;
			// At zero HP the hero retreats to (42,5) within four seconds.
			pc.damage(99);//倒れると撤退
			Assert.Equal(0, Data.sd.hp);
			p.Do("wait 4");
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal(42, Data.PosX);
		}
	}

	[Fact]
	public void EquipmentGrowsToEachLevelAndStopsAtItsLimit(){
		using(Play p = new Play()){
			p.Field();
			Data.sd.item[21] = 28;
			// Growth stops at the level boundary: 28 goes to 30, e0[0] reads 100 and item 105
			// becomes 5.
			Data.ui.UpdateEquip(4);
			Assert.Equal(30, Data.sd.item[21]);//レベルの区切りで止まる
			Assert.Equal(100, Data.e0[0]);
			Assert.Equal(2 + 2 + 1, Data.sd.item[105]);
			// From 88 growth reaches 90 and stays there until i_LB_WS is held; that item caps at
			// 2, after which growth goes on to 95.
			Data.sd.item[21] = 88;
			Data.ui.UpdateEquip(4);
			Assert.Equal(90, Data.sd.item[21]);
			Data.ui.UpdateEquip(4);//しっぽがないとここまで
			Assert.Equal(90, Data.sd.item[21]);
			Assert.Equal(101, Data.e0[0]);
			Data.GetItem(Data.i_LB_WS);
			Data.GetItem(Data.i_LB_WS);
			Data.GetItem(Data.i_LB_WS);
			Assert.Equal(2, Data.sd.item[Data.i_LB_WS]);//二つまで
			Data.ui.UpdateEquip(4);
			Assert.Equal(95, Data.sd.item[21]);
			//能力のカードは99まで、そのあとは上級になる
			Data.sd.item[Data.i_STR1] = 99;
			int str = Data.sd.str;
			Data.GetItem(Data.i_STR1);
			Assert.Equal(1, Data.sd.item[Data.i_STR1]);
			Assert.Equal(1, Data.sd.etc[10]);
			Assert.Equal(str + 3, Data.sd.str);
		}
	}

	[Fact]
	public void TheMapLaysTheEventsAndTakesAwayWhatIsUsedUp(){
		using(Play p = new Play()){
			p.Field();
			TMXLoader map = Data.mapdata;
			// These are chip values read straight from the loaded layers before anything has been
			// used.
			Assert.Equal(20, map.layer.Get(0, 0));//まわりは壁
			Assert.Equal(388, map.layer2.Get(46, 3));
			Assert.Equal(419, map.layer2.Get(45, 3));
			Assert.Equal(354, map.layer2.Get(42, 6));
			Assert.Equal(448, map.layer2_old.Get(42, 6));
			Assert.Equal(353, map.layer2.Get(47, 4));
			Assert.Equal(322, map.layer2.Get(48, 1));
			Assert.Equal(391, map.layer2.Get(50, 2));
			Assert.Equal(385, map.layer2.Get(52, 5));
			p.Do("swipe down", "swipe left");
			// Opening the chest at (45,3) clears its chip, and SetMapChipSUB keeps it cleared.
			Assert.Equal(0, map.layer2.Get(45, 3));//開けた宝箱
			Data.SetFlag(8192 + 100);
			Data.eventroot.SetMapChipSUB();
			Assert.Equal(0, map.layer2.Get(45, 3));
			// Setting flag 8192+100 replaces the chip at (42,6) with its layer2_old value.
			Assert.Equal(448, map.layer2.Get(42, 6));//封印がとけた
		}
	}

	[Fact]
	public void MusicFadesIntoTheNextGoesOnWhenTheSameAndMutes(){
		using(Play p = new Play()){
			p.Field();
			Assert.Equal("field", Sound.nowBgm);
			// Asking for the song already playing changes nothing. A 1 s fade still plays field
			// after 0.5 s and battle01 after 1.5 s, and a fade to "0" ends in silence.
			Sound.StopBgm_Fade(1.0f, "field");
			Assert.Equal("field", Sound.nowBgm);
			Sound.StopBgm_Fade(1.0f, "battle01");
			p.Do("wait 0.5");
			Assert.Equal("field", Sound.nowBgm);
			p.Do("wait 1");
			Assert.Equal("battle01", Sound.nowBgm);
			Sound.StopBgm_Fade(0.5f, "0");
			p.Do("wait 1");
			Assert.Equal("0", Sound.nowBgm);
		}
	}

	[Fact]
	public void TheCardRewardIsTheEnemysCardThreeTimesOrTheItemItDrops(){
		using(Play p = new Play()){
			p.Field();
			//勝利のあとのカード（EventRootの8番）
			for(int i = 1; i <= 4; i++){
				// With nEnemyLast 3 and step 8, each reward adds one copy of card item 255, up to
				// three copies.
				Data.nEnemyLast = 3;
				Data.eventroot.step = 8;
				p.Do("wait 4");
				Assert.Equal(System.Math.Min(i, 3), Data.sd.item[255]);
				if(i == 1){ Assert.Contains("You got a monster card! (1/3)", p.Look); }
				p.Taps();
				Assert.Equal(STATE.FIELD, Data.is_state);
			}
			p.Do("press sub_menu_base", "press cards_button", "press Right_button");
			Assert.Contains("item 2: Rat card", p.Look);//ネズミのカード
			p.Do("press sub_menu_base");
			for(int n = 1; n < Data.en.Length; n++){//どのカードも落とした敵の名前
				// Each card is item 252+n for n below 140 and 373+(n-140) from there on, and is
				// named after its enemy.
				if(Data.en[n].NAME != null){ Assert.StartsWith(Data.en[n].NAME + " card==", Data.csv_item[n < 140 ? 252 + n : 373 + n - 140].NAME); }
			}
			// An enemy with a drop item gives that item and no card.
			int drop = System.Array.FindIndex(Data.en, e => e.BMP != 0);
			Data.nEnemyLast = drop;
			Data.eventroot.step = 8;
			p.Do("wait 1");
			Assert.Equal(1, Data.sd.item[Data.en[drop].BMP]);
			Assert.Equal(0, Data.sd.item[252 + drop]);
		}
	}
}
