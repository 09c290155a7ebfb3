/*
 * Builds and drives one row of a list panel that acts as a shop entry, an event entry or a reward
 * quest, depending on the kind passed to SetList. SetList looks up the row's child components
 * once, fills its texts, colours and sprites, and hooks the button to ShopListButton or
 * QuestListButton; those handlers change the shared save data in Data.sd and refresh the UI. No,
 * Type, TownNo and TownNum are the row's state: shop rows need SetTown before SetList, because
 * CalcGold and UpdateItem index Data.sd.TownShop with the town and slot. Type also tracks quest
 * progress, where 3 means a reward is ready and 4 means the row is finished.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ListController : MonoBehaviour {

	/// <summary>
	/// Found on the first SetList call and cached; i_base being non-null marks that the lookup has
	/// run.
	/// </summary>
	private Image i_base;
	private Image i_coin;
	private Text t_text;
	private Text t_text2;
	private ItemController item_controller;
	private Button b_list;

	/// <summary>
	/// Item index for shop rows, event record index for event rows, quest slot 0–6 for quest rows.
	/// </summary>
	private int No = 0;//番号
	/// <summary>
	/// Starts as the kind given to SetList, then holds quest state: 2 for a pending quest, 3 for a
	/// reward ready to claim, 4 for a row that no longer reacts to clicks.
	/// </summary>
	private int Type = 0;
	private int TownNo = 0;//街番号
	private int TownNum = 0;//ボタン番号

	// Use this for initialization
	void Start () {
		
	}

	/// <summary>
	/// The pair picks the Data.sd.TownShop cell that counts purchases for this slot, which drives
	/// both the price and the sold-out cap.
	/// </summary>
	public void SetTown(int no,int num){
		TownNo = no;
		TownNum = num;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void SetList(int no,int type){
		No = no;
		Type = type;
		// Runs only once per row, so later SetList calls reuse the cached components and the text
		// scaling below.
		if(i_base == null){
			b_list = GetComponent<Button>();
			i_base = GetComponent<Image>();
			i_coin = transform.FindChild("coin").GetComponent<Image>();
			t_text = transform.FindChild("Text1").GetComponent<Text>();
			t_text2 = transform.FindChild("Text2").GetComponent<Text>();
			item_controller = transform.FindChild("item_list").GetComponent<ItemController>();

			//カタカナモードならメッセージウィンドウ移動
			if((Data.sd.etc[5] % 10) == 1){
				// Applied only during the first lookup, so a later change of etc[5] does not undo
				// it on an existing row.
				t_text.gameObject.transform.localScale = new Vector3(1.7f, 2.2f, 1f);
				t_text2.gameObject.transform.localScale = new Vector3(1.55f, 2.2f, 1f);
			}
		}

		if(type == 0){
			string item_name = string.Empty;

			// Item 122 is the special purchase with a fixed price and a random card reward, so it
			// gets a fixed label instead of item data.
			if(No == 122){
				item_name = Data.txt[76];
			}else{
				// TYPE picks the prefix: below 10 none, 10–29 txt[77], 30–99 txt[78], 100 or more
				// none; only TYPE below 30 gets a stats line.
				if(Data.csv_item[No].TYPE < 10){
					item_name = string.Empty;
				}else if(Data.csv_item[No].TYPE < 30){
					item_name = Data.txt[77];
				}else if(Data.csv_item[No].TYPE < 100){
					item_name = Data.txt[78];
				}
				if(Data.csv_item[No].TYPE < 30){
					item_name += Data.csv_item[No].NAME;
					// The skill name is added only for TYPE below 10 and only when etc[5] % 10 is
					// 0, the mode without stretched text.
					if((Data.csv_item[No].TYPE < 10) && ((Data.sd.etc[5] % 10) == 0)){
						item_name += "："+Data.SkillName(Data.csv_item[No].ETC)+"\n";
					}else{
						item_name += "\n";
					}
					// Stats are shown scaled and zero stats are skipped; STR 3 and DEF 2 show
					// "STR:30  DEF:10  ".
					if(Data.csv_item[No].STR != 0){
						item_name += "STR:"+(Data.csv_item[No].STR*10)+"  ";
					}
					if(Data.csv_item[No].DEF != 0){
						item_name += "DEF:"+(Data.csv_item[No].DEF*5)+"  ";
					}
					if(Data.csv_item[No].SPD != 0){
						item_name += "SPD:"+(Data.csv_item[No].SPD*5)+"  ";
					}
				}else{
					item_name += Data.csv_item[No].NAME;
					// A "==" in the item name becomes a line break.
					item_name = item_name.Replace("==","\n");
				}
			}

			t_text.text = item_name;

			item_controller.SetItem(No,1);

			b_list.onClick.AddListener(ShopListButton);//onClickイベントにメソッド追加
			i_coin.gameObject.SetActive(true);
			i_base.sprite = Data.ui.window_sprites[1];
			UpdateItem();
		}else if(type == 1){
			//Eventクエスト
			string item_name = Data.csv_ev[No].mess;
			// Only the first two "=="-separated lines are shown: the first in t_text, the second
			// in a small grey t_text2.
			item_name = item_name.Replace("==","\n");
			string[] msg_list = item_name.Split(new char[]{'\n'});
			t_text.text = msg_list[0];
			if(msg_list.Length >= 2){
				t_text.text += "\n";
				t_text2.text = "\n\n"+msg_list[1];
				t_text2.fontSize = 18;
				t_text2.color = new Color(0.7f, 0.7f, 0.7f ,1f);
			}else{
				t_text2.text = string.Empty;
			}
			b_list.onClick.AddListener(QuestListButton);//onClickイベントにメソッド追加
			i_coin.gameObject.SetActive(false);
			i_base.sprite = Data.ui.window_sprites[1];

			// Event rows show no item, so the icon is hidden and the text is moved 100 units left.
			Vector3 pos = t_text.gameObject.transform.position;
			pos.x -= 100;
			t_text.gameObject.transform.position = pos;
			item_controller.gameObject.SetActive(false);
			
			// This reads the next event record, so No must not be the last one. X_CHIP -1 with
			// Y_PER 100, 101 or 102 marks a toggle row for flag 8395, etc[16] or etc[17]. The
			// label shows the current setting, and QuestListButton flips it.
			if((Data.csv_ev[No+1].X_CHIP == -1)&&(Data.csv_ev[No+1].Y_PER >= 100)){
				if(Data.csv_ev[No+1].Y_PER == 100){
					//この先戦闘無し
					if(Data.GetFlag(8395) == 1){
						t_text.text = Data.txt[79];
						t_text2.text = "\n\n"+Data.txt[80];				
					}else{
						t_text.text = Data.txt[81];
						t_text2.text = "\n\n"+Data.txt[82];					
					}
				}else if(Data.csv_ev[No+1].Y_PER == 101){
					//ペット吹き出し
					if(Data.sd.etc[16] == 1){
						t_text.text = Data.txt[171];
						t_text2.text = "\n\n"+Data.txt[172];				
					}else{
						t_text.text = Data.txt[173];
						t_text2.text = "\n\n"+Data.txt[174];					
					}
				}else if(Data.csv_ev[No+1].Y_PER == 102){
					//金貨表示
					if(Data.sd.etc[17] == 1){
						t_text.text = Data.txt[175];
						t_text2.text = "\n\n"+Data.txt[176];				
					}else{
						t_text.text = Data.txt[177];
						t_text2.text = "\n\n"+Data.txt[178];					
					}
				}
			}
		}else if(type == 2){
			// Slots 0–4 and 6 compare a progress counter with a threshold that grows with the
			// number of claims already made.
			string quest = string.Empty;
			if(no == 0){
				// quest_touha 0 needs 30, 1 needs 30+40=70, 2 needs 30+(int)(2^1.18*40)=30+90=120.
				int need_move = 30+(int)(Mathf.Pow(Data.sd.quest_touha,1.18f)*40);
				if(need_move <= Data.sd.move_num){//達成ならば達成感ｱｯﾌﾟ
					// Reaching the threshold makes the row claimable; QuestListButton pays out
					// only when Type is 3.
					Type = 3;
				}
				if(Type == 3){
					quest = Data.txt[83];
				}else{
					// The text shows how many are left, so needing 70 with 50 done shows 20.
					quest = Data.txt[84]+(need_move-Data.sd.move_num)+Data.txt[85];
				}
				item_controller.SetItem(437,1);
			}else if(no == 1){
				// quest_lvup 2 needs (2+1)*8=24 level-ups.
				int need_move = (Data.sd.quest_lvup+1)*8;
				if(need_move <= Data.sd.lvup_num){//達成ならば達成感ｱｯﾌﾟ
					Type = 3;
				}
				if(Type == 3){
					quest = Data.txt[86];
				}else{
					quest = Data.txt[87]+(need_move-(Data.sd.lvup_num))+Data.txt[88];
				}
				item_controller.SetItem(439,1);
			}else if(no == 2){
				// quest_dungeon 0 needs 1, 1 needs 3, 2 needs 5.
				int need_move = 1+Data.sd.quest_dungeon*2;
				if(need_move <= Data.sd.dungeon_num){//達成ならば達成感ｱｯﾌﾟ
					Type = 3;
				}
				if(Type == 3){
					quest = Data.txt[89];
				}else{
					quest = Data.txt[90]+(need_move-Data.sd.dungeon_num)+Data.txt[91];
				}
				item_controller.SetItem(440,1);
			}else if(no == 3){
				// quest_batlle 0 needs 5, 1 needs 5+30=35.
				int need_move = 5+(int)(Mathf.Pow(Data.sd.quest_batlle,1.5f)*30);
				if(need_move <= Data.sd.break_num){//達成ならば達成感ｱｯﾌﾟ
					Type = 3;
				}
				if(Type == 3){
					quest = Data.txt[92];
				}else{
					quest = Data.txt[93]+(need_move-Data.sd.break_num)+Data.txt[94];
				}
				item_controller.SetItem(438,1);
			}else if(no == 4){
				// quest_crystal 0 needs 1, 1 needs 4, 2 needs 7.
				int need_move = (Data.sd.quest_crystal+1)*3-2;
				if(need_move <= Data.sd.crystal_num){//達成ならば達成感ｱｯﾌﾟ
					Type = 3;
				}
				if(Type == 3){
					quest = Data.txt[95];
				}else{
					quest = Data.txt[96]+(need_move-Data.sd.crystal_num)+Data.txt[97];
				}
				item_controller.SetItem(433,1);
			}else if(no == 5){//イベント
				// Slot 5 is always claimable. When flag 8397 is clear and either etc[0] > 0 or
				// flag 8346 is set, it offers the event. Otherwise each build of the row raises
				// etc[3], and its parity picks the reward that QuestListButton gives.
				if((Data.GetFlag(8397) == 0)&&((Data.sd.etc[0] > 0)||(Data.GetFlag(8346) == 1))){
					quest = Data.txt[98];
				}else{
					Data.sd.etc[3]++;//数をカウントアップ
					Data.sd.etc_int[1] = 12;//リセット可能
					if((Data.sd.etc[3] % 2) == 1){//奇数
						quest = Data.txt[99];
					}else{//偶数
						quest = Data.txt[100];
					}
				}
				Type = 3;
				item_controller.SetItem(125,1);
			}else if(no == 6){//日課クエスト
				// etc_int[4] counts daily claims and etc_int[3] is the progress: 0 claims needs 5,
				// 1 needs 10.
				int need_move = 5+(int)(Mathf.Pow(Data.sd.etc_int[4],1.34f)*5);
				if(need_move <= Data.sd.etc_int[3]){//達成ならば達成感ｱｯﾌﾟ
					Type = 3;
				}
				if(Type == 3){
					quest = Data.txt[159]+need_move+Data.txt[160]+Data.txt[158];
				}else{
					quest = Data.txt[159]+need_move+Data.txt[160];
				}
				item_controller.SetItem(439,1);
			}

			// Slot 5 is always pink; other slots are white when claimable and blue while pending.
			if(no == 5){
				t_text.color = new Color(1f, 0.75f, 0.75f ,1f);
			}else if(Type == 3){
				t_text.color = Color.white;
			}else{
				t_text.color = new Color(0.4f, 0.7f, 0.8f ,1f);
			}

			t_text.text = quest;
			t_text2.text = string.Empty;
			b_list.onClick.AddListener(QuestListButton);//onClickイベントにメソッド追加
			i_coin.gameObject.SetActive(false);
			i_base.sprite = Data.ui.window_sprites[0];
		}else if(type == 3){
			//Eventクエスト
			Type = 4;
			// Type 4 is set first, so this event row ignores clicks. It shows up to three "=="
			// lines and has none of the toggle handling of kind 1.
			string item_name = Data.csv_ev[No].mess;
			item_name = item_name.Replace("==","\n");
			string[] msg_list = item_name.Split(new char[]{'\n'});
			t_text.text = msg_list[0];
			if(msg_list.Length >= 2){
				t_text.text += "\n\n";
				t_text2.text = "\n\n"+msg_list[1];
				if(msg_list.Length >= 3){
					t_text2.text += "\n"+msg_list[2];
				}
				t_text2.fontSize = 18;
				t_text2.color = new Color(0.7f, 0.7f, 0.7f ,1f);
			}else{
				t_text2.text = string.Empty;
			}
			b_list.onClick.AddListener(QuestListButton);//onClickイベントにメソッド追加
			i_coin.gameObject.SetActive(false);
			i_base.sprite = Data.ui.window_sprites[1];

			Vector3 pos = t_text.gameObject.transform.position;
			pos.x -= 100;
			t_text.gameObject.transform.position = pos;
			item_controller.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Repeats the cap logic of UpdateItem and adds a cap of 0 for cards already at 99, unless the
	/// matching etc counter is below 10. It then charges CalcGold's price.
	/// </summary>
	public void ShopListButton(){
		uint kingaku = CalcGold();//購入費計算
		int number = 1;//最大購入数

		// The special purchase has no purchase cap; only gold is checked.
		if(No == 122){//ヒヒイロカネカード特別購入 ひひいろをN周している
			if(Data.sd.gold < kingaku){//数が足りない
				Sound.PlaySe("no",-1);
				Data.ui.SetMessage(Data.txt[101],-1);
			}else{
				Sound.PlaySe("bye",-1);
				Data.sd.gold -= kingaku;
				Data.ui.SetCoin();//ｺｲﾝ表示反映
				Data.ui.SetMessage(Data.txt[102],-1);
				iTween.ShakeScale(this.gameObject, iTween.Hash("x",0.5f, "y",0.5f, "time",0.25f));
				// Random.Range with ints excludes the maximum, giving 253–425; the listed values
				// are redrawn once from 253–269.
				int no = UnityEngine.Random.Range(253,426);//ヒヒイロカネない部
				if(((no-252) == 20)||((no-252) == 40)||((no-252) == 59)||((no-252) == 60)||((no-252) == 79)||((no-252) == 80)||((no-252) == 99)||((no-252) == 100)||((no-252) == 119)||(no == 377)||(no == 379)||((no-252) == 120)){
					//40,60,80,100,120 雷魔、風魔、光魔、闇魔、用無し 
					no = UnityEngine.Random.Range(253,270);
					//377以降はマゾカードの30と共通
				}
				// Adds 10 only while the count is below 20; at 20 or more the gold is still taken.
				if(Data.sd.item[no] < 20){
					Data.sd.item[no] += 10;//最大20
				}
				t_text.text = Data.txt[103]+Data.csv_item[no].NAME+Data.txt[104];
				item_controller.SetItem(no,1);
				Data.save();//購入履歴のセーブ　のつもり
			}
		}else{//一般
			// number is the cap on purchases. Cards (TYPE 30 or more) allow 4 when flag
			// 8192+card_no+100 is set and 2 otherwise; card_no comes from the map tile at the
			// player's position minus 448. Other items allow 1, or 0 once owned.
			if(Data.csv_item[No].TYPE >= 30){//カードは最大4枚
				int card_no = Data.mapdata.layer2_old.Get(Data.PosX,Data.PosY)-448;
				//報酬処理
				if((Data.sd.item[No] >= 99) && 
					(!((No == Data.i_HP1) && (Data.sd.etc[6] < 10))) &&//上級存在
					(!((No == Data.i_MP1) && (Data.sd.etc[7] < 10))) &&//上級存在
					(!((No == Data.i_HP2) && (Data.sd.etc[8] < 10))) &&//上級存在
					(!((No == Data.i_MP2) && (Data.sd.etc[9] < 10))) &&//上級存在
					(!((No == Data.i_STR1) && (Data.sd.etc[10] < 10))) &&//上級存在
					(!((No == Data.i_DEF1) && (Data.sd.etc[11] < 10))) &&//上級存在
					(!((No == Data.i_STR2) && (Data.sd.etc[12] < 10))) &&//上級存在
					(!((No == Data.i_DEF2) && (Data.sd.etc[13] < 10))) ){//上級存在
					number = 0;
				}else if(Data.GetFlag(8192+card_no+100) == 1){//ゴージャスやフリースキルなどを手に入れている
					number = 4;
				}else{
					number = 2;//2まで
				}
			}else if(Data.sd.item[No] != 0){//売り切れ
				number = 0;
			}
			//報酬処理
			if(Data.sd.TownShop[TownNo,TownNum] >= number){
				// The cap is checked before gold, so a sold-out row never charges; a cap of 0 and
				// a used-up cap get different messages.
				if(number == 0){//カードが最終段階に到達,既に持っている
					Data.ui.SetMessage(Data.txt[105],-1);
				}else{
					Data.ui.SetMessage(Data.txt[106],-1);//残ってない
				}
			}else if(Data.sd.gold < kingaku){
				Sound.PlaySe("no",-1);
				Data.ui.SetMessage(Data.txt[107],-1);//お金がない
			}else{//お金があるので購入
				Sound.PlaySe("bye",-1);
				// gold is unsigned, and the check above keeps it from going below zero here.
				Data.sd.gold -= kingaku;
				Data.ui.SetCoin();//ｺｲﾝ表示反映
				Data.GetItem(No);//アイテムゲット！！
				// The higher count raises the next price in CalcGold and moves the row toward its
				// cap.
				Data.sd.TownShop[TownNo,TownNum]++;//購入カウント
				Data.ui.SetMessage(Data.txt[108],-1);//ありがとう
				Data.save();//購入履歴のセーブ　のつもり
				Data.ui.CheckTownImage();//街に変化
			}
		}
		// All rows are refreshed, since gold and stock changes affect every row's price colour and
		// sold-out state.
		Data.ui.UpdateListALL();
	}

	//クエスト用
	public void QuestListButton(){
		// Type 4 does nothing, 3 pays the reward, 2 shows a not-yet message, and any other value
		// is an event row.
		if(Type == 4){//処理終了
		}else if(Type == 3){//受領
			if(No == 0){//踏破
				// The card is chosen before the counter rises, cycling 209–216; the rise also
				// raises the next threshold in SetList.
				int no = 209+Data.sd.quest_touha%8;//カード
				Data.sd.quest_touha++;
				Data.sd.item[no]++;
				t_text.text = Data.ItemGetMess(no);
				item_controller.SetItem(no,1);
			}else if(No == 1){//レベルアップ
				Data.sd.quest_lvup++;
				int num = Data.sd.quest_lvup;
				// The counter rises first, so the first claim pays (40+4+(int)2^2.4)*20 =
				// (44+5)*20 = 980 gold.
				num = (40+num*4+(int)Mathf.Pow(1f+num,2.4f))*20;
				Data.sd.gold += (uint)num;
				Data.ui.SetCoin();
				t_text.text = Data.txt[109]+num+Data.txt[110];
			}else if(No == 2){//ダンジョン
				// Cycles downward from 232 to 225.
				int no = 232-Data.sd.quest_dungeon%8;
				Data.sd.quest_dungeon++;
				Data.sd.item[no]++;
				t_text.text = Data.ItemGetMess(no);
				item_controller.SetItem(no,1);
			}else if(No == 3){//戦闘回数
				Data.sd.quest_batlle++;
				int num = Data.sd.quest_batlle;
				// The first claim pays (15+4+(int)2^2.3)*20 = (19+4)*20 = 460 gold.
				num = (15+num*4+(int)Mathf.Pow(1f+num,2.3f))*20;
				Data.sd.gold += (uint)num;
				Data.ui.SetCoin();
				t_text.text = Data.txt[111]+num+Data.txt[112];
			}else if(No == 4){//晶石 360回
				Data.sd.quest_crystal++;
				// The counter rises first, so the first claim gives card 218; manual mode (etc[4]
				// 1) shifts the cycle by 4, and the count stops rising at 2.
				int no = 217+Data.sd.quest_crystal%8;
				if(Data.sd.etc[4] == 1){//手動
					no = 217+(Data.sd.quest_crystal+4)%8;
				}
				if(Data.sd.item[no] < 2){
					Data.sd.item[no]++;
				}
				t_text.text = Data.ItemGetMess(no);
				item_controller.SetItem(no,1);
			}else if(No == 5){//イベント
				// Same test as in SetList; starting the event sets flag 8397, so the next build of
				// slot 5 gives the ad reward path.
				if((Data.GetFlag(8397) == 0)&&((Data.sd.etc[0] > 0)||(Data.GetFlag(8346) == 1))){
					Data.SetFlag(8397);//隔ターン用
					Data.eventroot.DirectEvent(15);//イベント強制起動
					Data.SetFlag(3499);//固定部屋で体力回復を封印
					Data.SetFlag(7595);//アイテム開けてしまった部屋と同じ扱い
					Type = 4;
				}else{
					//ここに広告処理
					Data.unityads.ShowUnityAds();
					if((Data.sd.etc[3] % 2) == 1){//奇数
						
						// Range(0,10) gives 0–9, so the gem is one of 237–246.
						int no = 237+UnityEngine.Random.Range(0,10);//宝石
						Data.sd.item[no]++;
						t_text.text = Data.ItemGetMess(no);
						item_controller.SetItem(no,1);
						Sound.PlaySe("cat1",-1);
						Data.is_posting = false;//Twitter投稿允許
					}else{//偶数
						//gold
						int num = Data.eventroot.GoldRate()*9*(100+Data.sd.item[Data.i_BONUS2]*5)/100;//429出るゴールド
						Data.sd.gold += (uint)num;
						Data.ui.SetCoin();
						Sound.PlaySe("money",-1);
						t_text.text = Data.txt[113]+num+Data.txt[114];
						Sound.PlaySe("cat2",-1);
					}
					Data.sd.etc_int[1] = 0;//コイン受け取った(終了)
				}
			}
			else if(No == 6){//日課クエスト
				// Cycles 249–252; raising etc_int[4] afterwards also raises the next daily
				// threshold.
				int no = 249+Data.sd.etc_int[4]%4;//カード
				Data.sd.item[no]++;
				t_text.text = Data.ItemGetMess(no);
				item_controller.SetItem(no,1);
				Data.sd.etc_int[4]++;
			}
			// The event path has already set Type 4, so it skips the shake, message and save.
			if(Type != 4){
				iTween.ShakeScale(this.gameObject, iTween.Hash("x",0.5f, "y",0.5f, "time",0.25f));
				Data.ui.SetMessage(Data.txt[115],-1);
				Sound.PlaySe("item_get",-1);
				Data.save();//購入履歴のセーブ　のつもり
				Data.ui.CheckTownImage();
				t_text.color = new Color(0.75f, 1f, 1f ,1f);//アイテム受け取ったのでちょっと薄く
			}
			Type = 4;//処理修了
		}else if(Type == 2){
			Data.ui.SetMessage(Data.txt[116],-1);
		}else if(Data.csv_ev[No+1].X_CHIP == -1){//最初のイベントが#がついて
			if(Data.csv_ev[No+1].Y_PER >= 100){//特殊系！！
				if(Data.csv_ev[No+1].Y_PER == 100){
					//この先戦闘無し
					if(Data.GetFlag(8395) == 0){
						t_text.text = Data.txt[117];
						t_text2.text = "\n\n"+Data.txt[118];
						// ScreenCheck is set on both branches, so the screen is rechecked after
						// either toggle.
						Data.ScreenCheck = true;//画面チェックON
						Data.SetFlag(8395);
					}else{
						t_text.text = Data.txt[119];
						t_text2.text = "\n\n"+Data.txt[120];
						Data.ScreenCheck = true;//画面チェックON
						Data.ResetFlag(8395);
					}
				}else if(Data.csv_ev[No+1].Y_PER == 101){
					//ペット吹き出し
					if(Data.sd.etc[16] == 0){
						t_text.text = Data.txt[171];
						t_text2.text = "\n\n"+Data.txt[172];
						Data.sd.etc[16] = 1;//表示
					}else{
						t_text.text = Data.txt[173];
						t_text2.text = "\n\n"+Data.txt[174];
						Data.sd.etc[16] = 0;//非表示
					}
				}else if(Data.csv_ev[No+1].Y_PER == 102){
					//金貨表示
					if(Data.sd.etc[17] == 0){
						t_text.text = Data.txt[175];
						t_text2.text = "\n\n"+Data.txt[176];
						Data.sd.etc[17] = 1;//表示
					}else{
						t_text.text = Data.txt[177];
						t_text2.text = "\n\n"+Data.txt[178];
						Data.sd.etc[17] = 0;//非表示
					}
				}
			}else{
				// Non-special event rows pass their record index on to the event runner.
				Data.eventroot.NextEvent(No);
			}
		}
	}

	/// <summary>
	/// Shows price or "SoldOut", colours and the card frame, using the same caps as ShopListButton
	/// from TownShop and the player's tile.
	/// </summary>
	public void UpdateItem(){
		uint kingaku = CalcGold();//購入費計算
		int number = 1;//最大購入数

		if(No == 122){//ヒヒイロカネカード特別購入
			t_text2.text = kingaku.ToString();
			if(Data.sd.gold < kingaku){
				t_text2.color = Color.red;
				t_text.color = Color.gray;
			}else{			
	 			t_text2.color = Color.white;
				t_text.color = new Color(0.9f, 0.9f, 0.9f);
			}
			item_controller.SetBaseSprite(0);
		}else{//一般
			//売り切れ判定
			if(Data.csv_item[No].TYPE >= 30){//カードは最大4枚
				int card_no = Data.mapdata.layer2_old.Get(Data.PosX,Data.PosY)-448;
				if(Data.GetFlag(8192+card_no+100) == 1){//ゴージャスやフリースキルなどを手に入れている
					number = 4;
				}else{
					number = 2;//2まで
				}
			}else if(Data.sd.item[No] != 0){//売り切れ
				number = 0;
			}
			// A row is sold out once its purchase count reaches the cap.
			if(Data.sd.TownShop[TownNo,TownNum] >= number){
				t_text2.text = "SoldOut";
			}else{
				t_text2.text = kingaku.ToString();
			}
			//item表示とお金表示
			if(Data.sd.TownShop[TownNo,TownNum] >= number){
				t_text2.color = Color.gray;
				t_text.color = Color.gray;
			}else if(Data.sd.gold < kingaku){
				t_text2.color = Color.red;
				t_text.color = Color.gray;
			}else{			
	 			t_text2.color = Color.white;
				t_text.color = new Color(0.9f, 0.9f, 0.9f);
			}
			//カード限界性能
			if((Data.sd.TownShop[TownNo,TownNum] < number)&&(No >= 189)){
				int card = number - Data.sd.TownShop[TownNo,TownNum];
				if(card == 1){//土水火r+3で確認
					item_controller.SetBaseSprite(38);
				}
				if(card == 2){//土水182+3
					item_controller.SetBaseSprite(39);
				}
				if(card == 3){//土182+3
					item_controller.SetBaseSprite(40);
				}
				if(card == 4){//火182+3
					item_controller.SetBaseSprite(41);
				}
				if(card == 5){//水r+3
					item_controller.SetBaseSprite(59);//風
				}
				if(card == 6){//水182+3
					item_controller.SetBaseSprite(60);//光
				}
				if(card == 7){//水182+3t+3
					item_controller.SetBaseSprite(61);//闇
				}
				if(card == 8){//水vs+3
					item_controller.SetBaseSprite(62);//聖
				}
				if(card == 9){//水vr+3
					item_controller.SetBaseSprite(80);//超究極
				}
			}else{
				item_controller.SetBaseSprite(0);
			}
		}
		// The coin icon is reset on every refresh.
		i_coin.sprite = Data.ui.ui_sprites[0];//ｺｲﾝ画像
	}
	/// <summary>
	/// Price depends on No, the slot's purchase count, the shop discount items and etc[0]. 122 is
	/// fixed at 100000, items with GOLD above 100 use their list price, and all others use a
	/// formula by town.
	/// </summary>
	public uint CalcGold(){
		uint num = Data.csv_item[No].GOLD;

		if((No == 122)){//特別購入
			num = 100000;
		}else if(Data.csv_item[No].GOLD > 100){//一般ラスト
			// Each purchase raises the multiplier: GOLD 500 with 2 bought costs 500*3 = 1500.
			if(Data.sd.TownShop[TownNo,TownNum] > 0){//2個目以降は倍だよ
				num *= (uint)(Data.sd.TownShop[TownNo,TownNum]+1);
			}
			//商売人装備処理
			if(Data.sd.item[Data.i_SHOP1] > 0){
				// Each i_SHOP1 item takes 5% off, up to 10 items (50%): 1500 with 2 items becomes
				// 1500*90/100 = 1350.
				int r = Data.sd.item[Data.i_SHOP1];
				if(r > 10){
					r = 10;
				}
				num = (uint)(num*(100-r*5)/100);//一個だけ丸め問題ある。常に上げよ
			}
		}else{//一般
			//価格表を元に価格決定
			num = (uint)Mathf.Pow(1f+TownNo+(Data.sd.etc[0] * 15),2)*12;
			if(Data.sd.TownShop[TownNo,TownNum] > 0){
				// With 1 bought, TownNo 2 adds (3+3)^2*16 = 576, so the base is 684.
				num += (uint)Mathf.Pow(1f+TownNo+(Data.sd.etc[0] * 15)+(Data.sd.TownShop[TownNo,TownNum]*3),2)*16;
			}
			// Slots 0–1 cost 10% more, 2–3 cost 10% less and 4 and up cost triple; slot 0 turns
			// 684 into (uint)752.4 = 752.
			if(TownNum < 2){//戦闘
				num = (uint)((float)num*1.1f);
			}else if(TownNum < 4){//宝探し
				num = (uint)((float)num*0.9f);
			}else{//他
				num = (uint)((float)num*1f)*3;//酒場は安いが3回まで
			}
			// Any nonzero etc[0] doubles the price after the slot factor.
			if(Data.sd.etc[0] != 0){//ラスダン倍
				num *=2;
			}
			//商売人装備処理
			if(Data.sd.item[Data.i_SHOP2] > 0){
				// Same 5%-per-item discount, capped at 10 items, using i_SHOP2.
				int r = Data.sd.item[Data.i_SHOP2];
				if(r > 10){
					r = 10;
				}
				num = (uint)(num*(100-r*5))/(uint)100;//一個だけ丸め問題ある。常に上げよ
			}
			//丸め処理いれるよ
			if(num > 100000){//翌10000円
				num = num/10000*10000;
			}else if(num > 10000){//翌1000円
				num = num/1000*1000;
			}else if(num > 1000){//翌100円
				num = num/100*100;
			}
		}
		return num;
	}
}
