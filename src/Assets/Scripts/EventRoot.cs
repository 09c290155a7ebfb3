/*
 * Runs a frame-driven step machine for battle start, battle results, equipment level-ups, item
 * drops, the return to the field, and scripted event playback, and dispatches map tiles to rows of
 * the event table Data.csv_ev. CheckEvent reads the tile under the player from layer2 and picks a
 * row; GoEvent or DirectEvent then sets up that row and writes step. Update then accumulates wait
 * each frame and moves to the next step once the step's threshold passes. Update, GoEvent,
 * NextEvent and CheckVictory all share step, step2, wait, wait_max, evno, battle_num and
 * battle_num_max, so these must be set together. Flag indices x+y*64 and x+y*64+4096 mark tiles,
 * and indices 8192 and up mark event rows. SetMapChipSUB rebuilds layer2 from layer2_old using the
 * saved random seed.
 */
using System;
using UnityEngine;

public class EventRoot : MonoBehaviour {
	/////////////////////////////////////////////////////
	// ●背景画像
	public GameObject Battle_BackBmp;
	/// <summary>
	/// Cached from Battle_BackBmp in Awake; GoEvent swaps its sprite for the battle background
	/// chosen from the tile.
	/// </summary>
	public SpriteRenderer mySpriteRenderer;
	/////////////////////////////////////////////////////
	// ●参照用イベント番号
	private int evno;
	/////////////////////////////////////////////////////
	// ●ウェイト
	private float wait;
	/////////////////////////////////////////////////////
	// ●ウェイト最大値
	private float wait_max;
	/////////////////////////////////////////////////////
	// ●演出速度
	private float direct_speed;
	/////////////////////////////////////////////////////
	// ●ステップ
	public int step;
	/////////////////////////////////////////////////////
	// ●ステップ2
	private int step2;
	/////////////////////////////////////////////////////
	// ●バトル回数
	public int battle_num;
	/// <summary>
	/// 0 means a single encounter and 99 means endless-dungeon mode. -1 is set by the equipment
	/// service so no drop follows. Other positive values are the length of a battle chain.
	/// </summary>
	public int battle_num_max;
	/// <summary>
	/// Row of Data.sd.TownTalk that holds the endless-dungeon best count; it also offsets which
	/// battle MugenBattle picks.
	/// </summary>
	public int mugen_town_no;
	/// <summary>
	/// Cleared when an event starts; set true once a message that can be advanced is on screen.
	/// </summary>
	public bool next_ok;
	/// <summary>
	/// 0 for no story, 1 after the first story row with a BGM change (event_num is incremented), 2
	/// for talk events and restarts; NextEvent saves for 1 and 2 but shows the save message only
	/// for 1.
	/// </summary>
	public byte is_story;
	/// <summary>
	/// GoEvent sets 1 for ZOOM 60 or 70, 2 when the area's flag 8192+X_CHIP+100 is set, and 0
	/// otherwise.
	/// </summary>
	public byte is_Boss;
	/// <summary>
	/// CheckEvent sets 1 when an endless tile wraps past area 24; GoEvent sets 24 for ZOOM 70,
	/// which keeps the BGM on in CheckVictory.
	/// </summary>
	public byte world_lv;
	/////////////////////////////////////////////////////
	void Awake () {
		// ●ビットマップ
		mySpriteRenderer = Battle_BackBmp.GetComponent<SpriteRenderer>();
		/////////////////////////////////////////////////////
		// ●バトル回数
		battle_num_max = 0;
		/////////////////////////////////////////////////////
		// ●画面白飛び・初期
		iTween.ColorTo(Battle_BackBmp, Color.clear, 0);
	}
	/////////////////////////////////////////////////////
	// ●イベント
	void Update ()
	{
		// Step 0 is idle, so Update neither advances anything nor adds to wait.
		if (step != 0){
			switch(step){
			//==================================================
			// ●バトル終了・普通
			case 1:
				// Blocks advancing the message until step2 reaches 2 and the reward text is shown.
				if(step2 == 0){
					next_ok = false;
				}
				// After 2 s, endless mode starts another battle while battle_num is 250 or less
				// and records the best count. A chain with battles left calls CheckEvent to fight
				// the next one. Both paths return, so the results code below runs only when the
				// run or chain is finished.
				if(wait > 2.0f && step2 == 0){
					// ●無限ダンジョン
					if(battle_num_max == 99){
						// バトル勝利
						if(battle_num <= 250){
							// ベスト回数
							if(Data.sd.TownTalk[mugen_town_no, 0] < battle_num){
								// The best count is stored as a byte; the limit of 250 on
								// battle_num keeps it in range.
								Data.sd.TownTalk[mugen_town_no, 0] = (byte)battle_num;
							}
							// バトル開始
							MugenBattle(mugen_town_no*2+battle_num+UnityEngine.Random.Range(0,3));
							// 雰囲気
							Data.sol.intensity = -0.5f;
							return;
						}
					}
					else if(battle_num_max > battle_num){
						// 次のイベントチェック
						CheckEvent();
						// 雰囲気
						Data.sol.intensity = -0.5f;
						return;
					}
					// Resets wait so that the reward block below runs 1.5 s after the clear
					// effect.
					wait = 0;
					step2 = 1;
					Sound.PlayBgm("field");
					//バナー・OFF
					Data.Banner = 1;
					Data.ui.SetUnderMessage_off();
					Sound.PlaySe("clier");
					Data.effectroot.PlayEff_Clear();
				}
				// Applies the move-heal items, then builds a star line for the three bonus
				// conditions.
				if(wait > 1.5f && step2 == 1){
					// ●アイテム効果
					if(Data.sd.item[Data.i_MOVE_HP] > 0){Data.AddHp(Data.sd.item[Data.i_MOVE_HP]);}
					if(Data.sd.item[Data.i_MOVE_MP] > 0){Data.AddMp(Data.sd.item[Data.i_MOVE_MP]);}

					// ●ゴールド獲得
					string mess = string.Empty;
					// ダメージ
					if (Data.Bonus_DamageCount == 0) {mess += "Miss★     ";}
					else {mess += "Damage☆     ";}
					// タイム
					if (Data.Bonus_BattleTime < (20.0f + 20.0f * battle_num_max)) {mess += "Time★     ";}
					else {mess += "Time☆     ";}
					// スキル
					if(Data.Bonus_UseSkill != 0){mess += "Skill★\n";}
					else {mess += "Skill☆\n";}

					// Gold is multiplied only when at least one bonus was earned.
					if (Data.Bonus_DamageCount == 0 || Data.Bonus_UseSkill != 0 || Data.Bonus_BattleTime < (20.0f + 20.0f * battle_num_max)) {
						// ボーナス計算
						int rate = 1;
						if (Data.Bonus_DamageCount == 0) {rate*=2;}
						if (Data.Bonus_BattleTime < (20.0f + 20.0f * battle_num_max)) {rate*=2;}
						if (Data.Bonus_UseSkill != 0) {rate*=2;}
						// The rate starts at 1, doubles per bonus, then halves: one bonus gives 1,
						// two give 2, three give 4. Gold is scaled by (10+rate)/10, so 250 gold
						// with all three bonuses becomes 350 and shows "(×1.4)".
						rate/=2;
						Data.getgold = (Data.getgold * (10+rate)) / 10;
						mess += Data.getgold + Data.txt[21];
						mess += " (×1."+rate+") ";
				  	} else {
						mess += Data.getgold + Data.txt[22];
					}
					Data.sd.gold += (uint)Data.getgold;
					Data.ui.SetCoin();

					next_ok = true;
					Data.playercontroller.time = 0.5f;
					Data.ui.SetMessage(mess,143);
					// step2 = 2 stops both blocks from running again; step stays 1 until NextEvent
					// moves it on.
					Data.is_state = STATE.EVENT_1;

					evno = 0;
					step2 = 2;
				}
				break;
			//==================================================
			// ●装備効果
			case 2:
				// After 0.5 s, passes 4+2*battle_num_max to UpdateEquip (4 for a single battle, 10
				// for a three-battle chain); endless mode skips this.
				if(wait > 0.5f && step2 == 0){
					if(battle_num_max != 99){
						Data.ui.UpdateEquip((byte)(4+battle_num_max*2));
					}
					wait = 0;
					next_ok = true;
					Data.playercontroller.time = 0.5f;
					string mess = string.Empty;
					// Slots whose e0 value is 100 or less are named and joined with separators;
					// when none qualify, txt[24] is shown instead.
					if (Data.e0[0] <= 100 || Data.e0[1] <= 100 || Data.e0[2] <= 100) {
						if (Data.e0[0] <= 100) {mess += Data.csv_item[Data.sd.equip[0]].NAME;}
						if (Data.e0[0] <= 100 && Data.e0[1] <= 100) {mess += "：";}
						if (Data.e0[1] <= 100) {mess += Data.csv_item[Data.sd.equip[1]].NAME;}
						if (Data.e0[1] <= 100 && Data.e0[2] <= 100) {mess += "：";}
						if (Data.e0[2] <= 100) {mess += Data.csv_item[Data.sd.equip[2]].NAME;}
						mess += Data.txt[23];
						Sound.PlaySe("item_get");
					}
					else{mess = Data.txt[24];}
					Data.ui.SetMessage(mess,999);
					Data.is_state = STATE.EVENT_1;

					evno = 0;
					step2 = 1;

					// ダンジョンボス撃破数
					if(is_Boss == 1){
						Data.sd.dungeon_num++;
					}
				}
				break;
			//==================================================
			// ●装備レベルアップチェック・武器
			case 3:
			case 4:
			case 5:
				// Steps 3–5 check equipment slots 0–2 (step-3). Step 3 runs after 0.5 s. Steps 4
				// and 5 run after 1 s while a message is up, or at once when none is.
				if((Data.ui.GetMessActive() && wait > 1.0f) || (!Data.ui.GetMessActive() && step != 3) || (step == 3  && wait > 0.5f)){
					if(step2 == 0){
						// ●レベルアップ
						if(Data.e0[step-3] == 100){
							// ●装備の番号を得る
							byte num = Data.sd.equip[step-3];
							// ●LvUP合計回数
							Data.sd.lvup_num++;
							// ●装備表示を更新
							Data.ui.SetEquip();
							// ●レベルアップメッセージ
							string num_mess = Data.csv_item[num].NAME;
							// The slot's item count is compared with each EQ_EXP2 threshold to
							// pick the suffix for the reached level.
							if(Data.EQ_EXP2[0] == Data.sd.item[num]){num_mess += Data.txt[25];}
							if(Data.EQ_EXP2[1] == Data.sd.item[num]){num_mess += Data.txt[26];}
							if(Data.EQ_EXP2[2] == Data.sd.item[num]){num_mess += Data.txt[27];}
							if(Data.EQ_EXP2[3] == Data.sd.item[num]){num_mess += Data.txt[28];}
							// Item TYPE below 10 chooses txt[29]; any other type chooses txt[30].
							if(Data.csv_item[num].TYPE < 10){
								num_mess += Data.txt[29];
							}
							else{
								num_mess += Data.txt[30];
							}

							next_ok = true;
							Data.playercontroller.time = 0.5f;
							Data.ui.SetMessage(num_mess,num);
							Data.is_state = STATE.EVENT_1;

							evno = 0;

							// ●レベルアップ
							Data.playercontroller.LvUp(num);

							// Waits here; NextEvent zeroes the slot's bar and moves to the next
							// step.
							step2 = 1;
						}
						// ●レベルアップしていない
						else{
							// No level-up, so the step moves to the next slot on this frame.
							step2 = 0;
							wait = 0;
							step++;

							// ☆ ●連戦？
							if(step == 6 && battle_num_max != -1){
								// ●ボスの連戦
								if(battle_num_max != 0){
									step = 8;
									// A chained battle consumes its map tile once it is won.
									Data.mapdata.update_chip_this(Data.PosX, Data.PosY);
								}
								else if (Data.nEnemyLast == 20 || Data.nEnemyLast == 40) {
									step = 8;
								}
								else if(is_Boss != 1 && UnityEngine.Random.Range(0,1000) < (250+Data.sd.item[Data.i_UP_SOUL]*40)){
									step = 8;
								}
							}
						}
					}
				}
				break;
			//==================================================
			// ●オールオーバー（クリア）
			case 6:
				// After 1 s, returns to the field: the player and camera tween back, the
				// background fades, and the battle counters reset. Step 7 then finishes the
				// transition.
				if(wait > 1.0f){
					wait = 0;
					step = 7;
					step2 = 0;

					Data.player.transform.eulerAngles = new Vector3(20,0,0);
					iTween.MoveTo(Data.player, iTween.Hash("x",Data.PosX*16, "y",Data.PosY*-16, "z",0, "time", 1.5f, "easetype", iTween.EaseType.easeInOutQuad));
					iTween.ScaleTo(Data.player, iTween.Hash("x",6f, "y",6f, "z",6f, "time",1.5f, "easetype", iTween.EaseType.easeInOutQuad));
					// Adds 720° to the saved rotation, so the player spins two full turns.
					iTween.RotateTo(Data.player, iTween.Hash("z",Data.sd.player_rot+720f, "time",1f));
					Data.DelAllEffect();
					Data.nEnemyCountMAX = 0;
					// 連続バトル
					battle_num = 0;
					mugen_town_no = 0;

					Data.playercontroller.time = 1.6f;
					Data.playercontroller.ResetCombo();
					Vector3 player_pos = new Vector3(Data.PosX*16,Data.PosY*-16,0);
					iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x",player_pos.x, "y",player_pos.y + Data.DEF_CAM_Y, "z",Data.DEF_CAM_Z, "time", 1.5f, "easetype", iTween.EaseType.easeInOutQuad));
					Data.map.SetActive(true);
					iTween.ColorTo(Battle_BackBmp, Color.clear, 1.5f);
					Data.PlayEffectRnd(EFF_MOVE.ENCOUNT_END, 0, Vector3.zero, 0f, 50.0f, Vector3.zero, 360f, 0f);
					Data.PlayEffectRnd(EFF_MOVE.ENCOUNT_END, 0, Vector3.zero, 0f, 40.0f, Vector3.zero, 360f, 0f);

					Data.ui.SetArrowImage(3);

					// ●店・ロードチェック
					CheckTown();

					// ●たどった所
					if(Data.GetFlag(Data.PosX + (Data.PosY*64)) == 0){
						Data.sd.move_num ++;
						Data.SetFlag(Data.PosX + (Data.PosY*64));
					}
					Data.SetFlag(Data.PosX + (Data.PosY*64) + 4096);

					// Chain and endless battles turn their tile into plain ground; single battles
					// (0) and the equipment service (-1) leave it.
					if(battle_num_max != 0 && battle_num_max != -1){
						// ●地面に変える
						Data.mapdata.update_chip_this(Data.PosX, Data.PosY);
					}

					battle_num_max = 0;

					//広告（間隔用）
					Data.AttackTime = 0;
					Data.AttackNum = 0;

					// 【広告表示】
					Data.Banner = 1;
					Data.ui.SetUnderMessage_off();

					// DateTime ticks divided by 10,000,000 give seconds, so a bonus is offered
					// after 30 moves once more than 240 s have passed since sub_time.
					if(Data.sd.move_num >= 30 && Data.is_bonus != 1 && Data.Interstitial != -1){
						if( ((DateTime.Now.Ticks - Data.sd.sub_time) / 10000000) > 240){
							Data.is_bonus = 2;
							CheckTown();
						}
					}
					Data.sd.time = DateTime.Now.Ticks;
					Data.update ++;
					Data.is_state = STATE.BATTLE_START;

					Data.save();
				}
				break;
			case 7:
				// After 1.6 s, returns to the field and hides the background. After the fifth
				// dungeon boss, event 22 plays once, guarded by flag 8396.
				if(wait >1.6f){
					wait = 0;
					step = 0;
					step2 = 0;
					Data.is_state = STATE.FIELD;
					Battle_BackBmp.SetActive(false);
					if (is_Boss == 1 && Data.sd.dungeon_num > 4 && Data.nEnemyLast != 0) {
						if (Data.GetFlag(8396) == 0) {
							Data.eventroot.DirectEvent(22);
							Data.SetFlag(8396);
							Data.save();
						}
					}
					// Cleared last, because the event check above reads it.
					Data.nEnemyLast = 0;
				}
				break;
			//==================================================
			// ●撤退→アイテムゲット
			case 8:
				// The drop id is nEnemyLast+252 below enemy 140 and 373+(n-140) from 140 on: enemy
				// 10 gives 262, enemy 145 gives 378. Chains and enemies 20/40 get a random stat
				// item instead, and other enemies drop their BMP item if the player owns none.
				if(wait > 0.5f && step2 == 0){
					step2 = 1;

					// ●アイテム・ID取得
					int getitem = Data.nEnemyLast + 252;
					if (Data.nEnemyLast >= 140) {
						getitem = (373 + (Data.nEnemyLast - 140));
					}
					if(battle_num_max != 0 || Data.nEnemyLast == 20 || Data.nEnemyLast == 40){
						int rnda = UnityEngine.Random.Range(0, 4);
						if (rnda == 0) {getitem = Data.i_HP2;}
						else if (rnda == 1) {getitem = Data.i_MP2;}
						else if (rnda == 2) {getitem = Data.i_STR2;}
						else if (rnda == 3) {getitem = Data.i_DEF2;}
					} else if (Data.en[Data.nEnemyLast].BMP != 0 && Data.sd.item[Data.en[Data.nEnemyLast].BMP] == 0) {
						getitem = Data.en[Data.nEnemyLast].BMP;
					}

					// For ids 253 and up, a count whose last digit is already 3 or more skips the
					// drop and goes straight to step 6.
					if (getitem >= 253 && Data.sd.item[getitem]%10 >= 3)
					{
						step = 6;step2 = 0;
						wait = 0;
					}
					else
					{
						Data.GetItem(getitem);
						//メッセージ
						if (getitem < 253) {Data.ui.SetMessage(Data.ItemGetMess(getitem),getitem);}
						else if (Data.sd.item[getitem]%10 == 1) {Data.ui.SetMessage(Data.txt[31],getitem);}
						else if (Data.sd.item[getitem]%10 == 2) {Data.ui.SetMessage(Data.txt[32],getitem);}
						else if (Data.sd.item[getitem]%10 == 3) {Data.ui.SetMessage(Data.txt[33],getitem);}
						else {Data.ui.SetMessage(Data.txt[34],getitem);}
						Data.is_state = STATE.EVENT_1;
						Data.mapdata.update_chip_this(Data.PosX, Data.PosY);
						next_ok = true;
						Data.playercontroller.time = 0.5f;

						evno = 0;
					}
				}
				break;
			//==================================================
			// ●バトル開始
			case 10:
				// After 1.3 s the battle starts: the map is hidden and a hint is shown for the
				// battle mode; the first-battle guide appears only while nGuideNum is below 3.
				if(wait > 1.3f){
					wait = 0;
					step = 0;
					Data.map.SetActive(false);
					Data.ui.SetArrowImage(7);
					Data.is_state = STATE.BATTLE;
					if(battle_num_max == 0){
						if(Data.nGuideNum < 3){
							Data.ui.SetUnderMessage(Data.txt[35]);
							Data.ui.SetUnderMessage(Data.txt[36]);
							Data.nGuideNum ++;
						}
					}
					else if(battle_num_max == 1){
						Data.ui.SetUnderMessage(Data.txt[37]);
					}
					else if(battle_num_max > 1){
						if(battle_num_max == 99){
							// The label uses txt[162 + row%5] plus a tier of row/5+1: row 7 shows
							// txt[164] and tier 2, then the current count and the best.
							Data.ui.SetUnderMessage(Data.txt[162 + Data.eventroot.mugen_town_no % 5] + (Data.eventroot.mugen_town_no/5+1) + " ： " + battle_num + " (Best " + Data.sd.TownTalk[mugen_town_no, 0] + ")");
						}
						else{
							Data.ui.SetUnderMessage(Data.txt[38] + battle_num + "/" + battle_num_max);
						}
					}
					if(Data.sd.sp_skill >= 10000){Data.ui.TownOpen();}
					// Flag 8394 (toggled in case 58) or a time scale of 10 or more tints every
					// enemy and calls RandomBreak(1500) on it.
					if(Data.GetFlag(8394) == 1 || Time.timeScale >= 10f){
						for(int i=0;i<Data.nEnemyCountMAX;i++){
							if(Data.Enemy[i] != null){
								Data.Enemy[i].mySpriteRenderer.material.color = new Color(10f,10f,10f,0.75f);
								Data.Enemy[i].RandomBreak(1500);
							}
						}
					}
					// Raises HP to at least 1 before the fight.
					if(Data.sd.hp <= 0){Data.AddHp(1);}
				}
				break;
			case 11:
				// Runs on the first frame it is set, with no wait. Tile (47,61) sets items 21–184
				// to 2; elsewhere the equipment service is charged.
				int getsilver;
				if (Data.PosX == 47 && Data.PosY == 61) {
					for(int i = 21; i <= 184; i ++){
						Data.sd.item[i] = 2;
					}
					Data.ui.SetMessage(Data.txt[39],-1);
					Data.ui.SetEquip();
					Data.ui.UpdateEquip(0);
				}
				else {
					// ●金額取得
					getsilver = GoldRate_EQ()*10;
					// ●指輪の分引く
					if(Data.sd.item[Data.i_INF_SHOP2] > 0){
						// Each INF_SHOP2 item takes 2% off the price, down to 30%: 3 items charge
						// 94%.
						int bairitsu = 100 - (Data.sd.item[Data.i_INF_SHOP2]*2);
						if(bairitsu <= 30) {bairitsu = 30;}
						getsilver = (getsilver * bairitsu)/100;
					}

					// ●のこり金を計算
					Data.sd.gold -= (uint)getsilver;
					// ●金額表示を更新（引く）
					Data.ui.SetCoin();
					// ●メッセージ表示
					Data.ui.SetMessage(Data.txt[40],-1);
					Data.ui.UpdateEquip(12);
				}

				// -1 runs the slot checks from step 3, then goes to step 6 without a drop.
				battle_num_max = -1;
				step = 3;
				step2 = 0;
				wait = 0;
				break;
			// ●イベント・演出・ここから暗くなる
			case 20:
				// Darkens at direct_speed per second down to -2. On reaching it, sets wait to
				// wait_max so the block at the end of Update advances.
				if(Data.sol.intensity > -2.0f){
					Data.sol.intensity -= Time.deltaTime*direct_speed;
				}
				else{
					wait = wait_max;
					Data.sol.intensity = -2.0f;
				}
				break;
			// ●イベント・演出・ここから明るくなる
			case 21:
				// Brightens back toward 0 in the same way.
				if(Data.sol.intensity <0.0f){
					Data.sol.intensity += Time.deltaTime*direct_speed;
				}
				else{
					wait = wait_max;
					Data.sol.intensity = 0.0f;
				}
				break;
			// ●イベント・演出・セピア
			case 22:
				// SUB 1 raises intensity to 1; any other SUB raises it to 2.
				if(Data.csv_ev[evno].SUB == 1){
					if(Data.sol.intensity <1.0f){
						Data.sol.intensity += Time.deltaTime*direct_speed;
					}
					else{
						wait = wait_max;
						Data.sol.intensity = 1.0f;
					}
				}
				else{
					if(Data.sol.intensity <2.0f){
						Data.sol.intensity += Time.deltaTime*direct_speed;
					}
					else{
						wait = wait_max;
						Data.sol.intensity = 2.0f;
					}
				}
				break;
			// ●イベント・演出・強烈なモノクロOUT
			case 23:
				// Lowers intensity to 0, then finishes like the other fades.
				if(Data.sol.intensity > 0){
					Data.sol.intensity -= Time.deltaTime*direct_speed;
				}
				else{
					wait = wait_max;
					Data.sol.intensity = 0;
				}
				break;
			// ●会話イベント・ここで止める
			case 24:
				// The decrement cancels the increment at the end of Update, so the message is held
				// while blockLoad is below 165 or ZOOM is 99; otherwise wait grows to wait_max.
				if(Data.blockLoad < 165 || Data.csv_ev[evno].ZOOM == 99){wait -= Time.deltaTime;}
				break;
			// ●会話イベント・音を鳴らす
			case 25:
				// The row text without its last character is the sound name; step2 keeps it from
				// replaying each frame.
				if(step2 == 0){step2++;Sound.PlaySe(Data.csv_ev[evno].mess.Substring(0,Data.csv_ev[evno].mess.Length-1));}
				break;
			// ●会話イベント・BGMを止める
			case 26:
				if(step2 == 0){
					step2++;
					// NO 100 fades the music out over 2 s to "0"; other rows fade over 1 s to the
					// named track.
					if (Data.csv_ev[evno].NO==100) {
						Sound.StopBgm_Fade(2.0f,"0");
					}else{
						Sound.StopBgm_Fade(1.0f,Data.csv_ev[evno].mess.Substring(0,Data.csv_ev[evno].mess.Length-1));
					}
				}
				break;
			// ●絵を揺らす
			case 27:
				// Shakes only on the first frame, while wait is still exactly 0.
				if(wait == 0){
					iTween.ShakePosition(Camera.main.gameObject,iTween.Hash("y",0.5f,"time",0.05f));
				}
				break;
			// ●画像切り替え
			case 28:
				if(step2 == 0){
					step2++;Data.ui.SetEventGraphic(Data.csv_ev[evno].mess.Substring(0,Data.csv_ev[evno].mess.Length-1));
				}
				break;
			//==================================================
			// ●撤退
			case 30:
				// A retreat moves the player back to the previous tile, except in endless mode.
				// Enemies fade and are destroyed after 1 s.
				if(battle_num_max != 99){
					Data.PosX = Data.PosX_old;
					Data.PosY = Data.PosY_old;
				}
				Data.is_state = STATE.EVENT_1;
				for(int i=0;i<Data.nEnemyCountMAX;i++){
					if(Data.Enemy[i] != null){
						Data.Enemy[i].DeadBlock();
						iTween.ColorTo(Data.Enemy[i].gameObject,Color.clear, 1);
						iTween.ColorTo(Data.Enemy[i].myShadow,Color.clear, 1);
						Destroy(Data.Enemy[i].gameObject,1);
						Destroy(Data.Enemy[i].myShadow,1);
					}
				}
				if(battle_num_max == 99){
					Data.AddHp(9999);
					Data.AddMp(9999);
					Data.sd.etc_int[3] = 0;
					// Sums the best counts of all 60 rows into etc_int[3], which the share text
					// shows.
					for(int i=0;i<60;i++) {Data.sd.etc_int[3] += Data.sd.TownTalk[i, 0];}
					// battle_num was incremented when the last battle started, so battle_num-1 is
					// the number cleared; if it equals the stored best, the best is marked with a
					// star.
					if(battle_num - 1 == Data.sd.TownTalk[mugen_town_no, 0]){
						Data.ui.SetMessage(Data.txt[162 + mugen_town_no % 5] + (mugen_town_no/5+1) + Data.txt[168] + "：" + Data.sd.TownTalk[mugen_town_no, 0] + " ★best" + Data.txt[169] + "：" + Data.sd.etc_int[3],-4);
					}
					else{
						Data.ui.SetMessage(Data.txt[162 + mugen_town_no % 5] + (mugen_town_no/5+1) + Data.txt[168] + "：" + (battle_num- 1) + " (best " + Data.sd.TownTalk[mugen_town_no, 0] + ")" + Data.txt[169] + "：" + Data.sd.etc_int[3],-4);
					}
				}
				Data.nEnemyLast = 0;
				Data.nEnemyCountMAX = 0;
				battle_num_max = 0;
				mugen_town_no = 0;
				wait = 0;
				// Step 6 handles the tween back to the field.
				step = 6;
				break;
			//==================================================
			// ●回復
			case 31:
					// The inn price is GoldRate*10, less 2% per INF_SHOP1 item capped at 35 items
					// (at most 70% off).
					int serve_gold = GoldRate()*10;
					if(Data.sd.item[Data.i_INF_SHOP1] > 0){
						int serve_num = Data.sd.item[Data.i_INF_SHOP1];
						if(serve_num > 35) {serve_num = 35;}
						serve_gold = (serve_gold * (100 - (serve_num*2)))/100;
					}
					Data.sd.gold -= (uint)serve_gold;
					Data.AddHp(9999);
					Data.AddMp(9999);
					Data.AddSp(99999);
					Data.ui.SetCoin();
					Data.ui.SetHpBar(0);
					Data.ui.SetGem();
					Data.ui.SetMessage(Data.txt[41],-1);
					// Stores the new seed in the save before SetMapChipSUB, so later rebuilds
					// reproduce the new layout.
					UnityEngine.Random.seed = Data.sd.randam_seed = Environment.TickCount;
					SetMapChipSUB();
				break;
			//==================================================
			// ●結界解除
			case 32:
				int getNo = 0;
				// The area number is the original tile minus 448. Every visited tile in that area
				// that isn't 389 has its +4096 flag cleared, so SetMapChipSUB can place spots
				// there again.
				int topen = Data.mapdata.layer2_old.Get(Data.PosX,Data.PosY) - 448;
				for(int i=0;i<4096;i++){
					getNo = Data.mapdata.layer2_old.Get(i%64,i/64)-448;
					if(getNo == topen && Data.GetFlag(i) == 1 && Data.mapdata.layer2.Get(i%64,i/64) != 389){
						Data.ResetFlag(4096+i);
					}
				}
				// 結界チェック用
				Data.SetFlag(8192+topen+100);
				// 秘宝（結界の数）
				Data.sd.crystal_num ++;

				Sound.PlaySe("clier");
				UnityEngine.Random.seed = Data.sd.randam_seed = Environment.TickCount;
				SetMapChipSUB();
				Data.ui.SetMessage(Data.txt[42],-1);
				break;
			//==================================================
			// ●やめとく
			case 33:
				Data.is_state = STATE.EVENT_1;
				// Returns to the checkpoint that CheckTown stored on the last shop or quest tile.
				Data.PosX = Data.sd.mapx_cp;
				Data.PosY = Data.sd.mapy_cp;
				Data.player.transform.position = new Vector3(Data.PosX*16,Data.PosY*-16,0);
				Data.player.transform.localScale = new Vector3(3,3,3);
				Camera.main.gameObject.transform.position = new Vector3(Data.PosX*16,Data.PosY*-16 + Data.DEF_CAM_Y,Data.DEF_CAM_Z);
				Data.map.SetActive(true);
				Data.nEnemyCountMAX = 0;
				wait = 0;
				step = 6;
				break;
			case 34:
				// Step is reset before DirectEvent, so the row it runs can set its own step.
				if(wait >= wait_max){
					wait = 0;step = 0;step2 = 0;
					DirectEvent(Data.csv_ev[evno].NO);
				}
				break;
			// ●メニューを下段から表示
			case 40:
				Data.ui.UpDownMenu();
				// Setting wait to wait_max makes the auto-advance call NextEvent on this frame.
				wait = wait_max;
				break;
			// ●メニューを下段に隠す
			case 41:
				Data.ui.UpDownMenu_out();
				Data.ui.SetUnderMessage_off();
				wait = wait_max;
				break;
			//==================================================
			// ●音量
			case 50:
				// Steps 50–69 are reset to idle after one frame by the auto-advance block.
				Sound.VolumeUp();
				break;
			case 51:
				Sound.VolumeDown();
				break;
			//==================================================
			case 52:
				Data.AddHp(9999);
				Data.AddMp(9999);
				for(int i = 21; i < 185; i ++) {
					// Sets the count of every item from 21 to 184 to EQ_EXP2[1]-5.
					Data.sd.item[i] = (byte)(Data.EQ_EXP2[1] - 5);
				}
				break;
			//==================================================
			// ●ボーナス
			case 53:
				Data.is_bonus = 1;
				for(int i = 21; i < 185; i ++) {
					Data.sd.item[i] = (byte)(Data.EQ_EXP2[1] - 5);
				}
				break;
			//==================================================
			// ●セーブ
			case 54:
				Data.save();
				break;
			//==================================================
			// ●タイトル・やめるOK
			case 55:
			// Step 59 restarts through ReStart(1). Step 55 clears PlayerPrefs and reloads, calling
			// ReStart(0) when nothing loads. Both then play event 6 and rebuild the map at the
			// saved position.
			case 59:
				// セーブスタート
				if (step == 59) {Data.ReStart(1);}
				// タイトル
				else {
					PlayerPrefs.DeleteAll();
					Data.sd = Data.load();
					if (Data.sd == null) {Data.ReStart(0);}
					
				}
				Data.ResetFlag(8393);
				Data.SetFlag(8402);
				Data.eventroot.is_story = 2;
				Data.eventroot.DirectEvent(6);
				Data.ui.UpDownMenu_out();
				
				Data.PosX_old = Data.PosX = Data.sd.mapx;
				Data.PosY_old = Data.PosY = Data.sd.mapy;
				Data.player.transform.position = new Vector3(Data.PosX*16,Data.PosY*-16,0);
				Camera.main.gameObject.transform.position = new Vector3(Data.PosX*16,Data.PosY*-16 + Data.DEF_CAM_Y,-5f);
				Data.eventroot.SetMapChipSUB();

				Data.ui.SetEquip();
				Data.ui.SetEquip();
				Data.ui.SetCoin();
				Data.ui.SetGem();
				Data.ui.SetSpBar();
				Data.ui.SetHpBar(0);

				//装備再表示
				Data.playercontroller.Equip(-1);
				break;
			//==================================================
			// ●ジンソクなら「取り戻した」つぶやきを見る
			case 56:
			// The tick difference in seconds is compared with 7200 (two hours). 36,000,000,000
			// ticks is 3600 s, so neko_time moves back one hour; is_posting limits this to once
			// per session.
			if((System.DateTime.Now.Ticks-Data.sd.neko_time) / 10000000 < 7200 && Data.is_posting == false){Sound.PlaySe("cat1");Data.sd.neko_time -= 36000000000;Data.save();Data.is_posting = true;}
				string spath = Application.persistentDataPath + "/icon_mini.png";
				string surl = "https://twitter.com/example_studio";
				// A last digit of 1 in etc[5] picks the English text and link; any other digit
				// picks the Japanese ones. Case 61 toggles this digit.
				if(Data.sd.etc[5] % 10 == 1){
					surl = "https://play.google.com/store/apps/details?id=com.example.game&hl=en";
				}else{
					surl = "https://play.google.com/store/apps/details?id=com.example.game&hl=ja";
				}
				string smess;
				if (Data.sd.etc[5] % 10 == 1) {
					smess = "… I got " + Data.sd.event_num + " pieces of Heart ";
					if (Data.sd.etc[0] != 0) {smess += "," + Data.sd.etc[0] + "pieces of body ";}
					smess += "…\n";
				}else{
					smess = "…ココロを" + Data.sd.event_num + "個 ";
					if (Data.sd.etc[0] != 0) {smess += "カラダを" + Data.sd.etc[0] + "回 ";}
					smess += "取り戻した…\n";
				}
				smess += "HP " + Data.sd.maxhp + "：";
				smess += "MP " + Data.sd.maxmp + "：";
				smess += "STR " + Data.sd.str + "：";
				smess += "DEF " + Data.sd.def + "：";
				if (Data.sd.etc_int[3] > 0) {smess += Data.txt[170] + Data.sd.etc_int[3] + "：";}
				smess += Data.txt[43] + Data.sd.move_num + "：";
				smess += Data.txt[44] + Data.sd.break_num + Data.txt[45];
				// Shares the built summary and the link with no image.
				SocialConnector.Share(smess,surl,null);
				break;
			//==================================================
			// ●ストアへ移動
			case 57:
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
				// During an event, continues the chain after opening the page, with step2 100 so
				// the message stays open.
				if (Data.is_state == STATE.EVENT_1) {
					step = 0;wait = 0;step2 = 100;
					NextEvent();
				}
				break;
			//==================================================
			// ●サウンド演出
			case 58:
				// Toggles flag 8394, which case 10 reads, and shows which state is now active.
				if (Data.GetFlag(8394) == 0) {
					Data.ui.SetMessage(Data.txt[46],-3);Data.SetFlag(8394);
				}else{
					Data.ui.SetMessage(Data.txt[47],-3);Data.ResetFlag(8394);
				}
				break;
			//戻る
			case 61:
				// Flips the last digit of etc[5] between 0 and 1 (10 or 11), saves and quits.
				if (Data.sd.etc[5] % 10 == 0) {Data.sd.etc[5] = 11;} else {Data.sd.etc[5] = 10;}
				Data.save();
				Application.Quit();
				break;
			//戻る（ゲームオーバー）
			case 62:
				Application.Quit();
				break;
			}
			//==================================================
			// ●自動送り
			if (step >= 50 && step < 70) {
				// Menu steps 50–69 last one frame; event steps 20 and up hand off to NextEvent
				// once wait reaches wait_max.
				step = 0;wait = 0;
			} else if (step >= 20 && wait >= wait_max) {
				step = 0;wait = 0;step2 = 100;
				NextEvent();
			}
			//==================================================
			// ●ウェイトの加算
			wait+=Time.deltaTime;
		}
	}
	/// <summary>
	/// Returns false on the tiles that CheckEvent treats as battle tiles: 448 and up, 386 and 387.
	/// </summary>
	public bool CheckEvent_WalkOk(int x,int y){
		int getNo = Data.mapdata.layer2.Get(x,y);
		if (getNo >= 448 || getNo == 386 || getNo == 387) {
			return false;
		}
		return true;
	}
	/// <summary>
	/// Acts on the layer2 tile under the player. Returns false when a battle tile was handled, a
	/// talk event lacks pieces, or a special tile other than 385 or 334 ends; returns true
	/// otherwise.
	/// </summary>
	public bool CheckEvent(){
		// A roll of 0–99, used only by the weighted single-battle pick below.
		int rate = UnityEngine.Random.Range(0,100);
		int num = 0;
		int getNo = 0;
		Data.nEnemyCount = 0;
		getNo = Data.mapdata.layer2.Get(Data.PosX,Data.PosY);
		// スタンプ系
		if(getNo == 389){ // 結界決闘用
			// Runs the first 'K' or 'H' row at this position.
			for (int c = 0; c < Data.csv_ev.Length; c ++) {
				if (Data.csv_ev[c].TYPE == 'K' || Data.csv_ev[c].TYPE == 'H') {
					if (Data.csv_ev[c].X_CHIP == Data.PosX && Data.csv_ev[c].Y_PER == Data.PosY) {
						GoEvent(c);break;
					}
				}
			}
		}
		// 看板系（良い存在を消したあと変更する）
		else if(getNo == 388 || getNo == 389){
			for (int c = 0; c < Data.csv_ev.Length; c ++) {
				if (Data.csv_ev[c].TYPE == 'K' || Data.csv_ev[c].TYPE == 'H') {
					if (Data.csv_ev[c].X_CHIP == Data.PosX && Data.csv_ev[c].Y_PER == Data.PosY) {
						GoEvent(c);break;
					}
				}
			}
			// Adds a short pause on tiles not yet visited.
			if (Data.GetFlag(Data.PosX + (Data.PosY*64)) == 0) {Data.playercontroller.time = 0.8f;}
		}
		else if(getNo == 391){ // 会話イベント
			for (int c = 0; c < Data.csv_ev.Length; c ++) {
				if (Data.csv_ev[c].TYPE == 'X' && Data.csv_ev[c].X_CHIP == Data.PosX && Data.csv_ev[c].Y_PER == Data.PosY && CheckFlag(c) == false) {
					// The row requires ZOOM pieces: with ZOOM 5 and event_num 3, the message asks
					// for 2 more.
					if(Data.csv_ev[c].ZOOM > Data.sd.event_num){
						float piece_num = Data.csv_ev[c].ZOOM - Data.sd.event_num;
						Data.ui.SetMessage(Data.txt[48] + piece_num + Data.txt[49],-1);
						return false;
					}
					else{
						Sound.StopBgm_Fade(1.0f,"bgm_kioku");
						is_story = 2;
						Data.Banner = 2;
						// The flag is set before the event runs, so CheckFlag skips this row
						// afterwards.
						SetEventFlag(c);
						Data.mapdata.update_chip_this(Data.PosX, Data.PosY);
						DirectEvent(Data.csv_ev[c].NO);
					}
					break;
				}
			}
		}
		else if(getNo == 419){ // 宝箱系
			for (int c = 0; c < Data.csv_ev.Length; c ++) {
				if (Data.csv_ev[c].TYPE == 'B' && Data.csv_ev[c].X_CHIP == Data.PosX && Data.csv_ev[c].Y_PER == Data.PosY) {
					GoEvent(c);
					break;
				}
			}
		}
		// special系
		else if(getNo == 385 || (getNo >= 325 && getNo <= 336)){
			for (int c = 0; c < Data.csv_ev.Length; c ++) {
				// Runs the first unflagged 't' row here, setting its flag first.
				if (Data.csv_ev[c].TYPE == 't' && Data.csv_ev[c].X_CHIP == Data.PosX && Data.csv_ev[c].Y_PER == Data.PosY && CheckFlag(c) == false) {
					SetEventFlag(c);
					GoEvent(c);
					break;
				}
			}
			if(getNo != 385 && getNo != 334){
				Sound.StopBgm_Fade(1,"0");
				return false;
			}
		}
		// タウン
		else if(getNo == 322 || getNo == 353 || getNo == 354 || getNo == 417 || getNo == 418 || getNo == 420 || getNo == 421 || getNo == 422 || getNo == 423 || getNo == 424){
			// The area number of the current tile, used by the 354 check below.
			int topen = Data.mapdata.layer2_old.Get(Data.PosX,Data.PosY) - 448;
			// Bonus tiles are consumed on use; tiles 322, 353 and 354 stay.
			if(getNo != 322 && getNo != 353 && getNo != 354){Data.mapdata.update_chip_this(Data.PosX, Data.PosY);}
			// 街
			if(getNo == 417 || getNo == 418 || getNo == 423 || getNo == 424){
				if(Data.sd.move_num >= 30 && Data.is_bonus != 1 && Data.Interstitial != -1){
					if( ((DateTime.Now.Ticks - Data.sd.sub_time) / 10000000) > 240){
						Data.is_bonus = 2;
						CheckTown();
					}
				}
			}
			if(getNo == 322){
				// ●金額取得
				int getgold = GoldRate_EQ()*10;
				// ＷＡＲ
				if(Data.PosX == 47 && Data.PosY == 61){
					// All eight groups of 17 items (ids 21+, 42+ … 168+) must reach EQ_EXP2[3]
					// before event 20 runs.
					bool isOk = true;
					for(int i = 0; i <= 16 ; i ++){
						if(Data.sd.item[i+21] < Data.EQ_EXP2[3] || Data.sd.item[i+42] < Data.EQ_EXP2[3] || Data.sd.item[i+63] < Data.EQ_EXP2[3] || Data.sd.item[i+84] < Data.EQ_EXP2[3] || Data.sd.item[i+105] < Data.EQ_EXP2[3] || Data.sd.item[i+126] < Data.EQ_EXP2[3] || Data.sd.item[i+147] < Data.EQ_EXP2[3] || Data.sd.item[i+168] < Data.EQ_EXP2[3]){
							isOk = false;
							break;
						}
					}
					if(isOk){Data.eventroot.DirectEvent(20);}
					else{Data.ui.SetMessage(Data.txt[50],-1);}
				}else{
					// ●装備の指輪の分引く
					if(Data.sd.item[Data.i_INF_SHOP2] > 0){
						int bairitsu = Data.sd.item[Data.i_INF_SHOP2];
						if(bairitsu > 35) {bairitsu = 35;}
						getgold = (getgold * (100 - (bairitsu*2)))/100;
					}
					// 十分にゴールドが足りる
					if(getgold < Data.sd.gold){Data.eventroot.DirectEvent(12);}
					else{
						Data.ui.SetMessage(Data.txt[51] + getgold + Data.txt[52],-1);
					}
				}
			}
			else if (getNo == 353) {
				Data.ui.SetLR(true);
				Data.ui.SetMessage(Data.txt[53],-1);
			}
			else if(getNo == 354){
				// Every tile in this area other than the current one needs at least one of its two
				// visit flags before event 9 runs.
				bool ischeck = true;
				for(int i=0;i<64*64;i++){
					if(Data.mapdata.layer2_old.Get(i%64,i/64) - 448 == topen){
						if(Data.GetFlag(i) == 0 && Data.GetFlag(i+4096) == 0 && (Data.PosX != i%64 || Data.PosY != i/64)){ischeck = false;break;}
					}
				}
				if(ischeck){
					Data.eventroot.DirectEvent(9);
				}
				else{Data.ui.SetMessage(Data.txt[54],-1);}
			} else if(getNo == 417 || getNo == 418){
				Vector3 ef_pos = new Vector3(Data.PosX*16,Data.PosY*-16,0);
				int getgold;
				if(getNo == 418){
					// 418 pays GoldRate*14 and 417 pays GoldRate*7, each plus 5% per bonus item.
					// GoldRate 40 with MAP_GOLD 2 gives 280*110/100 = 308.
					getgold = GoldRate()*14*(100 + (Data.sd.item[Data.i_MAP_BOX])*5)/100;
				}
				else{
					getgold = GoldRate()*7*(100 + (Data.sd.item[Data.i_MAP_GOLD])*5)/100;
				}
				Data.sd.gold += (uint)getgold;
				Data.ui.SetCoin();
				Sound.PlaySe("money");
				StartCoroutine(Data.EffectSetRnd(EFF_MOVE.GOLD_GET, 0, ef_pos, 0, 3, Vector3.one * 10f, 360, 0 , 10 , 30, 0));
				Data.playercontroller.time = 0.75f;
				string msg = Data.txt[55] + getgold + Data.txt[56];
				Data.ui.SetMessage(msg,-1);
			} else if(getNo == 424){
				Vector3 ef_pos = new Vector3(Data.PosX*16,Data.PosY*-16,0);
				Data.effectroot.PlayEff_Bonus(ef_pos,getNo);
				// Heals maxhp/6 plus 5 per MAP_HP item.
				int getgold = Data.sd.maxhp/6;
				if(Data.sd.item[Data.i_MAP_HP] != 0){getgold += Data.sd.item[Data.i_MAP_HP]*5;}
				Data.AddHp(getgold);
				Data.ui.SetMessage(Data.txt[57] + getgold + Data.txt[58],-1);
                Data.playercontroller.time = 0.75f;
				Sound.PlaySe("heal");
			}
			else if(getNo == 423){
				Vector3 ef_pos = new Vector3(Data.PosX*16,Data.PosY*-16,0);
				Data.effectroot.PlayEff_Bonus(ef_pos,getNo);
				// Restores maxmp/4 plus 5 per MAP_MP item.
				int getgold = Data.sd.maxmp/4;
				if(Data.sd.item[Data.i_MAP_MP] != 0){getgold += Data.sd.item[Data.i_MAP_MP]*5;}
				Data.AddMp(getgold);
				Data.ui.SetMessage(Data.txt[59] + getgold + Data.txt[60],-1);
                Data.playercontroller.time = 0.75f;
				Sound.PlaySe("heal");
			}
		}
		// 迷宮
		else if(getNo >= 448 || getNo == 386 || getNo == 387){
			// A new encounter outside a chain resets the reward and bonus counters that step 1
			// reads.
			if(battle_num_max == 0){
				Data.getgold = 0;
				Data.Bonus_BattleTime = 0;
				Data.Bonus_DamageCount = 0;
				Data.Bonus_UseSkill = 0;
			}
			// 386: the chain length is the number of unflagged 'e' rows for this area.
			if(getNo == 386){
				getNo = Data.mapdata.layer2_old.Get(Data.PosX,Data.PosY);
				battle_num_max = 0;
				for(int i=0;i<Data.csv_ev.Length;i ++){
					if(CheckFlag(i) == true) {continue;}
					if(Data.csv_ev[i].TYPE=='e' && getNo - 448 == Data.csv_ev[i].X_CHIP){
						battle_num_max ++;
					}
				}
			}
			world_lv = 0;
			// 387 fights a single battle two areas further on, wrapping past 24: an original tile
			// of 470 becomes 472, which is area 24, and wraps to 449 with world_lv 1.
			if(getNo == 387){
				battle_num_max = 1;
				getNo = Data.mapdata.layer2_old.Get(Data.PosX,Data.PosY);
				getNo += 2;
				if(getNo - 448 >= 24){
					getNo = 448 + ((getNo - 448)%24) + 1;
					world_lv ++;
				}
			}
			// Single battles pick by cumulative Y_PER against the roll: with weights 30, 50, 20
			// and a roll of 60, the second row is chosen. Chains pick the battle_num-th eligible
			// row, so they run in table order.
			for(int i=0;i<Data.csv_ev.Length;i ++){
				if(CheckFlag(i) == true) {continue;}
				if(Data.csv_ev[i].TYPE=='e' && getNo - 448 == Data.csv_ev[i].X_CHIP){
					if(battle_num_max <= 1){
						num += Data.csv_ev[i].Y_PER;
						if(num >= rate){
							GoEvent(i);
							break;
						}
					}else{
						if(num == battle_num){
							GoEvent(i);
							break;
						}
						num ++;
					}
				}
			}
			return false;
		}
		return true;
	}
	// ●無限ダンジョン
	public void MugenBattle(int battle_No){
		// The argument is overwritten: the pick is the ((row*15 + 0..29) % 120)-th eligible 'e'
		// row, so row 3 picks from 45–74. If fewer rows are eligible, no battle starts.
		int rate = 0;
		battle_No = (mugen_town_no*15+UnityEngine.Random.Range(0,30))%120;

		for (int i = 0; i < Data.csv_ev.Length; i++) {
			if (Data.csv_ev[i].X_CHIP == -1) {continue;}
			if (CheckFlag(i) == true) {continue;}
			if (Data.csv_ev[i].TYPE == 'e') {
				if (rate == battle_No) {
					GoEvent(i);break;
				}
				rate ++;
			}
		}
	}
	// イベント
	public void GoEvent(int no){
		// Sets evno and dispatches on the row's TYPE; each branch leaves step, state and the
		// message ready for Update and NextEvent.
		evno = no;
		Vector3 player_pos = new Vector3(Data.PosX*16,Data.PosY*-16,0);
		// ●次のイベントチェック
		next_ok = false;
		// 敵
		if(Data.csv_ev[no].TYPE == 'e'){
			float zoom = Data.csv_ev[no].ZOOM;
			Data.Banner = 2;
			is_Boss = 0;
			// Boss and BGM choice: ZOOM 60 or 70 marks a boss, and enemy ids 180, 181 and 204 have
			// a track of their own.
			if(Data.csv_ev[no].ZOOM == 60 || Data.csv_ev[no].ZOOM == 70){
				if(Data.csv_ev[no].ZOOM == 70){world_lv = 24;}
				is_Boss = 1;
			}else if(Data.GetFlag(8192 + Data.csv_ev[no].X_CHIP + 100) == 1){
				is_Boss = 2;
			}
			if(Data.csv_ev[no].OBJ[0] == 180 || Data.csv_ev[no].OBJ[0] == 204 || Data.csv_ev[no].OBJ[0] == 181){
				Sound.StopBgm_Fade(1.0f,"battle05");
			}
			else if(battle_num_max == 1){
				Sound.StopBgm_Fade(1.0f,"battle03");
			}else if(battle_num_max != 0){
				Sound.StopBgm_Fade(1.0f,"battle03");
			}
			else if(is_Boss == 2){
				Sound.StopBgm_Fade(1.0f,"battle04");
			}else if(is_Boss == 1){
				Sound.StopBgm_Fade(1.0f,"battle04");
			}
			else if(Data.csv_ev[no].OBJ[0] >= 140){
				Sound.StopBgm_Fade(1.0f,"battle02");
			}
			else{
				Sound.StopBgm_Fade(1.0f,"battle01");
			}
			if(Data.csv_ev[no].OBJ.Length >= 1){
				// 無限バトル・マカイ
				if(Data.csv_ev[no].OBJ[0] >= 140){
					for(int i=0;i<Data.csv_ev[no].OBJ.Length;i++){
						GameObject obj = (GameObject)Instantiate(Resources.Load("Enemys/mon0"), player_pos + new Vector3(0,0.5f,0), Quaternion.identity);
						Data.Enemy[Data.nEnemyCount] = obj.GetComponent<BlockRoot>();
						Data.Enemy[Data.nEnemyCount].StartID(Data.csv_ev[no].OBJ[i],Data.nEnemyCount);
						Data.nEnemyCount ++;
					}
				}
					else if(Data.csv_ev[no].OBJ[0]%40 >= 20) {
					int nums = 2;
					int group_no=0;
					for(int i=0;i <= nums;i++){
						group_no = Data.csv_ev[no].OBJ[0];
						if(i != 0 && nums > 1){group_no -= 20;}
						GameObject obj = (GameObject)Instantiate(Resources.Load("Enemys/mon0"), player_pos + new Vector3(0,0.5f,0), Quaternion.identity);
						Data.Enemy[Data.nEnemyCount] = obj.GetComponent<BlockRoot>();
						Data.Enemy[Data.nEnemyCount].StartID(group_no,Data.nEnemyCount);
						Data.nEnemyCount ++;
					}
				}
				else{
					// Range(1,3) gives 1 or 2 and the loop runs while i <= nums, so 2 or 3 enemies
					// spawn, or 4 with a 10% chance. Slots 0 and 3 use one random entry and the
					// others a second.
					int nums = UnityEngine.Random.Range(1,3);
					int first_no = UnityEngine.Random.Range(0,Data.csv_ev[no].OBJ.Length);
					int second_no = UnityEngine.Random.Range(0,Data.csv_ev[no].OBJ.Length);
					int group_no=0;
					if(UnityEngine.Random.Range(0,100) < 10){nums = 3;}
					for(int i=0;i <= nums;i++){
						if(i == 0 || i == 3){
							group_no = Data.csv_ev[no].OBJ[first_no];
						}
						else{
							group_no = Data.csv_ev[no].OBJ[second_no];
						}
						GameObject obj = (GameObject)Instantiate(Resources.Load("Enemys/mon0"), player_pos + new Vector3(0,0.5f,0), Quaternion.identity);
						Data.Enemy[Data.nEnemyCount] = obj.GetComponent<BlockRoot>();
						Data.Enemy[Data.nEnemyCount].StartID(group_no,Data.nEnemyCount);
						Data.nEnemyCount ++;
					}
				}
			}
			//バトル数補正
			if(Data.nEnemyCount == 1 && zoom > 45){zoom = 50;}
			if(Data.nEnemyCount == 2 && zoom < 40){zoom = 35;}
			else if(Data.nEnemyCount == 3){zoom = 40;}
			else if(Data.nEnemyCount == 4){zoom = 50;}
			zoom += UnityEngine.Random.Range(0f,5f);
			if(battle_num_max == 99 && Data.eventroot.mugen_town_no%5 == 1){zoom += 5;}
			// Zoom/30 scales the formation offsets and the player drop: a zoom of 45 gives 1.5.
			float bairitsu = zoom/30;
			if(Data.nEnemyCount == 1){
				Data.Enemy[0].transform.position += new Vector3(0,-0.2f,0) * bairitsu;
			}
			else if(Data.nEnemyCount == 2){
				if(UnityEngine.Random.Range(0,3) == 0){
					Data.Enemy[0].transform.position += new Vector3(0 ,0.18f,0) * bairitsu;
					Data.Enemy[1].transform.position += new Vector3(0,-1.0f,0) * bairitsu;
				}else{
					Data.Enemy[0].transform.position += new Vector3(-0.8f,0.18f,0) * bairitsu;
					Data.Enemy[1].transform.position += new Vector3(0.8f,0.18f,0) * bairitsu;
				}
			}
			else if(Data.nEnemyCount == 3){
				float zx = 0.18f;
				float zy = -1.0f;
				if(UnityEngine.Random.Range(0,2) == 0){
					zx = -1.0f;
					zy = 0.18f;
				}
				Data.Enemy[0].transform.position += new Vector3(0,zx,0)  * bairitsu;
				Data.Enemy[1].transform.position += new Vector3(-1.1f,zy,0) * bairitsu;
				Data.Enemy[2].transform.position += new Vector3(1.1f,zy,0) * bairitsu;
			}
			else if(Data.nEnemyCount == 4){
				Data.Enemy[1].transform.position += new Vector3(-1.0f,0.18f,0) * bairitsu;
				Data.Enemy[2].transform.position += new Vector3(1.0f ,0.18f,0) * bairitsu;
				Data.Enemy[0].transform.position += new Vector3(-1.0f,-1 ,0) * bairitsu;
				Data.Enemy[3].transform.position += new Vector3(1.0f ,-1 ,0) * bairitsu;
			}
			Data.nEnemyCountMAX = Data.nEnemyCount;
			// カメラ移動
			iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x",player_pos.x, "y",player_pos.y-0.75f, "z",zoom*-0.1f, "time", 1.5f, "easetype", iTween.EaseType.easeInOutQuad));
			// Stops the player so the battle-start tweens aren't disturbed.
			Data.playercontroller.force_vec = Data.playercontroller.move_vec = Vector3.zero;
			Data.playercontroller.time = 1.5f;
			// プレイヤー移動・回転
			iTween.RotateTo(Data.player, iTween.Hash("z",0, "time",1f,"delay",0.55f));
			iTween.MoveTo(Data.player, iTween.Hash("x",player_pos.x, "y",player_pos.y - 2*bairitsu, "z",0, "time", 1.0f, "easetype", iTween.EaseType.easeInOutQuad));
			iTween.ScaleTo(Data.player, iTween.Hash("x",0.4f, "y",0.4f, "z",0.4f, "time",1.5f, "easetype", iTween.EaseType.easeInOutQuad));
			wait = 0;
			step = 10;
			// The increment happens here, so battle_num counts battles started; step 1 and case 30
			// read it.
			battle_num ++;	// バトル回数加算
			Data.is_state = STATE.BATTLE_START;
			// Background index (1 + base%32)/2: a base tile of 37 gives 3, which loads
			// BG_Battle/BG_03. Endless, chain, area-15 and special tiles override it.
			int num = (1 + Data.mapdata.layer.Get(Data.PosX,Data.PosY)%32)/2;
			int num3 = Data.mapdata.layer2.Get(Data.PosX,Data.PosY);
			num3--;
			if(battle_num_max == 99){
				num = UnityEngine.Random.Range(1,13);
			}
			else if(battle_num_max > 0){
				num = 11;
			}
			// ボスを倒したらボスの背景
			else if(Data.csv_ev[no].X_CHIP == 15){
				num = 13;
			}else
			if (num3 >= 324 && num3 <= 333) {
				if(num3 == 332){num = 10;}
				else if(num3 == 324 || num3 == 325 || num3 == 326){num = 15;}
				else if(num3 == 327){num = 14;}
				else {num = 9;}
			}
			// Pads the number to two digits to match the resource names.
			string bg = num.ToString();
			bg = "BG_Battle/BG_" + bg.PadLeft(2, '0');
			mySpriteRenderer.sprite = Resources.Load<Sprite>(bg);

			iTween.MoveTo(Battle_BackBmp, iTween.Hash("x",0, "y",0, "z",zoom*0.1f, "isLocal",true, "time", 1.5f, "easetype", iTween.EaseType.easeInOutQuad));
			Battle_BackBmp.SetActive(true);
			iTween.ColorTo(Battle_BackBmp, Color.white, 1.5f);
			Data.PlayEffectRnd(EFF_MOVE.ENCOUNT, 0, Vector3.zero, 0f, -1.0f, Vector3.zero, 360f, 0f);
			Data.PlayEffectRnd(EFF_MOVE.ENCOUNT, 0, Vector3.zero, 0f, 4.0f, Vector3.zero, 360f, 0f);
			//エフェクト
			Data.PlayEffectRnd(EFF_MOVE.ENCOUNT_END, 0, Vector3.zero, 0f, 50.0f, Vector3.zero, 360f, 0f);
			Data.ui.SetMessage(null,0);
			Data.ui.CloseEtcMove();
			Data.ui.TownClose();
		}
		else if(Data.csv_ev[no].TYPE == 'i' || Data.csv_ev[no].TYPE == 'B'){
			int getitem = Data.csv_ev[no].NO;
			next_ok = true;
			Data.playercontroller.time = 1.5f;
			// Equipment (TYPE below 30) already owned is swapped: 'i' gives REA_ALL and 'B' a
			// random stat item.
			if(Data.csv_item[getitem].TYPE < 30 && Data.sd.item[getitem] != 0){
				if(Data.csv_ev[no].TYPE == 'i'){getitem = Data.i_REA_ALL;}
				else {
					int ran = UnityEngine.Random.Range(0,4);
					if (ran == 0) {getitem = Data.i_HP2;}
					else if (ran == 1) {getitem = Data.i_MP2;}
					else if (ran == 2) {getitem = Data.i_STR2;}
					else if (ran == 3) {getitem = Data.i_DEF2;}
				}
			}
			Data.GetItem(getitem);
			//メッセージ
			Data.ui.SetMessage(Data.ItemGetMess(getitem),getitem);
			if(Data.csv_ev[no].TYPE == 'B'){
				evno = 0;
			}
			Data.is_state = STATE.EVENT_1;
			Data.mapdata.update_chip_this(Data.PosX, Data.PosY);
		}
		// イベント・ストーリー
		else if(Data.csv_ev[no].TYPE == 't'){
			// ●改行処理
			string mess = Data.csv_ev[no].mess;
			// "==" in the table text marks a line break.
			mess = mess.Replace("==", "\n");
			if(Data.csv_ev[no].X_CHIP != -1){
				Data.mapdata.update_chip_this(Data.PosX, Data.PosY);
			}

			int num = 0;
			// "s0" and "s1" are replaced by the inn price and the equipment-service price, each
			// with its item discount.
			if(mess[0] == 's'){
				switch(mess[1]){
				case '0':
					num = GoldRate()*10;
					if(Data.sd.item[Data.i_INF_SHOP1] > 0){
						int bairitsu = Data.sd.item[Data.i_INF_SHOP1];
						if(bairitsu > 35) {bairitsu = 35;}
						num = (num * (100 - (bairitsu*2)))/100;
					}
					mess = num + Data.txt[61];
					break;
				case '1':
					num = GoldRate_EQ()*10;
					if(Data.sd.item[Data.i_INF_SHOP2] > 0){
						int bairitsu = Data.sd.item[Data.i_INF_SHOP2];
						if(bairitsu > 35) {bairitsu = 35;}
						num = (num * (100 - (bairitsu*2)))/100;
					}
					mess = num + Data.txt[62];
					break;
				}
			}
			// "g_" shows the row text without its last character as a face message and holds step
			// 24 for 2 s.
			if(mess[0] == 'g' && mess[1] == '_'){
				next_ok = false;
				Data.ui.nestFace = Data.csv_ev[evno].NO;Data.ui.SetMessage(Data.csv_ev[evno].mess.Substring(0,Data.csv_ev[evno].mess.Length-1),0);
				step = 24;wait = 0;step2 = 0;wait_max = 2;
			}else if(mess[0] == 'c' && mess[1] == '0'){
				Data.ui.SetMessage(null,0);
				NextEvent();
			}else{
				Data.ui.MessageSlow = false;
				if(Data.csv_ev[no].ZOOM == 2 || Data.csv_ev[no].ZOOM == 0){
					if(UnityEngine.Random.Range(0,10) == 0){Data.sd.etc_int[0] = no;}
				}
				if(Data.csv_ev[no].ZOOM == 3){
					Data.ui.nestFace = Data.csv_ev[evno].NO;
					Data.ui.SetMessage(mess,0);
				}
				else if(Data.csv_ev[no].ZOOM == 2){
					Data.ui.MessageSlow = true;
					Data.ui.nestFace = Data.csv_ev[evno].NO;
					Data.ui.SetMessage(mess,0);
				}else if(Data.csv_ev[no].ZOOM == 1){
					Data.ui.SetMessage(mess,-2);
				}
				else if(Data.csv_ev[no].ZOOM != 0){
					Data.ui.nestFace = 0;
					Data.ui.SetMessage(mess,0);
					Data.ui.MessageSlow = true;
					// Other ZOOM values hold the message for ZOOM*0.1 s (30 gives 3 s). ZOOM 99
					// also sets both visit flags and saves, and case 24 then holds until the
					// player advances.
					step = 24;wait = 0;step2 = 0;wait_max = Data.csv_ev[no].ZOOM*0.1f;next_ok = false;
					// ★セーブＳＡＶＥ★
					if(Data.csv_ev[no].ZOOM == 99){
						Data.SetFlag(Data.PosX + (Data.PosY*64));
						Data.SetFlag(Data.PosX + (Data.PosY*64) + 4096);
						Data.save();
						Data.ResetFlag(8345);
					}
				}else{
					Data.ui.nestFace = Data.csv_ev[evno].NO;
					Data.ui.SetMessage(mess,0);
				}
			}
			// A nonzero SUB chooses the BGM; the first such row in a story increments event_num
			// and sets is_story to 1.
			if(Data.csv_ev[no].SUB != 0){
				Data.ui.CloseEtcMove();
				if(Data.csv_ev[no].SUB == 1){
					Sound.StopBgm_Fade(1.0f,"bgm_hutuu");
				}else if(Data.csv_ev[no].SUB == 2){
					Sound.StopBgm_Fade(1.0f,"bgm_kioku");
				}else if(Data.csv_ev[no].SUB == 3){
					Sound.StopBgm_Fade(1.0f,"bgm_kowai");
				}else if(Data.csv_ev[no].SUB == 4){
					Sound.StopBgm_Fade(1.0f,"battle01");
				}else if(Data.csv_ev[no].SUB == 5){
					Sound.StopBgm_Fade(1.0f,"battle05");
				}else if(Data.csv_ev[no].SUB == 6){
					Sound.StopBgm_Fade(1.0f,"battle03");
				}else if(Data.csv_ev[no].SUB == 7){
					Sound.StopBgm_Fade(1.0f,"field");
				}else if(Data.csv_ev[no].SUB == 8){
					Sound.StopBgm_Fade(1.0f,"field2");
				}else if(Data.csv_ev[no].SUB == 9){
					Sound.StopBgm_Fade(1.0f,"bgm_hime");
				}else if(Data.csv_ev[no].SUB == 10){
					Sound.StopBgm_Fade(1.0f,"0");
				}
				Data.Banner = 2;
				if (is_story == 0) {is_story = 1;Data.sd.event_num ++;}
			}
			//メニューが開いている場合は閉じる
			if(Data.is_state == STATE.MENU_1){Data.ui.MenuNo_next = -2;Data.ui.CloseWindow();}
			Data.is_state = STATE.EVENT_1;
		}
		else if(Data.csv_ev[no].TYPE == 'H'){ // 掲示
			string mess = Data.csv_ev[no].mess;
			mess = mess.Replace("==", "\n");
			// The notice picture is chosen with NO+400.
			int num = Data.csv_ev[no].NO;
			next_ok = true;
			Data.playercontroller.time = 1.5f;
			Data.ui.SetMessage(mess,num+400);
			evno = 0;
			Data.is_state = STATE.EVENT_1;
		}
		// イベント・看板
		else if(Data.csv_ev[no].TYPE == 'K' || Data.csv_ev[no].TYPE == 'H'){
			// ●改行処理
			string mess = Data.csv_ev[no].mess;
			mess = mess.Replace("==", "\n");
			if(Data.csv_ev[no].TYPE == 'H'){
				Data.ui.SetMessage(mess, -5);
			}else{
				Data.ui.SetMessage(mess, -4);
			}
		}
		else if(Data.csv_ev[no].TYPE == 'd'){
			// Y_PER is the step to run, ZOOM*0.1 its wait_max and NO*0.1 its speed. Y_PER 20 with
			// ZOOM 15 and NO 10 darkens at 1 per second and advances after 1.5 s, before reaching
			// -2.
			step = Data.csv_ev[no].Y_PER;
			wait_max = Data.csv_ev[no].ZOOM*0.1f;
			direct_speed = Data.csv_ev[no].NO*0.1f;
			wait = 0;step2 = 0;
			// Step 26 fades the BGM and sets Face to -2 for the wait.
			if(step == 26){Data.ui.Face = -2;}
			SetEventFlag(no);
		}
		else if(Data.csv_ev[no].TYPE == '0'){
			// NO 1 resumes the battle, NO 2 returns to the field if idle, and anything else jumps
			// to step 6 with wait 1 so the return starts on the next frame.
			if(Data.csv_ev[no].NO == 1){
				Data.is_state = STATE.BATTLE;
			}else if(Data.csv_ev[no].NO == 2){
				Data.ui.SetMessage(null,0);
				if(step == 0){Data.is_state = STATE.FIELD;
				Data.Banner = 1;
					Sound.StopBgm_Fade(1.0f,"field");
				}
			}
			else {
				Data.ui.SetMessage(null,0);
				wait = 1;step = 6;
			}
			// Marks the row done, rebuilds the map and town state, and saves.
			SetEventFlag(no);
			SetMapChipSUB();
			is_story = 0;
			CheckTown();
			Data.save();
		}
		else{
			Data.ui.SetMessage(null,0);
		}
	}
	// 勝利確認
	public void CheckVictory(){
		// Called per defeated enemy. When the count reaches 0: NO 99 holds for 2 s, a story row
		// after it holds for 3 s, and otherwise the step moves to 1 for results.
		Time.timeScale = 1;
		Data.nEnemyCount --;
		if(Data.nEnemyCount <= 0){
			Data.nEnemyCount = 0;
			// ●世界の果てなら
			if(Data.csv_ev[evno].TYPE == 'e' && Data.csv_ev[evno].NO == 99){
				step  = 24;wait = 0;step2 = 0;wait_max = 2;
				Data.ui.SetUnderMessage_off();
			}
			// ●イベント番号の一つ後がフィールドに戻る（ストーリーイベント）
			else if(Data.csv_ev[evno+1].X_CHIP == -1){
				if(world_lv != 24){
					Sound.StopBgm_Fade(2.5f,"0");
				}
				step  = 24;wait = 0;step2 = 0;wait_max = 3;
				Data.ui.SetUnderMessage_off();
			}
			else{
				wait = 0;step = 1;
				Data.AttackTime = 0;
				if(Data.AttackNum > 0 ){Data.ui.SetUnderMessage(Data.AttackNum + Data.txt[63]);}
				Data.AttackNum = 0;
				Data.ui.SetUnderMessage(Data.txt[64]);
                if(is_Boss != 1){
					Data.playercontroller.TimeScale_time = 0.9f;
				}
			}
		}
		else{
			Data.AttackTime = 0;
			if(Data.AttackNum > 0 ){Data.ui.SetUnderMessage(Data.AttackNum + Data.txt[65]);}
			Data.ui.SetUnderMessage(Data.txt[66]);
		}
	}
	// 次のイベント
	public void NextEvent(int ev_pos = -1){
		// A non-negative ev_pos replaces evno before advancing.
		if(ev_pos != -1){evno = ev_pos;}
		if(step == 0){
			// ●話すイベントではここでメッセージを閉じる
			if(step2 != 100){
				if(Data.csv_ev[evno+1].TYPE != 't' || Data.csv_ev[evno+1].X_CHIP != -1){
					if(Data.csv_ev[evno+1].TYPE == 'd'){Data.ui.SetMessage(null,-1);}else{Data.ui.SetMessage(null,0);}
				}
			}
			step2 = 0;
			// ●街決闘ならまたここへ戻る
			if(Data.csv_ev[evno+1].X_CHIP == -1){
				GoEvent(evno+1);
			}else if(battle_num == 0){
				Data.is_state = STATE.FIELD;
				Sound.StopBgm_Fade(1,"field");
				Data.Banner = 1;
				// セーブ
				if(is_story == 1){
					Data.save();
					Data.ui.SetMessage(Data.txt[67],-1);
				}
				if(is_story == 2){
					Data.save();
				}
				is_story = 0;
			}
			else{
				CheckVictory();
			}
		}
		else if(step == 1 || step == 2 || step == 3 || step == 4 || step == 5 || step == 8){
			// Step 5 decides the drop with a base of 200 per 1000, not the 250 used in Update; -1
			// goes to step 6.
			if(step == 5){
				if(battle_num_max == -1){
					step++;
				}
				else if(battle_num_max != 0){
					step = 8;
					Data.mapdata.update_chip_this(Data.PosX, Data.PosY);
				}
				else if(is_Boss != 1 && UnityEngine.Random.Range(0,1000) < (200+Data.sd.item[Data.i_UP_SOUL]*40)){
					step = 8;
				}
				else{step ++;}
			}
			else{
				// Zeroes the bar of slot step-3; step 8 goes back to 6 and other steps move to the
				// next.
				if(step != 8){Data.ui.ZeroBar((byte)(step-3));}
				if(step == 8){step = 6;}
				else{step ++;}
			}
			wait = 0;
			step2 = 0;
			Data.ui.SetMessage(null,0);
		}
		else if(Data.csv_ev[evno+1].X_CHIP == -1){
			GoEvent(evno+1);
		}
	}
	public void SetEventFlag(int no){
		// The flag is 8192 + |SET_FLAG|, so 5 and -5 both set flag 8197.
		if(Data.csv_ev[no].SET_FLAG != 0){
			if(Data.csv_ev[no].SET_FLAG <0){
				Data.SetFlag(8192 - Data.csv_ev[no].SET_FLAG);
			}else{
				Data.SetFlag(8192 + Data.csv_ev[no].SET_FLAG);
			}
		}
	}
	public bool CheckFlag(int no){
		// Returns true, meaning skip, when the row's own SET_FLAG is already set, a positive
		// GET_FLAG prerequisite is unset, or a negative GET_FLAG flag is set.
		if(Data.csv_ev[no].SET_FLAG > 0 && Data.GetFlag(8192 + Data.csv_ev[no].SET_FLAG) == 1 ||
		   (Data.csv_ev[no].GET_FLAG > 0 && Data.GetFlag(8192 + Data.csv_ev[no].GET_FLAG) == 0 ||
		   Data.csv_ev[no].GET_FLAG < 0 && Data.GetFlag(8192 - Data.csv_ev[no].GET_FLAG) == 1)
		){
			return true;
		}
		return false;
	}
	public void YESEvent(){
		// Yes continues to the next row, keeping the message; No jumps to the event named by NO.
		step = 0;step2 = 100;wait = 0;
		NextEvent();
	}
	public void NOEvent(){
		DirectEvent(Data.csv_ev[evno].NO);
	}
	// どこでも呼び出す
	public void DirectEvent(int event_no){
		// Finds the first 'N' row whose Y_PER matches and runs the row after it; with no match
		// nothing happens.
		for(int i=0;i<Data.csv_ev.Length;i ++){
			if(Data.csv_ev[i].TYPE == 'N'){
				if(Data.csv_ev[i].Y_PER == event_no){
					evno = i; 
					GoEvent(evno + 1);
					Data.is_state = STATE.EVENT_1;
					break;
				}
			}
		}
	}
	public void CheckTown(){
		// Shop and quest state come from unflagged 'S' and 'Q' rows here; a match also stores the
		// checkpoint that case 33 returns to.
		Data.is_shop = false;
		Data.is_quest = false;
		for(int i=0;i<Data.csv_ev.Length;i ++){
			if(Data.csv_ev[i].TYPE == 'S' || Data.csv_ev[i].TYPE == 'Q'){
				if(CheckFlag(i) == true){continue;}
				if(Data.csv_ev[i].X_CHIP == Data.PosX && Data.csv_ev[i].Y_PER == Data.PosY){
					if(Data.csv_ev[i].TYPE == 'S'){Data.is_shop = true;}
					if(Data.csv_ev[i].TYPE == 'Q'){Data.is_quest = true;}
				}
			}
		}	
		if(Data.is_shop == true || Data.is_quest == true){
			Data.ui.TownOpen();
			Data.sd.mapx_cp = Data.PosX;
			Data.sd.mapy_cp = Data.PosY;
		} else if (Data.is_bonus != 0) {
			Data.ui.TownOpen();
		}
		else{Data.ui.TownClose();}
	}
	public void SetMapChipSUB(){
		int ix=0;
		int iy=0;
		// Reseeding from the saved seed makes the random spots below the same on every rebuild
		// until the seed changes.
		UnityEngine.Random.seed = Data.sd.randam_seed;
		for(ix=0;ix<64;ix++){
			for(iy=0;iy<64;iy++){
				// Copies the base layer, then overlays tiles for unflagged event rows.
				Data.mapdata.layer2.Set(ix,iy,Data.mapdata.layer2_old.Get(ix,iy));
			}
		}
		for(int i=0;i<Data.csv_ev.Length;i ++){
			if(Data.csv_ev[i].TYPE == 'X' || Data.csv_ev[i].TYPE == 'K' || Data.csv_ev[i].TYPE == 'H' || Data.csv_ev[i].TYPE == 'B' || Data.csv_ev[i].TYPE == 't' || Data.csv_ev[i].TYPE == 'W' || Data.csv_ev[i].TYPE == 'C' || Data.csv_ev[i].TYPE == 'S' || Data.csv_ev[i].TYPE == 'T' || Data.csv_ev[i].TYPE == 'E'){
				// ●既に反映されているイベントのみ
				if(CheckFlag(i) == true){continue;}
				if(Data.csv_ev[i].TYPE == 'T'){
					Data.mapdata.layer2.Set(Data.csv_ev[i].X_CHIP,Data.csv_ev[i].Y_PER,322);
				}
				// 街
				else if(Data.csv_ev[i].TYPE == 'S'){
					// A town tile appears only where the base tile is 448 or more.
					if(Data.mapdata.layer2.Get(Data.csv_ev[i].X_CHIP,Data.csv_ev[i].Y_PER) >= 448){
						Data.mapdata.layer2.Set(Data.csv_ev[i].X_CHIP,Data.csv_ev[i].Y_PER,321);
					}
				}
				// 結印
				else if(Data.csv_ev[i].TYPE == 'W'){
					Data.mapdata.layer2.Set(Data.csv_ev[i].X_CHIP,Data.csv_ev[i].Y_PER,353);
				}
				else if(Data.csv_ev[i].TYPE == 'C'){
					int gopos = Data.mapdata.layer2_old.Get(Data.csv_ev[i].X_CHIP,Data.csv_ev[i].Y_PER) - 448;
					// The area's flag 8192+area+100 (set in case 32) removes this tile.
					if(Data.GetFlag(8192 + gopos + 100) == 0){
						Data.mapdata.layer2.Set(Data.csv_ev[i].X_CHIP,Data.csv_ev[i].Y_PER,354);
					}
				}
				// 看板
				else if(Data.csv_ev[i].TYPE == 'K'){
					Data.mapdata.layer2.Set(Data.csv_ev[i].X_CHIP,Data.csv_ev[i].Y_PER,388);
				}
				else if(Data.csv_ev[i].TYPE == 'H'){
					Data.mapdata.layer2.Set(Data.csv_ev[i].X_CHIP,Data.csv_ev[i].Y_PER,389);
				}
				// 会話
				else if(Data.csv_ev[i].TYPE == 'X'){
					Data.mapdata.layer2.Set(Data.csv_ev[i].X_CHIP,Data.csv_ev[i].Y_PER,391);
				}
				// アイテム
				else if(Data.csv_ev[i].TYPE == 'B'){
					// Chests appear only on tiles not yet visited.
					if(Data.GetFlag(Data.csv_ev[i].X_CHIP + (Data.csv_ev[i].Y_PER* 64)) != 1){
						Data.mapdata.layer2.Set(Data.csv_ev[i].X_CHIP,Data.csv_ev[i].Y_PER,419);
					}
				}
				// スペシャル
				else if(Data.csv_ev[i].TYPE == 't'){
					// ONになるイベントが有ったらOFFにする
					if(Data.csv_ev[i].GET_FLAG > 0 && Data.csv_ev[i].SET_FLAG > 0 && Data.GetFlag(8192 + Data.csv_ev[i].GET_FLAG) == 1){
						// A 't' row whose GET_FLAG is set clears its tile flag, so the special
						// tile can show again.
						Data.ResetFlag(Data.csv_ev[i].X_CHIP + (Data.csv_ev[i].Y_PER* 64));
					}
					if(Data.csv_ev[i].SUB != 0 && Data.mapdata.layer2.Get(Data.csv_ev[i].X_CHIP,Data.csv_ev[i].Y_PER) >= 448 && Data.GetFlag(Data.csv_ev[i].X_CHIP + (Data.csv_ev[i].Y_PER* 64)) != 1){
						Data.mapdata.layer2.Set(Data.csv_ev[i].X_CHIP,Data.csv_ev[i].Y_PER,385);
					}
				}
			}
		}
		// Visits every other index from a random start of 0–2 up to 1279, with ix = i%64 and iy =
		// (i + (i/64)*3)%64: i=130 gives (2,8). Tiles flagged at 4096+index are skipped.
		for(int i = UnityEngine.Random.Range(0,3);i < 1280; i+=2){
			ix = i%64;iy = (i+(i/64)*3)%64;
			if(((Data.mapdata.layer.Get(ix,iy)-1)%32 < 18 && Data.mapdata.layer2.Get(ix,iy) >= 447 && Data.mapdata.layer2.Get(ix,iy) < 471)){
				// Range(0,1000) gives 0–999, split into 15%, 15%, 20%, 10%, 20% and 20%; the last
				// test always passes.
				int rate = UnityEngine.Random.Range(0,1000);
				if(Data.GetFlag(4096+ix+(iy*64)) == 0){
					if(rate < 150){
						Data.mapdata.layer2.Set(ix,iy,424);// 回復スポット
					}else if(rate < 300){
						Data.mapdata.layer2.Set(ix,iy,423);// HP
					}else if(rate < 500){
						Data.mapdata.layer2.Set(ix,iy,417);// ゴールド
					}else if(rate < 600){
						Data.mapdata.layer2.Set(ix,iy,418);// MP
					}else if(rate < 800){
						Data.mapdata.layer2.Set(ix,iy,386);// 見えない敵
					}else if(rate < 1001){
						Data.mapdata.layer2.Set(ix,iy,387);// 無限モンスター
					}
				}
			}
		}
		Data.mapdata.update_chip();
	}
	public int GoldRate(){
		// event_num 6 with etc[0] 0 gives num 4, and 4 + (int)(5^2.5 ≈ 55.9) = 59.
		int num = Data.sd.event_num / 2 + 1 + Data.sd.etc[0]*30;
		return num + (int)Mathf.Pow((1+num),2.5f);
	}
	public int GoldRate_EQ(){
		// lvup_num 12 gives num 6, and 6 + 7² = 55, so the service costs 550 before discounts.
		int num = (int)Data.sd.lvup_num / 6+4;
		return num + (int)Mathf.Pow((1+num),2f);
	}
	public void InnEvent(){
		// A pending bonus is paid first and then cleared; only when none is pending does the inn
		// or endless entrance run.
		if(Data.is_bonus != 0){
			// パワーモード
			if(Data.is_bonus == 3){
				Data.sd.inn_time = DateTime.Now.Ticks;
				Data.effectroot.PlayEff_Bonus(Data.playercontroller.pos,423);
				Data.AddHp(9999);
				Data.AddMp(9999);
				Data.AddSp(99999);
				Data.Interstitial = 1;
				Data.ui.SetMessage(Data.txt[68],-3);
			}
			// ジンソクモード
			else if(Data.is_bonus == 1){
				Vector3 ef_pos = new Vector3(Data.PosX*16,Data.PosY*-16,0);
				long span = 300;
				// One unit per 300 s since neko_time, plus one. With 3 units, GoldRate 59 and
				// BONUS1 0: 3*59*10*100/1500 + 1 = 119, clamped to 100–500000.
				long i = ((DateTime.Now.Ticks-Data.sd.neko_time) / 10000000)/ span + 1;
				long num = i * GoldRate() * 10 * (100 + Data.sd.item[Data.i_BONUS1]*5) / 1500 + 1;
				if(num > 500000){num = 500000;}
				if(num < 100){num = 100;}
				Data.sd.etc_int[1] += 12;
				Data.sd.neko_time = DateTime.Now.Ticks;
				Data.sd.gold += (uint)num;
				Data.ui.SetCoin();
				Sound.PlaySe("money");
				StartCoroutine(Data.EffectSetRnd(EFF_MOVE.GOLD_GET, 0, ef_pos, 0, 3, Vector3.one * 10f, 360, 0 , 10 , 30, 0));
				Data.playercontroller.time = 0.75f;
				Data.ui.SetMessage(Data.txt[69] + num + Data.txt[70],-3);
			}else{
				Vector3 ef_pos = new Vector3(Data.PosX*16,Data.PosY*-16,0);
				int num = 0;
				num = GoldRate()*7*(100 + (Data.sd.item[Data.i_BONUS2])*5)/100;
				Data.sd.sub_time = DateTime.Now.Ticks;
				Data.sd.gold += (uint)num;
				Data.ui.SetCoin();
				Sound.PlaySe("money");
				Data.Interstitial = 1;
				StartCoroutine(Data.EffectSetRnd(EFF_MOVE.GOLD_GET, 0, ef_pos, 0, 3, Vector3.one * 10f, 360, 0 , 10 , 30, 0));
				Data.playercontroller.time = 0.75f;
				Data.ui.SetMessage(Data.txt[71] + num + Data.txt[72],-3);
			}
			Data.is_bonus = 0;
			if (!Data.is_shop && !Data.is_quest) {Data.ui.TownClose();}else{Data.ui.TownOpen();}
			Data.save();
		}else if(Data.is_shop || Data.is_quest){
			// ●金額取得
			int getgold = GoldRate()*10;
			//GOLD
			if(Data.sd.item[Data.i_INF_SHOP1] > 0){
				int bairitsu = Data.sd.item[Data.i_INF_SHOP1];
				if(bairitsu > 35) {bairitsu = 35;}
				getgold = (getgold * (100 - (bairitsu*2)))/100;
			}
			// ●完全回復済み
			if(Data.sd.maxhp <= Data.sd.hp && Data.sd.maxmp <= Data.sd.mp && Data.sd.etc[0] != 0){
				if (Data.is_state == STATE.FIELD) {
					//無限ダンジョンへの入り口を探す
					int myEvent = GetTownEvent(0);
					if (myEvent != -1) {
						mugen_town_no = Data.csv_ev[myEvent].NO;
						battle_num_max = 99;
						battle_num = 0;
						Data.nEnemyCount = 0;
						MugenBattle(mugen_town_no*2+battle_num+UnityEngine.Random.Range(0,3));
					}
				}
			}
			// ●金額確認
			else if(getgold > Data.sd.gold){
				Data.ui.SetMessage(Data.txt[74] + getgold + Data.txt[75],-1);
			}
			// ●回復
			else{
				Data.eventroot.DirectEvent(2);
			}
		}
	}
	// 街にあるイベントを取得する
	public int GetTownEvent(int type){
		// Returns the first unflagged 'S' row at the player's tile, or -1.
		for(int i=0;i<Data.csv_ev.Length;i ++){
			if(Data.csv_ev[i].TYPE != 'S' || CheckFlag(i) == true) { continue; }
			if(Data.csv_ev[i].X_CHIP == Data.PosX && Data.csv_ev[i].Y_PER == Data.PosY){
				return i;
			}
		}
		return -1;
	}
	public bool GetTalkEvent(int i) {
		// True only for an unflagged 'Q' row at the player's tile.
		if(Data.csv_ev[i].TYPE != 'Q' || CheckFlag(i) == true) { return false; }
		if(Data.csv_ev[i].X_CHIP == Data.PosX && Data.csv_ev[i].Y_PER == Data.PosY){
			return true;
		}
		return false;
	}
	// ●街に寄った際に立て看板があるかどうか
	public bool GetKanbanEvent(int i) {
		// True for an unflagged 'K' row once etc[0] is nonzero or its tile has been visited.
		if(Data.csv_ev[i].TYPE != 'K' || CheckFlag(i) == true) { return false; }
		if(Data.sd.etc[0] != 0 || Data.GetFlag(Data.csv_ev[i].X_CHIP + (Data.csv_ev[i].Y_PER*64)) == 1){
			return true;
		}
		return false;
	}
}
