/*
 * Checks the equipment, card and log menus opened from the field, driving them with press, item
 * and list commands and reading the listed rows back from Look.
 */
using UnityEngine;
using Xunit;

public class MenuTests {
	[Fact]
	public void TheEquipmentMenuShowsTheGearEquipsAnotherAndTheStatus(){
		using(Play p = new Play()){
			p.Field();
			Data.sd.gold = 1000;
			// Buys list row 0 in the shop to the right, then closes the shop.
			p.Do("swipe right", "press shop_button", "list 0", "press shop_button");
			p.Do("press sword_button");
			Assert.Contains("item 0: Traveler's Sword x2", p.Look);
			Assert.Contains("item 4: Copper Sword x1", p.Look);
			Assert.Contains("item 8: Bronze Sword x0 (locked)", p.Look);
			Assert.Contains("status_message: HP :50/50", p.Look);
			// Row 8 is locked, so the equipped sword stays 21.
			p.Do("item 8");//持っていない
			Assert.Equal(21, Data.sd.equip[0]);
			p.Do("item 4");
			Assert.Equal(22, Data.sd.equip[0]);
			Assert.Equal(2, Data.sd.item[22]);//使った
			Assert.Contains("STR:10(10)", p.Look);
			// Pressing the sword button again closes the menu and keeps the new sword.
			p.Do("press sword_button");
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal(22, Data.sd.equip[0]);
		}
	}

	[Fact]
	public void TheCardMenuTurnsPagesAndAChosenSoulFiresWithTheSkill(){
		using(Play p = new Play()){
			p.Field();
			Data.sd.item[253] = 10;//十枚そろったモンスターカード
			Data.sd.item[293] = 10;
			p.Do("press sub_menu_base", "press sub_menu_item");
			Assert.Contains("item 4: Snow Ribbon", p.Look);
			Assert.DoesNotContain("item 44: Life Card", p.Look);
			p.Do("press sub_menu_base", "press cards_button");
			Assert.Contains("item 0: ", p.Look);
			p.Do("press Right_button");
			Assert.Contains("Monster cards - page 1", p.Look);
			// Choosing a card stores its item number in etc_int[2]; the same row on the next page
			// is 40 numbers further on, 253 and then 293.
			p.Do("item 0");
			Assert.Equal(253, Data.sd.etc_int[2]);
			p.Do("press Right_button");
			Assert.Contains("page 2", p.Look);
			p.Do("item 0");//同じ場所の別のカード
			Assert.Equal(293, Data.sd.etc_int[2]);
			p.Do("press Left_button", "press Left_button");
			Assert.Contains("Cards and charms", p.Look);
			p.Do("press sub_menu_base");
			//戦いでスキルを使うとソウルも撃つ
			p.Walk("left", 4);
			p.Walk("down", 3);
			p.Do("swipe left", "tap");
			Assert.True(Data.playercontroller.skill_time2 > 0);
		}
	}

	[Fact]
	public void TheLogsListTheTalkAndTheSignboardsSeen(){
		using(Play p = new Play()){
			p.Field();
			Data.ResetFlag(46 + 3 * 64);//看板をまだ見ていない
			p.Do("press sub_menu_base", "press sign_log_button");
			// With that flag cleared the sign log has no rows, so the button only closes the menu.
			Assert.Equal(STATE.FIELD, Data.is_state);//空なら閉じる
			Data.SetFlag(46 + 3 * 64);
			p.Do("press sub_menu_base", "press sign_log_button");
			Assert.Contains("list 0: Willet", p.Look);
			p.Do("press sub_menu_base", "press talk_log_button");
			Assert.Contains("list 0: Guide | How to play", p.Look);
			// Picking a talk log row shows its text again.
			p.Do("list 0");
			Assert.Contains("Swipe to walk. Step into a dungeon to fight.", p.Look);
		}
	}
}
