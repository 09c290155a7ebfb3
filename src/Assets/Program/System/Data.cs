/*
 * Holds the game's global state in static fields and builds it when the scene starts. Awake loads
 * the save file, or builds a fresh one through ReStart, then places the player and camera, loads
 * sounds, sprites and the event, item, enemy and text CSV tables, picks a start-up event and
 * upgrades old saves. Update then fills the block and effect pools four objects per frame and
 * counts down timers that other scripts read. The flag, stat and item helpers all work on the
 * static sd, so sd must exist before any of them is called. Event flags are stored as bits in
 * sd.map_flag, and each effect request takes the first inactive slot of the fixed Eff pool.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml.Serialization;
using UnityEngine.UI;

//セーブ時データ
public class Data : MonoBehaviour {
	public const float	PLAYER_SPEED = 100.0f;	//player speed
	public const float	BLOCK_SIZE = 0.1f;		//block size
	public const float	VANISH_TIME = 3;		//block speed
	public const int	BLOCK_NUM_X = 128;		//block width
	public const int	BLOCK_NUM_Y = 128;		//block height
	public const int	MAP_X = 64;				//map width
	public const int	MAP_Y = 64;				//map height
	/// <summary>
	/// 4096 cells; ReStart marks a cell with one bit in each of two 4096-bit planes, x + y*64 and
	/// that plus MAP_SIZE.
	/// </summary>
	public const int	MAP_SIZE = MAP_X * MAP_Y;//map1size = 64*64=4096
	/// <summary>
	/// Evaluates to 4096*2+256 = 8448 flag bits, so map_flag needs 8448/8 = 1056 bytes and valid
	/// flag numbers run 0 to 8447; the flags Awake and ReStart use directly all lie above 8192, in
	/// the last 256.
	/// </summary>
	public const int	FLAG_MAX = (MAP_SIZE*2)+256;//flag size 64*64+256
	public const int	CHIP_SIZE = 16;			//map chip width.height
	/// <summary>
	/// The ids from here to i_INF_STR (252) are indexes into sd.item; GetItem caps their counts at
	/// 2 or 99 depending on the item table TYPE.
	/// </summary>
	public const int 	i_STR1 = 189;//ゆきのおりぼん
	public const int 	i_DEF1 = 190;//ルーシュカのボウシ
	public const int 	i_STR2 = 191;//白のおりぼん
	public const int 	i_DEF2 = 192;//白のボウシ
	public const int 	i_DOT_GOLD = 193;//金貨になるドロップアイテム
	public const int 	i_DOT_HP = 194;//HP回復になるドロップアイテム
	public const int 	i_DOT_MP = 195;//MP回復になるドロップアイテム
	public const int 	i_DOT_POW = 196;//SP回復になるドロップアイテム
	public const int 	i_TIME_HP = 197;//時間で取れるHP
	public const int 	i_TIME_MP = 198;//時間で取れるMP
	public const int 	i_MOVE_HP = 199;//移動歩数で取れるHP
	public const int 	i_MOVE_MP = 200;//移動歩数で取れるMP
	public const int 	i_MAP_HP = 201;//台帳で取れるHP
	public const int 	i_MAP_MP = 202;//台帳で取れるMP
	public const int 	i_MAP_BOX = 203;//台帳で開けたお宝の宝箱
	public const int 	i_MAP_GOLD = 204;//台帳で取れる金貨
	public const int 	i_UP_DOT = 205;//ドット集めUP
	public const int 	i_UP_SOUL = 206;//ヨワイチントウメイUP
	public const int 	i_UP_WEAK = 207;//決着の的UP
	public const int 	i_UP_COIN = 208;//魔法の篭UP
	public const int 	i_HP_STR = 209;//STR*３HPアップ
	public const int 	i_HP_SKIL = 210;//100SKILLでHP*3アップ
	public const int 	i_MHP_STR = 211;//DEF*２MHPアップ
	public const int 	i_MHP_SKIL = 212;//200SKILLでMHP*3アップ
	public const int 	i_BONUS1 = 213;//
	public const int 	i_BONUS2 = 214;//
	public const int 	i_SHOP1 = 215;//商品券・碧
	public const int 	i_SHOP2 = 216;//商品券・翠
	public const int 	i_LB_WS = 217;//大きなしっぽ
	public const int 	i_LB_WB = 218;//黒いしっぽ
	public const int 	i_LB_WL = 219;//左のしっぽ
	public const int 	i_LB_WR = 220;//右のしっぽ
	public const int 	i_LB_A1 = 221;//大きな左腕
	public const int 	i_LB_A2 = 222;//大きな右腕
	public const int 	i_LB_H1 = 223;//大きな左手袋
	public const int 	i_LB_H2 = 224;//大きな右手袋
	public const int 	i_UP_WS = 225;
	public const int 	i_UP_WB = 226;
	public const int 	i_UP_WL = 227;
	public const int 	i_UP_WR = 228;
	public const int 	i_UP_A1 = 229;
	public const int 	i_UP_H1 = 230;
	public const int 	i_UP_A2 = 231;
	public const int 	i_UP_H2 = 232;
	public const int 	i_HP1 = 233;
	public const int 	i_MP1 = 234;
	public const int 	i_HP2 = 235;
	public const int 	i_MP2 = 236;
	public const int 	i_HIT_POW = 237;//ハートのスパーク
	public const int 	i_HIT_DOT = 238;//ドットスペシャル
	public const int 	i_HIT_CAT = 239;//子猫（波動攻撃）
	public const int 	i_HIT_CAT2 = 240;//子猫（子猫２イベント中）
	public const int 	i_BST_TIME = 241;//SP勝利時間アップ
	public const int 	i_BST_POW = 242;//SP獲得アップ
	public const int 	i_BST_DOT = 243;//ドット獲得アップ
	public const int 	i_BST_LEN = 244;//距離ブースト
	public const int 	i_REA_TIME = 245;//時間復活でHP＆MP回復
	public const int 	i_REA_LEN = 246;//距離復活でHP＆MP回復
	public const int 	i_REA_ALL2 = 247;//10分復活でHP＆MP回復
	public const int 	i_REA_ALL = 248;//5分復活でHP＆MP回復
	public const int 	i_INF_SHOP1 = 249;//商品券インフィニティ1
	public const int 	i_INF_SHOP2 = 250;//商品券インフィニティ2
	public const int 	i_INF_DEF = 251;//ニート印の防具インフィニティ
	public const int 	i_INF_STR = 252;//ニート印の武器インフィニティ
	public static ItemController now_item;
	//map size
	public const int	MAP_NUM_X = 11;//num of window
	public const int	MAP_NUM_Y = 15;//num of window
	
	/// <summary>
	/// EQ_EXP2[3], which is 210, is the cap Awake applies to the counts of items 0 to 189 when
	/// upgrading an old save.
	/// </summary>
	public  static byte[]   EQ_EXP;//-------以下はミリすぎ対応で置いて置く
	public  static byte[]   EQ_EXP2;
	//-------以て上はミリすぎ対応で置いて置く
	public 	static byte[]	e0;

	public static EffectRoot effectroot;

	//セーブデータ
	[System.Serializable]
	public class SaveData{
		public int savedate_ver;//SAVEデータバージョン（ゲームバージョンではない
		public uint	gold;//GOLD
		public int	move_num;//歩数
		public uint	break_num;//統計：倒した数
		public uint	lvup_num;//統計：レベルアップ数②
		public uint	dungeon_num;//統計：ダンジョンクリア数
		public	uint	crystal_num;//統計：金大槻のミニダンジョン
		public	int		event_num;//統計：獲得イベントアイテム数ってどんな数なのよｗ

		public	int	mapx,mapy;//詳細：座標位置
		public	int	mapx_cp,mapy_cp;//詳細：ポータル座標位置
		public long time;//詳細：ゲーム時間
		public long inn_time;//詳細：宿屋で復活した時間
		public long neko_time;//詳細：猫捕獲ボーナス条件用
		public long sub_time;//詳細：
		public	int maxhp,hp,maxmp,mp,str,def,spd,sp_skill;//プレイヤーステータス
		public	int randam_seed;//乱数種
		public	int	quest_touha;//クエスト：ドット獲得
		public	int	quest_batlle;//クエスト：戦闘回数
		public	int	quest_lvup;//クエスト：レベルアップ回数
		public	int	quest_dungeon;//クエスト：ダンジョンクリア数
		public	int	quest_crystal;//クエスト：金大槻
		public	float	player_rot;//プレイヤー角度
		/// <summary>
		/// Sized 64 by 6 in ReStart; a restart after play reallocates TownShop but keeps TownTalk.
		/// </summary>
		public	byte[,]	TownShop;//アイテム購入
		public	byte[,]	TownTalk;//会話
		/// <summary>
		/// Four equipment item ids; SkillCost scales every skill by the level of the item in
		/// equip[0].
		/// </summary>
		public	byte[]	equip;//装備品
		public	byte[]	item;//アイテム個数
		/// <summary>
		/// Bit array of FLAG_MAX bits, read and written in this file through SetFlag, ResetFlag,
		/// ReverseFlag and GetFlag.
		/// </summary>
		public	byte[]	map_flag;//イベント用フラグ（一回したらしない用
		/// <summary>
		/// 32 bytes; this file uses etc[0] as the restart count, etc[1] as the save upgrade level,
		/// etc[4] for message speed, etc[5] for the language choice, etc[6] to etc[13] as the
		/// roll-over counters in GetItem, and etc[20] and etc[21] as BGM and SE volume in tenths.
		/// </summary>
		public	byte[]	etc;//そのほか
		public	int[]	etc_int;//そのほか２int型
	}

	//セーブデータ
	public static SaveData sd;//

	public static GameObject EffPrefab = null;//エフェクトプレハブ
	public static GameObject BlockPrefab = null;//上に配置されたブロック
	public static GameObject MapPrefab = null;//マップ用
	public static GameObject MapPrefab2 = null;//マップ用
	public static GameObject ShadowPrefab = null;//影用

	/// <summary>
	/// Awake sets it back to FIELD; AddSp checks it for BATTLE and BATTLE_START.
	/// </summary>
	public static STATE	is_state = STATE.FIELD;//状態-->コンテニューとか読み出し失敗とか
	public static UnityStandardAssets.ImageEffects.ScreenOverlay sol = null;//フィールド＆マップの演出用

	/// <summary>
	/// PosX and PosY are map cell coordinates that save copies into sd.mapx and sd.mapy; camPosX
	/// and camPosY are the camera position divided by CHIP_SIZE.
	/// </summary>
	public static int camPosX, camPosY,PosX,PosY,PosX_old,PosY_old;//今のカメラ位置と自分位置
	public static Sprite[] eff_sprites;//conditionとかつくのかな
	public static Sprite[] sprites;//ビルトブロック用の1024ブロック
	public static Sprite[] map_sprites;//世界地図用の1024ブロック
	public static Sprite[] item_sprites;//アイテム用の256ブロック
	public static Sprite[] item_equip;//装備品　アイテム用の256ブロック
	/// <summary>
	/// Pool of BLOCK_BANK slots, filled a few at a time by Update and handed out by
	/// GetBlockController.
	/// </summary>
	public static BlockController[] block;//とりあえず1024置いておく

	public static float BATTLE_CAM_Z = -3.0f;//バトルに入ってる時のカメラのZ位置(そんなに変わらないかも）
	public static float DEF_CAM_Z = -115.0f;//フィールドに居る時のカメラのZ位置（カメラ制御のため、入れたり出したりする場合があります）
	public static float DEF_CAM_MAX = -115.0f;//フィールドに居る時の最大
	public static float DEF_CAM_Y = -5.0f;//
	public static float DEF_CAM_MIN = -100.0f;//

	public static float STAGE_UP = 5.0f;//マップの上端？
	public static float STAGE_DOWN = -5.0f;//マップの下端？
	public static float STAGE_RIGHT = 8.5f;//マップの右端？
	public static float STAGE_LEFT = -8.5f;//マップの左端？

	//バトル制御
	public static int nEnemyCount = 0;//Battle現在数
	public static int nEnemyCountMAX = 0;//Battle何匹配置されたかの最大数、Background管理と倒した数業用
	public static int nEnemyLast = 0;//最後に出したエネミー
	public	static int	nGuideNum = 0;//ガイドするアイテムの番号

	public	static	BlockRoot[]	Enemy;

	public static GameObject player = null;//画面上の主人公
	public static PlayerController playercontroller  = null;//画面上の主人公
	public static GameObject	Backobj  = null;//
	public static GameObject map  = null;//mapの親
	public static GameObject canvas  = null;//canvas
	public static TMXLoader mapdata = null;//CSVなどのマップ情報を格納する入れ物
	public static UIController ui = null;//未バトル時のUIController
	public static EventRoot eventroot = null;//イベントデータ管理
	public static UnityAdsController unityads = null;//広告コントロール

	/// <summary>
	/// Effect pool of EFFECT_BANK slots, filled by Update alongside the first 192 blocks; every
	/// PlayEffect method looks for an inactive entry here.
	/// </summary>
	public static EffectController[] Eff;//エフェクト管理配列
	public static float    hitsize = 1.5f;//当たり判定補助、原則で使ないでおく
	public static int	EFFECT_BANK = 192;//エフェクト

	/// <summary>
	/// Also sets how long the loader in Update works: 640 slots at four per frame take 160 frames.
	/// </summary>
	public static int	BLOCK_BANK = 640;//絵が変わる用ブロック（1101まででも行けるっけ

	//マップ型の作成元、csvファイル
	public	static	CSV_EV[]	csv_ev;//csv(n番目)のデータ格納用
	//アイテムのデータ
	public static CSV_ITEM[] csv_item;//csv(n番目)のデータ格納用
	/// <summary>
	/// Indexed by the enemy id read from the table's second column, so ids must be 0 to 255.
	/// </summary>
	public static CSV_EN[] en;//敵の種類、1024パターン文

	/// <summary>
	/// 256 entries indexed by the number in the first column of the text table, with each "=="
	/// already turned into a line break.
	/// </summary>
	public	static	string[]	txt;//いっぱい用意しますよ（！）<-なのでマルチリンガル可能

	public	static	Vector3	PlayerTarget;

	//--------slow---------

	public	static	bool	is_posting = false;
	public	static	bool	is_shop = false;
	public	static	bool	is_quest = false;
	public	static	bool	is_map_update = false;
	public	static	byte	is_bonus = 0;

	public	static	int		item_HitUp = 0;//大槻猫のサウンド処理2回しない用

	//--------calc--------
	//SE再生するためのインターバル、めっちゃ並んだりしたら破綻する
	public	static float hit_se_interval = 0;
	/// <summary>
	/// Both SE intervals count down by frame time in Update and stop once they reach zero or below.
	/// </summary>
	public	static float money_se_interval = 0;

	//カメラのブレ関連
	public	static float fCameraQuake = 0.0f;
	/// <summary>
	/// QuakeCamera sets these three; the strength stored is 0.6 times the requested power.
	/// </summary>
	public	static float fCameraQuakeTime = 0.0f;
	public	static Vector3 fCameraQuakeVec = Vector3.zero; 

    public static int update = 0;//player表示フレーム修正用
    /// <summary>
    /// Next pool slot to create; Update stops its loading work once this reaches BLOCK_BANK.
    /// </summary>
    public static int blockLoad = 0;//タイトル画面で切り替えている間に取得するデータ実行番号
    public	static float MainTime = 0.0f;//
	/// <summary>
	/// These three are cosines of MainTime at 3, 1 and 10 radians per second, so each swings
	/// between -1 and 1 at its own rate.
	/// </summary>
	public	static float Meimetu = 0.0f;//
	public	static float Meimetu_slow = 0.0f;//*1.0f
	public	static float Meimetu_fast = 0.0f;//*10.0f
	/// <summary>
	/// Per-frame decay factor 1 - 5*deltaTime, clamped at zero; at 60 fps it is about 0.917.
	/// </summary>
	public	static float parSa = 0.0f;//

	/// <summary>
	/// When AttackTime runs out, Update shows AttackNum followed by txt[0] once and clears the
	/// count.
	/// </summary>
	public	static	float	AttackTime = 0.0f;
	public	static	int	AttackNum = 0;

	public	static	int	getgold = 0;

	public	static	float	Bonus_BattleTime = 0.0f;
	public	static	int	Bonus_DamageCount = 0;
	public	static	int	Bonus_UseSkill = 0;
	
	public	static	int	Interstitial = 0;//表示しているか管理
	public	static	int	Banner = 0;//表示しているか管理

	/// <summary>
	/// Window size read once in Awake; CalcScreenChange scales from these values, not from the
	/// current size.
	/// </summary>
	public	static	int	ScreenH = 0;//画面サイズ、ブラウザ表示時に取ってくる
	public	static	int	ScreenW = 0;//画面サイズ、ブラウザ表示時に取ってくる
	/// <summary>
	/// Awake sets this true at its end so the first Update applies the resolution; Update clears it
	/// again afterwards.
	/// </summary>
	public	static	bool	ScreenCheck = false;//画面サイズ変更

	private	static	int	index = 0;

    //--------awake---------
    void Awake() {
		//a tag is_posting
		is_posting = false;

		//web resizeh
		ScreenW = Screen.width;
		// Awake builds all global state in a fixed order: save, player and camera placement,
		// sounds, scene lookups, sprites, language, CSV tables, map, start-up event, save upgrade
		// and UI refresh. The save must be in place before the placement, flag and upgrade steps
		// read it.
		ScreenH = Screen.height;
		Application.targetFrameRate = 60;

			//広告計算前提条件
			Interstitial = 0;
		Banner = 2;//表示しているか管理
			
			//毎フレーム計算を分けてシステム管理させる。こうしたほうが軽くなるのか･･･
	        update = 0;

		nGuideNum = 0;
		//影を呼び出す準備
		ShadowPrefab = (GameObject)Resources.Load("Enemys/mon_Shadow");
		//ブロックを呼び出す準備
		BlockPrefab = (GameObject)Resources.Load("Prefabs/Block00");
		//ドットエフェクトを呼び出す準備
		EffPrefab = (GameObject)Resources.Load("Prefabs/EffDot");
		//予めパーツの入れ物をつくる
		block = new BlockController[BLOCK_BANK];
		//予めエフェクトの入れ物をつくる
		Eff = new EffectController[EFFECT_BANK];
		//プレイヤーとコントロールを取得して、格納しておく
		player = GameObject.FindGameObjectWithTag("Player");					//プレイヤーオブジェクト取得
		playercontroller = player.GetComponent<PlayerController>();			//コントローラ取得
		// TMXLoader, EventRoot and UnityAdsController are looked up on this same GameObject.
		mapdata = this.gameObject.GetComponent<TMXLoader>();						//マップ情報取得
		eventroot = this.gameObject.GetComponent<EventRoot>();			//イベント情報取得
		unityads = this.gameObject.GetComponent<UnityAdsController>();			//広告情報取得
		sol = Camera.main.gameObject.GetComponent<UnityStandardAssets.ImageEffects.ScreenOverlay>();

		// Eight enemy slots; the effect coroutines below index them by userID.
		Enemy = new BlockRoot[8];

		EQ_EXP = new byte[]{2,28,60,60,60,40};
		EQ_EXP2 = new byte[]{30,90,150,210,250};
		e0 = new byte[4]{0,0,0,0};


		//file read
		//セーブファイルがあればロードして無ければnull
		sd = load();


		// With no save file a new game starts through ReStart(0); a file without etc_int gets an
		// empty 16-entry array so later code can index it.
		if(sd==null){
			//はじめから何かしらを使う時、セーブを初期化する
			ReStart(0);
			
		}else if(sd.etc_int==null){
			//なんかいぢくる時用
			sd.etc_int = new int[16];
		}
//save to load
		PosX_old = PosX = Data.sd.mapx;
		PosY_old = PosY = Data.sd.mapy;
		// Each cell is CHIP_SIZE world units, with y pointing down; the default start cell (46, 2)
		// lands at (736, -32, 0).
		player.transform.position = new Vector3(PosX * CHIP_SIZE,PosY * CHIP_SIZE *-1,0);
		// The camera sits DEF_CAM_Y below the player at z -5, so for cell (46, 2) it goes to (736,
		// -37, -5).
		Camera.main.gameObject.transform.position = new Vector3(PosX * CHIP_SIZE, PosY * CHIP_SIZE *- 1 + DEF_CAM_Y, -5.0f);
		//

		//button_bgm 浜辺のリズム
		Sound.LoadBgm("battle01","bgm_battle01",413632 ,3412698);
		//button_bgm VolatileSubstances
		Sound.LoadBgm("battle02","bgm_battle02",277732 ,4382896);
		//VictoryDanceheMustbegloryfortheOcean
		Sound.LoadBgm("battle03","bgm_battle03",632194,4225996);
		//呑んべ坊の唄登録抹消
		Sound.LoadBgm("battle04","bgm_battle04",212726,6131412);
		//中盤→めんどいので180930一緒
		Sound.LoadBgm("battle05","bgm_battle05",2004631,6983720);

		//フィールドの曲1
		Sound.LoadBgm("field","bgm_field01",705600,4939200);
		//フィールドの曲2
		Sound.LoadBgm("field2","bgm_field02",394025,5859394);
		//普通のイベントから
		Sound.LoadBgm("bgm_hutuu","bgm_field02",394025 ,5859394);
		//過去の記憶を見る時のイベント
		Sound.LoadBgm("bgm_kioku","bgm_ev_kioku",0,99999999);
		//ダブルパーソナリティー
		Sound.LoadBgm("bgm_kowai","bgm_ev_kowai",369576,4804776);
		//鼓動
		Sound.LoadBgm("bgm_hime","bgm_ev_hutuu",2165180,6563722);

		//エンディング用
		Sound.LoadBgm("bgm_end","bgm_ENDING",0,0);


		//マップの親を取得
		map = GameObject.Find("MapBase");
		Backobj = GameObject.Find("back");
		canvas = GameObject.Find("Canvas");//かんばす
		ui = canvas.GetComponent<UIController>();//かんばす

		//画像以下4点は全部原則Resourcesフォルダに置く
		effectroot = GameObject.Find("Effect").GetComponent<EffectRoot>();
		//ブロックの絵一覧
		sprites = Resources.LoadAll<Sprite>("Blocks");
		//「一部ここからもとってきている
		eff_sprites = Resources.LoadAll<Sprite>("btleffect");
		//ワールドマップ画像
		map_sprites = Resources.LoadAll<Sprite>("worldmap");
		//広いフィールド用プレハブ
		MapPrefab = (GameObject)Resources.Load("Prefabs/Map00");
		//広いマップ用プレハブ二個目
		MapPrefab2 = (GameObject)Resources.Load("Prefabs/Map01");

		//アイテム一覧
		item_sprites = Resources.LoadAll<Sprite>("item");
		//装備画像
		item_equip = Resources.LoadAll<Sprite>("item_equip");


		is_state = STATE.FIELD;//tag is_state
		Vector3 _pos = Camera.main.transform.position;
		// Integer casts truncate toward zero: with the camera at (736, -37) this gives camPosX 46
		// and camPosY -2, not -3.
		camPosX = (int)(_pos.x / CHIP_SIZE);
		camPosY = (int)(_pos.y / CHIP_SIZE);

		string s_mess = string.Empty;
		// If etc[5] is below 10, the language follows the device and is re-detected on each start,
		// stored as 1 for English or 0 for Japanese. If it is 11, English is forced. If it is 10
		// or above 11, Japanese is used and the byte is not rewritten. s_mess becomes the suffix
		// for the event, item and text table names.
		if(Data.sd.etc[5]<10){
			if(Application.systemLanguage != SystemLanguage.Japanese){
				s_mess = "_en";
				ui.SetMessageWidth();
				Data.sd.etc[5] = 1;
			}else{
				Data.sd.etc[5] = 0;
			}
		}else if(Data.sd.etc[5]==11){
			s_mess = "_en";
			ui.SetMessageWidth();
		}

		//イベント一覧を取ってくるので、編集したものを取り込むようにする
		TextAsset csvFile; // CSVファイル
		csvFile = Resources.Load("event_table"+s_mess, typeof(TextAsset)) as TextAsset;
		string[] csvLines = csvFile.text.Split('\n');
		// Sized by line count, so skipped lines leave unused default entries at the end; n counts
		// the rows actually stored.
		csv_ev = new CSV_EV[csvLines.Length];
		int l;//読み込んだ余りの数
		int n=0;//カウンタなど
		for (int i = 0; i < csvLines.Length; i ++) {
			string[] csvSplitLines = csvLines[i].Split(','); 
			// Skips comment and blank lines; the empty-string test comes before the
			// first-character test, so an empty first field never reaches the [0] index.
			if( csvSplitLines[0].StartsWith(";")||csvSplitLines[0].StartsWith("\"")||csvSplitLines[0].StartsWith("/")||csvSplitLines[0]==string.Empty||csvSplitLines[0]=="\n"||csvSplitLines[0]=="\r"||csvSplitLines[0]=="\t"||csvSplitLines[0]==" "||csvSplitLines[0][0]==' '){
				continue;
			}
			//read to SAVE
			csv_ev[n].TYPE = csvSplitLines[0][0];
			csv_ev[n].X_CHIP = int.Parse(csvSplitLines[1]);
			csv_ev[n].Y_PER = byte.Parse(csvSplitLines[2]);
			csv_ev[n].SET_FLAG = byte.Parse(csvSplitLines[3]);
			csv_ev[n].GET_FLAG = byte.Parse(csvSplitLines[4]);
			csv_ev[n].SUB = sbyte.Parse(csvSplitLines[5]);
			csv_ev[n].ZOOM = sbyte.Parse(csvSplitLines[6]);
			csv_ev[n].NO = byte.Parse(csvSplitLines[7]);
			csv_ev[n].mess = csvSplitLines[8];
			// Any columns after the ninth become the OBJ integer list: a row of 12 columns gives 3
			// entries, and a row of exactly 9 leaves OBJ unset.
			if(csvSplitLines.Length >= 9){
				l = csvSplitLines.Length-9;
				if(l!=0){
					csv_ev[n].OBJ = new int[l];
					for (int i2 = 0; i2 < l; i2++) {
						csv_ev[n].OBJ[i2] = int.Parse(csvSplitLines[9+i2]);
					}
				}
			}
			n++;
		}

		//アイテムテーブル的なものを取得？
		csvFile = Resources.Load("item_table"+s_mess, typeof(TextAsset)) as TextAsset;
		csvLines = csvFile.text.Split('\n');
		// Item rows are placed by the id in column 0 rather than in file order, so ids must be 0
		// to 511, and a repeated id overwrites the earlier row.
		csv_item = new CSV_ITEM[512];
		int length = csvLines.Length;
		n=0;//カウンタなど
		for (int i = 0; i < length; i ++) {
			string[] csvSplitLines = csvLines[i].Split(','); 
			if( csvSplitLines[0].StartsWith(";")||csvSplitLines[0].StartsWith("/")||csvSplitLines[0]==string.Empty||csvSplitLines[0]=="\n"||csvSplitLines[0]=="\r"||csvSplitLines[0]=="\t"||csvSplitLines[0]==" "){
				continue;
			}
			short _n = short.Parse(csvSplitLines[0]);
			csv_item[_n].ICON=_n;
			csv_item[_n].RANK=byte.Parse(csvSplitLines[1]);
			csv_item[_n].LV=byte.Parse(csvSplitLines[2]);
			csv_item[_n].TYPE=byte.Parse(csvSplitLines[3]);
			csv_item[_n].STR=byte.Parse(csvSplitLines[4]);
			csv_item[_n].DEF=byte.Parse(csvSplitLines[5]);
			csv_item[_n].SPD=byte.Parse(csvSplitLines[6]);
			csv_item[_n].ETC=byte.Parse(csvSplitLines[7]);
			csv_item[_n].SUB_TYPE=byte.Parse(csvSplitLines[8]);
			csv_item[_n].SUB_NUM=byte.Parse(csvSplitLines[9]);
			csv_item[_n].GOLD=uint.Parse(csvSplitLines[10]);
			csv_item[_n].NAME=csvSplitLines[11];
			n++;
		}
		//敵テーブルを取得してくる
		csvFile = Resources.Load("enemy_table", typeof(TextAsset)) as TextAsset;
		csvLines = csvFile.text.Split('\n');
		en = new CSV_EN[256];
		n=0;//カウンタなど
		for (int i = 0; i < csvLines.Length; i ++) {
			string[] csvSplitLines = csvLines[i].Split(','); 
			if( csvSplitLines[0].StartsWith(";")||csvSplitLines[0].StartsWith("/")||csvSplitLines[0]==string.Empty||csvSplitLines[0]=="\n"||csvSplitLines[0]=="\r"||csvSplitLines[0]=="\t"||csvSplitLines[0]==" "){
				continue;
			}
			//ミリス対応
			int _n = byte.Parse(csvSplitLines[1]);
			// Same id placement as the item table, but the enemy id comes from column 1 and the
			// name from column 0.
			en[_n].NAME=csvSplitLines[0];
			en[_n].ID=(byte)_n;
			en[_n].BMP=byte.Parse(csvSplitLines[2]);
			en[_n].ANIME=byte.Parse(csvSplitLines[3]);
			en[_n].sub1=byte.Parse(csvSplitLines[4]);
			en[_n].LV=byte.Parse(csvSplitLines[5]);
			en[_n].STR=byte.Parse(csvSplitLines[6]);
			en[_n].DEF=byte.Parse(csvSplitLines[7]);
			en[_n].SIZE=byte.Parse(csvSplitLines[8]);
			if(csvSplitLines.Length >= 9){
				// Each movement pattern takes 12 columns after the ninth, and integer division
				// drops a trailing partial group: 33 columns give (33-9)/12 = 2 patterns, from
				// columns 9-20 and 21-32.
				l = (csvSplitLines.Length-9)/12;
				if(l!=0){
					en[_n].MV = new iEnemyMove[l];
					for (int i2 = 0; i2 < l; i2++) {
						en[_n].MV[i2].type = byte.Parse(csvSplitLines[(9+i2*12)]);
						en[_n].MV[i2].speed = byte.Parse(csvSplitLines[(10+i2*12)]);
						en[_n].MV[i2].maxtime = byte.Parse(csvSplitLines[(11+i2*12)]);
						en[_n].MV[i2].waittime = byte.Parse(csvSplitLines[12+i2*12]);
						en[_n].MV[i2].conditions = byte.Parse(csvSplitLines[13+i2*12]);
						en[_n].MV[i2].e_type = byte.Parse(csvSplitLines[14+i2*12]);
						en[_n].MV[i2].e_num = byte.Parse(csvSplitLines[15+i2*12]);
						en[_n].MV[i2].e_rot = byte.Parse(csvSplitLines[16+i2*12]);
						en[_n].MV[i2].e_int = byte.Parse(csvSplitLines[17+i2*12]);
						en[_n].MV[i2].e_timing = byte.Parse(csvSplitLines[18+i2*12]);
						en[_n].MV[i2].sub2 = byte.Parse(csvSplitLines[19+i2*12]);
						en[_n].MV[i2].sub3 = byte.Parse(csvSplitLines[20+i2*12]);
					}
				}
			}
			n++;
		}

		//文章を取ってくるので、編集したものを取り込むようにする
		csvFile = Resources.Load("text_table"+s_mess, typeof(TextAsset)) as TextAsset;
		// Only the second column is kept, so text that contains a comma is cut off there.
		var lines = csvFile.text.Split('\n');
		txt = new string[256];
		n=0;//カウンタなど
		for (int i = 0; i < lines.Length; i ++) {
			string[] row = lines[i].Split(',');
			if( row[0].StartsWith(";")||row[0].StartsWith("/")||row[0]==string.Empty||row[0]=="\n"||row[0]=="\r"||row[0]=="\t"||row[0]==" "){
				continue;
			}
			short _n = short.Parse(row[0]);
			txt[_n] = row[1];
			// In this table "==" stands for a line break.
			txt[_n] = txt[_n].Replace("==", "\n");
			n++;
		}

		//マップ型作成(敵配置があってもいい所）
		mapdata.CreateMapData();

		//見つかった状態の100000番目が0である＆見つかった状態の200000番目が1である時＝入るタイミング
		if(GetFlag(8346)==1&&GetFlag(8347)==0){
			// One of three start-up events is chosen. Event 4 fires once after flag 8346 is set.
			// Event 6 fires once while flag 8402 has never been set, and also puts the story state
			// at 2. Otherwise event 5 fires. Each one-time branch sets its own flag so it won't
			// fire again.
			SetFlag(8347);
			eventroot.DirectEvent(4);
		}else if(GetFlag(8402)==0){
			SetFlag(8402);
			eventroot.is_story = 2;
			eventroot.DirectEvent(6);
		}else{
			eventroot.DirectEvent(5);
		}
		//はじめから
		if(sd.etc[0]!=0){
			// A game restarted at least once (etc[0] above zero) has flag 8403 set on every
			// launch.
			SetFlag(8403);
		}
		// Save upgrade: it runs while etc[1] is below 8 and then stamps 8, so it runs once per
		// save. Volumes start at 5 (half) when flag 8392 is clear, or at 0 when it is set.
		if(sd.etc[1]<8){
			if(GetFlag(8392)==0){
				sd.etc[20] = 5;//bgm　初回設定
				sd.etc[21] = 5;//se　初回設定
			}else{
				sd.etc[20] = 0;//bgm　初回設定
				sd.etc[21] = 0;//se　初回設定
			}

			//はじめから
			if(sd.etc[0]!=0){
				// Restarted games are given one of each of these items if they have none.
				if(sd.item[413]==0)
					sd.item[413]=1;//お知らせアイテム　欲しい用
				if(sd.item[414]==0)
					sd.item[414]=1;//おまけアイテム　使えない用
				if(sd.item[416]==0)
					sd.item[416]=1;//猫袋
				if(sd.item[417]==0)
					sd.item[417]=1;//変更できる
				if(sd.item[418]==0)
					sd.item[418]=1;//変更できる
				if(sd.item[419]==0)
					sd.item[419]=1;//変更できる
			}
			// Saves below level 3 receive the same stat gains GetItem grants per revival item: +1
			// to STR, DEF, max HP and max MP for each i_REA_ALL, and +10 for each i_REA_ALL2. With
			// 4 of i_REA_ALL and 2 of i_REA_ALL2, each stat rises by 4 + 20 = 24.
			if(sd.etc[1]<3){
				//復活薬の効果を移属
				if(sd.item[i_REA_ALL]>0){
					sd.str += sd.item[i_REA_ALL];
					sd.def += sd.item[i_REA_ALL];
					sd.maxhp += sd.item[i_REA_ALL];
					sd.maxmp += sd.item[i_REA_ALL];
				}
				if(sd.item[i_REA_ALL2]>0){
					sd.str += 10*sd.item[i_REA_ALL2];
					sd.def += 10*sd.item[i_REA_ALL2];
					sd.maxhp += 10*sd.item[i_REA_ALL2];
					sd.maxmp += 10*sd.item[i_REA_ALL2];
				}
			}
			//limitbreak
			if(sd.item[i_LB_WS]>2)
				sd.item[i_LB_WS] = 2;
			// The counts of the eight i_LB_ items are held to at most 2.
			if(sd.item[i_LB_WB]>2)
				sd.item[i_LB_WB] = 2;
			if(sd.item[i_LB_WL]>2)
				sd.item[i_LB_WL] = 2;
			if(sd.item[i_LB_WR]>2)
				sd.item[i_LB_WR] = 2;
			if(sd.item[i_LB_A1]>2)
				sd.item[i_LB_A1] = 2;
			if(sd.item[i_LB_A2]>2)
				sd.item[i_LB_A2] = 2;
			if(sd.item[i_LB_H1]>2)
				sd.item[i_LB_H1] = 2;
			if(sd.item[i_LB_H2]>2)
				sd.item[i_LB_H2] = 2;

			//limitbreak
			for(int i=0;i<=i_STR1;i++){
				// Counts of items 0 through 189, i_STR1 included, are capped at EQ_EXP2[3], which
				// is 210.
				if(sd.item[i]>EQ_EXP2[3])
					sd.item[i] = EQ_EXP2[3];
			}

			//ティスタの拡張ヘルプ
			sd.etc_int[0] = 0;//

			sd.etc[1]=8;
		}
		// Volume bytes hold tenths, so 5 becomes 0.5.
		Sound.SetBgmVolume(sd.etc[20]*0.1f);//bgm　初回設定
		Sound.SetSEVolume(sd.etc[21]*0.1f);//se　初回設定

		ui.SetEquip();
		ui.SetCoin();
		ui.SetGem();
		ui.SetSpBar();
		ui.SetHpBar(0);


		ScreenCheck = true;
		// ReStart sets flag 8393 on every new or restarted game, but it is cleared here on each
		// launch.
		ResetFlag(8393);
		// The field camera distance starts at its maximum on each launch.
		DEF_CAM_Z = DEF_CAM_MAX;

		// The bonus is raised once there are at least 30 steps and more than 300 seconds have
		// passed since neko_time. Ticks are 100 ns, so dividing by 10,000,000 gives seconds.
		if(sd.move_num>=30 && is_bonus == 0){
			if((DateTime.Now.Ticks-sd.neko_time)/10000000>300){//300秒以上経ってたら
				is_bonus = 1;
			}
		}
	}
	//web resize
	public	static	void	CalcScreenChange(){
		if(Data.GetFlag(8395)==1){
			// With flag 8395 set, the window is scaled so its height is at most 640 and the frame
			// rate drops to 30. A 1920x1080 window gives r2 = 640/1080 ≈ 0.593, so 1137x640.
			// Heights of 640 or less keep r2 at 1.
			float r2 = (float)640/(float)ScreenH;
			if(r2>1.0f)r2=1.0f;
			int pw = (int)((float)ScreenW*r2);
			int ph = (int)((float)ScreenH*r2);
			Screen.SetResolution(pw,ph,true,60);
			Application.targetFrameRate = 30;
		}else{
			Screen.SetResolution(ScreenW,ScreenH,true,60);
			Application.targetFrameRate = 60;
		}
	}
	
	//--------update---------
	void Update() {
		//web resize
		if(ScreenCheck){
			
			// Applies the resolution once, on the first frame after ScreenCheck is set.
			CalcScreenChange();
			ScreenCheck = false;
		}

		//photoなのか？
		MainTime += Time.deltaTime;
		Meimetu = Mathf.Cos (MainTime*3);//エフェクト明滅用
		Meimetu_slow = Mathf.Cos (MainTime);//エフェクト明滅用
		Meimetu_fast = Mathf.Cos (MainTime*10);//エフェクト明滅用

		parSa = 1.0f - 5*Time.deltaTime;//
		if (parSa < 0.0f) {
			parSa = 0.0f;
		}
		if (hit_se_interval > 0) {
			hit_se_interval -= Time.deltaTime;
		}
		if (money_se_interval > 0) {
			money_se_interval -= Time.deltaTime;
		}

		if(AttackTime>0.0f){
			AttackTime-=Time.deltaTime;
			if(AttackTime<=0.0f&&AttackNum>0){
				// Shown once, when the timer crosses zero; the count is then cleared so the
				// message isn't repeated.
				ui.SetUnderMessage(AttackNum + Data.txt[0]);
				AttackNum = 0;
			}
		}

		if(Input.GetKeyDown("escape")){//強制終了
			ui.GameEnd();//ゲーム終了
		}




		Sound._Update();


		//ダミー聞いたら進捗状況出る変数
		if(blockLoad<BLOCK_BANK){
			// Creates up to four pool slots per frame, so the 640 blocks take 160 frames and all
			// 192 effects exist after the first 48. Each slot number is visited exactly once,
			// which is why sound effects are loaded at chosen counts inside this loop. Until a
			// slot exists, GetBlockController and the PlayEffect methods cannot hand it out.
			for(int i=0;((i<4)&&(blockLoad<BLOCK_BANK));i++){
				//エフェクト用意、ブロックが足りなかったらブロックの足りなかった分の番号にしておく
				GameObject _obj = Instantiate(BlockPrefab) as GameObject;		//うーん・・・オブジェクト生成なあ
				block[blockLoad] = _obj.GetComponent<BlockController>();						//コントローラ取得
				if(blockLoad<EFFECT_BANK){
					_obj = Instantiate(EffPrefab) as GameObject;		//うーん・・・オブジェクト生成なあ
					Eff[blockLoad] = _obj.GetComponent<EffectController>();						//コントローラ取得
					Eff[blockLoad].Reset();
				}
				if(blockLoad==10)
					Sound.LoadSe("yes","cursor4");
				if(blockLoad==20)
					Sound.LoadSe("menu","decision19");
				if(blockLoad==40)
					Sound.LoadSe("bye","clearing1");
				if(blockLoad==50)
					Sound.LoadSe("money","decision9");
				if(blockLoad==60)
					Sound.LoadSe("damage","punch-high2");
				if(blockLoad==70)
					Sound.LoadSe("attack","highspeed-movement1");
				if(blockLoad==80)
					Sound.LoadSe("clier","sword-clash3");
				if(blockLoad==90)
					Sound.LoadSe("powup","magic-status-cure2");
				if(blockLoad==100)
					Sound.LoadSe("item_get","decision4");
				if(blockLoad==110)
					Sound.LoadSe("hit_normal","decision16");
				if(blockLoad==120)
					Sound.LoadSe("hit_crithical","ko1");
				if(blockLoad==130)
					Sound.LoadSe("bound","billiard-ball1");
				if(blockLoad==140)
					Sound.LoadSe("heal","decision25");
				if(blockLoad==150)
					Sound.LoadSe("cat1","cat-cry1");
				if(blockLoad==160)
					Sound.LoadSe("cat2","cat-cry2");
				//gameobjectに格納
				mapdata.mapload(blockLoad);
				// mapload is given the same slot number, once per slot.
				blockLoad ++;
			}
		}
	}

	//******************
	//主人公の制御関連
	//ライフセット
	public static void AddHp(int num) {
		// Applies a heal or damage delta and clamps HP to 0..maxhp. Reaching zero starts event 25
		// when eventroot.battle_num_max is 99, and event 1 otherwise. The event starts on every
		// call that leaves HP at zero or below, not only the first.
		sd.hp += num;
		if (sd.hp <= 0) {
			sd.hp = 0;
			if(eventroot.battle_num_max != 99)
				eventroot.DirectEvent(1);
			else
				eventroot.DirectEvent(25);//本当の戦闘だった場合は死亡時の処理をする。
		}
		if (sd.hp > sd.maxhp) {
			sd.hp = sd.maxhp;
		}
		// The bar is given the delta, not the new HP.
		ui.SetHpBar(num);
	}
	//SPセット
	public static void AddMp(int num) {
		// Same clamping as AddHp, without a zero-HP event.
		sd.mp += num;
		if (sd.mp <= 0) {
			sd.mp = 0;
		}
		if (sd.mp > sd.maxmp) {
			sd.mp = sd.maxmp;
		}
		ui.SetGem();//UIバー表示
	} 
	//SPセット
	public static void AddSp(int num) {
		// While PowUpType is 4, a call changes nothing.
		if(playercontroller.PowUpType==4)//マジカルスタッフ装備中はスキル回数管理
			return;
		sd.sp_skill += num;
		if (sd.sp_skill <= 0) {
			sd.sp_skill = 0;
		}

		// Capped at 10000; each call made at the cap during BATTLE or BATTLE_START calls
		// ui.TownOpen again.
		if (sd.sp_skill >= 10000) {
			sd.sp_skill = 10000;
			if(is_state==STATE.BATTLE||is_state==STATE.BATTLE_START){
				ui.TownOpen();
			}
		}

		ui.SetSpBar();
	}
	//******************
	//セーブ関連
	//Data.sdに格納されているデータファイルの情報をgamedataに格納されたファイル名で吐き出す
	public static void save(){
		// The current cell is copied in first, so a reload starts where the player stands.
		sd.mapx = PosX;//保存用座標を取る
		sd.mapy = PosY;//保存用座標を取る
		FileController.Save<SaveData>("gamedata",sd);//ファイルを指定したsave名で格納する
		PlayerPrefs.Save ();
	}

	//Data.sdに格納されているデータファイルに情報をsdに格納する。
	public static SaveData load(){
		// A null result from FileController is passed on, and Awake treats it as a new game.
		SaveData _loadSD = FileController.Load<SaveData>("gamedata");//ファイルを指定したsave名でロードする 
		if( _loadSD != null)
		{
			return _loadSD;//sdに格納する
		}
		return null;//何もなかった
	}
	public static void ReStart(int type){
		// Type 0 builds a brand-new save. Any other type keeps stats, items, gold and equipment,
		// but clears all flags and shop records except flags 8392, 8393 and 8395 to 8398, and
		// returns the player to the start cell.
		if(type==0){
			sd = new SaveData();
			// 1056 bytes, with all flags clear.
			sd.map_flag = new byte[FLAG_MAX/8];
			sd.savedate_ver = 1;
			sd.item = new byte[512];
			sd.equip = new byte[4];
			sd.TownShop = new byte[64,6];
			sd.TownTalk = new byte[64,6];
			sd.etc = new byte[32];
			sd.etc_int = new int[16];
			sd.etc[4]=1;//メッセージスピード
            
			// Each of the three starting equipment ids is also given a count of 2 in item.
			sd.equip[0]=21;
			sd.equip[1]=105;
			sd.equip[2]=147;
			sd.item[21]=2;
			sd.item[105]=2;
			sd.item[147]=2;

			sd.maxhp = sd.hp = 50;
			sd.maxmp = sd.mp = 50;
			//
			sd.str = 0;
			sd.def = 0;
			sd.spd = 10;
			sd.sp_skill = 0;
			//
			sd.move_num = 0;
			sd.break_num = 0;
			sd.lvup_num = 0;
			sd.dungeon_num = 0;
			sd.event_num = 0;
			sd.crystal_num = 0;
			//
			sd.gold = 0;
			//
			sd.quest_touha = 0;
			sd.quest_batlle = 0;
			sd.quest_lvup = 0;
			sd.quest_dungeon = 0;
			sd.quest_crystal = 0;
			//
			sd.player_rot = 0;//プレイヤー角度
			//
			sd.inn_time = sd.neko_time = sd.sub_time = sd.time = DateTime.Now.Ticks;
			sd.randam_seed = 10;
			//マップの場所はスケールアウトプレイヤー住宅（ウィレットはずれ
			//ハウストラ北東№1235、№47,3
			sd.mapx = 46;
			// Start cell (46, 2); its flags are 46 + 2*64 = 174 and 174 + 4096 = 4270.
			sd.mapy = 2;
			sd.mapx_cp = -1;//ポータルメモ
			sd.mapy_cp = -1;//ポータルメモ
			SetFlag(sd.mapx+(sd.mapy*64));
			SetFlag(sd.mapx+(sd.mapy*64)+MAP_SIZE);
			SetFlag(238);
			SetFlag(4334);//ウェストリバーの猫
			SetFlag(239);
			SetFlag(4335);//ウェストリバーの猫
			SetFlag(303);//ウィレット東口の猫
			SetFlag(4399);//判定が青しました
			SetFlag(8393);//BGM
		}else{

			//ゲーム途中で再開した。死んでヒントかクリアー
			byte a = GetFlag(8392);
			// These flags are read before map_flag is replaced and then written back, so they
			// survive the restart.
			byte b = GetFlag(8393);
			byte c = GetFlag(8395);
			byte d = GetFlag(8396);
			byte e = GetFlag(8397);
			byte f = GetFlag(8398);
			//
			sd.map_flag = new byte[FLAG_MAX/8];
			sd.TownShop = new byte[64,6];
			if(a==1){
				SetFlag(8392);//最　初　か　ら
			}
			if(b==1){
				SetFlag(8393);//BGM
			}
			if(c==1){
				//シリアル打ち込んだ情報を保持
				SetFlag(8395);
			}
			if(d==1){
				SetFlag(8396);
			}
			if(e==1){
				SetFlag(8397);
			}
			if(f==1){
				SetFlag(8398);
			}

			// The restart count stops at 99, so the byte cannot wrap.
			if(sd.etc[0]<99)
				sd.etc[0]+=1;//はじめるとプラス１されていく
			sd.event_num=0;
			sd.dungeon_num=0;
			sd.quest_dungeon = 0;
			sd.player_rot = 0;//プレイヤー角度
			sd.inn_time = sd.neko_time = sd.sub_time = sd.time = DateTime.Now.Ticks;
			sd.randam_seed = 10;
			sd.mapx = 46;
			sd.mapy = 2;
			sd.mapx_cp = -1;//ポータルメモ
			sd.mapy_cp = -1;//ポータルメモ
			SetFlag(sd.mapx+(sd.mapy*64));
			SetFlag(sd.mapx+(sd.mapy*64)+MAP_SIZE);
			SetFlag(238);
			SetFlag(4334);//猫
			SetFlag(239);
			SetFlag(4335);//猫
			SetFlag(303);//ウィレット東口の猫
			SetFlag(4399);//判定が青しました
			SetFlag(8393);//BGM

			// Same one-time item grants as the Awake upgrade, plus items 272 and 292.
			if(sd.item[413]==0)
				sd.item[413]=1;//お知らせアイテム　欲しい用
			if(sd.item[414]==0)
				sd.item[414]=1;//おまけアイテム　使えない用
			if(sd.item[416]==0)
				sd.item[416]=1;//猫袋
			if(sd.item[417]==0)
				sd.item[417]=1;//変更できる
			if(sd.item[418]==0)
				sd.item[418]=1;//変更できる
			if(sd.item[419]==0)
				sd.item[419]=1;//変更できる
			if(sd.item[272]==0)
				sd.item[272]=1;//お知らせアイテム　欲しい用
			if(sd.item[292]==0)
				sd.item[292]=1;//お知らせアイテム　欲しい用
			// When flag 8397 was carried over, flags 3499 and 7595 are set as well.
			if(GetFlag(8397)==1){
				SetFlag(3499);//オンのとき、強イベント消去当たりのみ通行用
				SetFlag(7595);//オンのとき、強イベント消去当たりのみ通行用

			}

		}
	}

	//--------break flag---------
	//Dataに参照し続けるのが嫌なのでsetとか
	public static void SetFlag(int pos) {
		// Flag numbers outside 0..FLAG_MAX-1 are ignored.
		if (pos >= FLAG_MAX || pos < 0) {
			return ;
		}
		// Byte pos/8, bit pos%8: flag 8347 is bit 3 of byte 1043.
		sd.map_flag[pos >> 3] |= (byte)(1 << (pos & 7));
	}
	public static void ResetFlag(int pos) {
		if (pos >= FLAG_MAX || pos < 0) {
			return ;
		}
		// Clears the bit by ANDing with the inverted mask.
		sd.map_flag[pos >> 3] &= (byte)~(1 << (pos & 7));
	}
	public static void ReverseFlag(int pos) {
		if (pos >= FLAG_MAX || pos < 0) {
			return ;
		}
		// Toggles the bit.
		sd.map_flag[pos >> 3] ^= (byte)(1 << (pos & 7));
	}
	public static byte GetFlag(int pos) {
		if (pos >= FLAG_MAX || pos < 0) {
			// Out-of-range reads give 2 instead of 0 or 1, so such a flag matches neither ==0 nor
			// ==1.
			return 2;
		}
		return (byte)((sd.map_flag[pos >> 3] >> (pos & 7)) & 1);
	}

	//パーツを取得してくる。
	public static BlockController GetBlockController(){
		// Returns the first inactive pooled block, or null while the pool is still being filled or
		// when all 640 are in use.
		for (int i = 0; i <  BLOCK_BANK; i++) {
			if (block[i] != null && block[i].gameObject.activeSelf == false) {
				return block[i];
			}
		}
		Debug.Log("GetBlockController:");
		return null;
	}
	public	static	string	ItemGetMess(int itemno){
		// Builds an item pickup message: a prefix by TYPE (txt[1] below 10, txt[2] below 30,
		// txt[3] below 100, none from 100 up), followed by the name.
		string sz = string.Empty;

		if(csv_item[itemno].TYPE<10){
			sz =txt[1];
		}else if(csv_item[itemno].TYPE<30){
			sz =txt[2];
		}else if(csv_item[itemno].TYPE<100){
			sz =txt[3];
		}
		sz += csv_item[itemno].NAME;

		// Types below 30 add txt[4] and each non-zero STR, DEF and SPD; STR 3, DEF 0, SPD 2 gives
		// "STR:3  SPD:2". Other types have "==" replaced by txt[5]. txt entries already had "=="
		// turned into line breaks, so only the item name can still contain it.
		if(csv_item[itemno].TYPE<30){
			sz += txt[4];
			if(csv_item[itemno].STR != 0){
				sz += "STR:"+csv_item[itemno].STR+"  ";
			}
			if(csv_item[itemno].DEF != 0){
				sz += "DEF:"+csv_item[itemno].DEF+"  ";
			}
			if(csv_item[itemno].SPD != 0){
				sz += "SPD:"+csv_item[itemno].SPD;
			}
		}else{
			sz = sz.Replace("==", txt[5]);
		}

		// The closing parenthesis is added for every type.
		sz += ")";
		return sz;
	}



	public static void DelAllEffect()
	{
		// Resets only effects that are currently active.
		for (int i = 0; i <  EFFECT_BANK; i++) {
			if (Eff[i] != null && Eff[i].gameObject.activeSelf == true) {
				Eff[i].Reset();
			}
		}
	}

	public static IEnumerator EffectSetPlayer(EFF_MOVE move, int userID, Vector3 pos, float rotf, float sclf , int num, float Rot, float Interval)
	{
		// Fires num effects fanned across Rot degrees and centred on rotf, Interval seconds apart.
		// Rot 90 with num 3 gives a 30-degree step, so the angles are rotf-30, rotf and rotf+30.
		// With num 0 the loop does not run.
		float Rr = Rot / num;
		//
		pos.z = 0;
		rotf -= (Rot - Rr) * 0.5f;
		//
		for(int i = 0; i < num; i ++)
		{
			PlayEffectDot (move, userID, pos, rotf + Rr * i, sclf);
			yield return new WaitForSeconds (Interval);
		}
	}
	public static IEnumerator EffectSet(EFF_MOVE move, int userID,Vector3 pos, float rotf,float sclf ,int num, float Rot, float Interval ,float delay)
	{
		// The pos and rotf arguments are overwritten: the fan is centred on the angle of the enemy
		// position minus the player position.
		float Rr = Rot / num;
		//
		pos = Enemy[userID].transform.position;
		pos.z = 0;
		Vector3 to_player_vec = pos-playercontroller.pos;
		rotf = Mathf.Atan2(to_player_vec.y , to_player_vec.x) * Mathf.Rad2Deg;
		rotf -= (Rot - Rr) * 0.5f;
		//
		if(delay>0.0f)
			yield return new WaitForSeconds (delay);

		// The enemy is tinted by MVNO 0, 1 or 2 while charging; colour values above 1 are used as
		// given.
		if(Enemy[userID].MVNO == 0){
			Enemy[userID].mySpriteRenderer.material.color = new Color(100, 50, 50, 1);
		}
		if(Enemy[userID].MVNO == 1){
			Enemy[userID].mySpriteRenderer.material.color = new Color(100, 100, 0, 1);
		}
		if(Enemy[userID].MVNO == 2){
			Enemy[userID].mySpriteRenderer.material.color = new Color(100, 0, 100, 1);
		}

		// An aura effect plays, then a wait of 0.75 s, or 1 s when isbig is non-zero.
		PlayEffectDot (EFF_MOVE.ENEMY_AURA, userID, pos, rotf, sclf);

		if(Enemy[userID].isbig==0)
			yield return new WaitForSeconds (0.75f);
		else
			yield return new WaitForSeconds (1.0f);

		// Stops if the enemy's state became 3 during the wait, and checks again before each shot.
		if(Enemy[userID].state == 3)yield break;

		Enemy[userID].mySpriteRenderer.material.color = new Color(100, 0, 0, 1);
		//
		pos = Enemy[userID].transform.position;
		// Shots start from where the enemy is now, but keep the angle taken before the delay.
		pos.z = 0;
		Sound.PlaySe("enemy_attack",-1);
		for(int i = 0; i < num; i ++)
		{
			if(Enemy[userID].state == 3)yield break;
			PlayEffectDot (move, userID, pos, rotf + Rr * i, sclf);
			yield return new WaitForSeconds (Interval);
		}
	}
	public static IEnumerator EffectSetRnd(EFF_MOVE move, int userID,Vector3 pos, float rotf,float sclf,Vector3 posR, float rotfR, float sclfR ,int num, float Rot, float Interval)
	{
		// Same centred fan as EffectSetPlayer, with each shot jittered by PlayEffectRnd.
		float Rr = Rot / num;
		//
		rotf -= (Rot - Rr) * 0.5f;
		//
		for(int i = 0; i < num; i ++)
		{
			PlayEffectRnd (move, userID, pos, rotf + Rr * i, sclf, posR, rotfR, sclfR);
			yield return new WaitForSeconds (Interval);
		}
	}

	public static void PlayEffectCld(EffectController oya){
		// Returns after the first free slot, so one call takes only one effect.
		for (int i = 0; i <  EFFECT_BANK; i++) {

			if (Eff[i] != null && Eff[i].gameObject.activeSelf == false) {
				Eff[i].SetChild(oya);
				return;//めっちゃ重要だったわw
			}
		}
		Debug.Log("PlayEffect:over");
	}
	//エフェクト生成
	public static void PlayEffectDot(EFF_MOVE move, int userID, Vector3 pos,float rotf,float sclf) {
		//エフェクト用意(2048バイトを上限（すぐ使うデータを持ってくるとは限らないとして+64"　アップ中の概念がないので、64個くらい上限あればいいのか）
		Vector3 rot = new Vector3(0,0,rotf);
		Vector3 scl = new Vector3(sclf,sclf,sclf);
		// Takes the first inactive effect; when none is free, the request is dropped and only a
		// log line is written.
		for (int i = 0; i <  EFFECT_BANK; i++) {
			//エフェクト生成してない所だったら
			if (Eff[i] != null && Eff[i].gameObject.activeSelf == false) {
				Eff[i].SetEffect(move,userID,pos,rot,scl);
				return;//めっちゃ重要だったわw
			}
		}
		Debug.Log("PlayEffect:over");
	}



	//エフェクト生成
	public static void PlayEffectOverLoad(EFF_MOVE move, int userID, Vector3 pos,float rotf,float sclf) {
		//エフェクト用意(2048バイトを上限（すぐ使うデータを持ってくるとは限らないとして+64"　アップ中の概念がないので、64個くらい上限あればいいのか）
		Vector3 rot = new Vector3(0,0,rotf);
		Vector3 scl = new Vector3(sclf,sclf,sclf);
		//同じエフェクトを一回しかださないように調整
		for (int i = 0; i <  EFFECT_BANK; i++) {
			// The first running effect with the same move type is restarted in place instead of a
			// second copy being added; a free slot is taken only when none of that type is
			// running.
			if(Eff[i]!=null && Eff[i].gameObject.activeSelf == true){//再生中
				if( Eff[i].movetype == move ){//同じエフェクトだったら
					Eff[i].Reset();
					Eff[i].SetEffect(move,userID,pos,rot,scl);
					return;//めっちゃ重要だったわw
				}
			}
		}
		//エフェクト生成してない所だったら
		for (int i = 0; i <  EFFECT_BANK; i++) {
			if (Eff[i] != null && Eff[i].gameObject.activeSelf == false) {
				Eff[i].SetEffect(move,userID,pos,rot,scl);
				return;//めっちゃ重要だったわw
			}
		}
		Debug.Log("PlayEffect:over");
	}


	//エフェクト生成
	public static void PlayEffectRnd(EFF_MOVE move, int userID, Vector3 pos, float rotf, float sclf, Vector3 posR, float rotfR, float sclfR) {
		// Each axis moves by a random amount within ±posR, and the rotation by ±rotfR.
		pos += new Vector3 (UnityEngine.Random.Range (-posR.x, posR.x), UnityEngine.Random.Range (-posR.y, posR.y), UnityEngine.Random.Range (-posR.z, posR.z));
		rotf += UnityEngine.Random.Range (-rotfR, rotfR);
		// Scale only grows, by 0 to sclfR.
		sclf += UnityEngine.Random.Range (0, sclfR);
		Vector3 rot = new Vector3(0,0,rotf);
		Vector3 scl = new Vector3(sclf,sclf,sclf);
		//エフェクト用意(2048バイトを上限（すぐ使うデータを持ってくるとは限らないとして+64"　アップ中の概念がないので、64個くらい上限あればいいのか）
		for (int i = 0; i <  EFFECT_BANK; i++) {
			//エフェクト生成してない所だったら
			if (Eff[i] != null && Eff[i].gameObject.activeSelf == false) {
				Eff[i].SetEffect(move,userID,pos,rot,scl);
				return;//めっちゃ重要だったわw
			}
		}
		Debug.Log("PlayEffect:over");
	}

	//エフェクト生成
	public static void PlayEffectAtt(EFF_MOVE move, int userID, Vector3 pos,float rotf,float sclf , Transform tr1,Transform tr2 = null) {
		//エフェクト用意(2048バイトを上限（すぐ使うデータを持ってくるとは限らないとして+64"　アップ中の概念がないので、64個くらい上限あればいいのか）
		Vector3 rot = new Vector3(0,0,rotf);
		Vector3 scl = new Vector3(sclf,sclf,sclf);
		for (int i = 0; i <  EFFECT_BANK; i++) {
			//エフェクト生成してない所だったら
			if (Eff[i] != null && Eff[i].gameObject.activeSelf == false) {
				Eff[i].SetEffect(move,userID,pos,rot,scl);
				// Attaches one or two transforms after the effect is set up.
				Eff[i].SetTransform(tr1,tr2);
				return;//めっちゃ重要だったわw
			}
		}
		Debug.Log("PlayEffect:over");
	}

	public static void PlayEffectBlockBlack(Vector3 pos,float rotf,float sclf ,Color color) {
		// rotf is ignored; the rotation is random from 0 to 360 degrees. A full pool drops the
		// request without a log line.
		Vector3 rot = new Vector3(0,0,UnityEngine.Random.Range(0.0f,360.0f));
		Vector3 scl = new Vector3(sclf,sclf,sclf);
		//エフェクト用意(2048バイトを上限（すぐ使うデータを持ってくるとは限らないとして+64"　アップ中の概念がないので、64個くらい上限あればいいのか）
		for (int i = 0; i <  EFFECT_BANK; i++) {

			if (Eff[i] != null && Eff[i].gameObject.activeSelf == false) {
				Eff[i].SetEffect_color(pos,rot,scl,color);
				return;//めっちゃ重要だったわw
			}
		}
	}

	//--------随時参照--------
	//スキル文字列
	public static string SkillName(int no){
		// Skill ids map to text entries 6 to 20; unknown ids show dashes.
		string r = "－－－";
		switch(no)
		{
			case 10:r = txt[6];break;//ファイア
			case 11:r = txt[7];break;//ヒール
			case 12:r = txt[8];break;//オートリカバリ
			case 15:r = txt[9];break;//ドットスペシャル
			case 16:r = txt[10];break;//フレイム
			case 17:r = txt[11];break;//加速爆弾
			case 18:r = txt[12];break;//ポケリン
			case 30:r = txt[13];break;//ハート
			case 31:r = txt[14];break;//愛子
			case 32:r = txt[15];break;//なかよしニャンニャン
			case 40:r = txt[16];break;//大盛りアップル
			case 41:r = txt[17];break;//進行度ブレッド
			case 42:r = txt[18];break;//なかよし運動
			case 43:r = txt[19];break;//アゲ転
			case 44:r = txt[20];break;//認知ミサイル

			default:break;
		}
		return r;
	}

	//スキルレベル
	public static int SkillLv(int no)
	{
		// The level comes from the item id: (no mod 21), divided by 5 for TYPE 3 items or by 4
		// otherwise, plus 1; ETC 10 forces level 1. Id 41 gives 20/4 = 5, level 6, and with TYPE 3
		// it gives 20/5 = 4, level 5.
		int lv = no%21;
		if(csv_item[no].TYPE==3)
			lv /=5;
		else
			lv /=4;

		if(csv_item[no].ETC == 10)lv=0;

		return 1+lv;
	}

	//スキルコスト
	public static int SkillCost(int no)
	{
		// Base cost per skill id (6 for unlisted ids, 0 for id 0), scaled by 0.25 + 0.75 * the
		// level of the item in equip[0] and truncated. Base 4 at level 1 stays 4; at level 2 it is
		// 4*1.75 = 7; base 25 at level 3 is 25*2.5 = 62.
		int r = 6;
		switch(no)
		{
			case 0:r = 0;break;

			case 10:r = 4;break;//ファイア
			case 11:r = 6;break;//ヒール
			case 12:r = 6;break;//オートリカバリ
			case 15:r = 4;break;//ドットスペシャル
			case 16:r = 25;break;//フレイム
			case 17:r = 6;break;//加速爆弾
			case 18:r = 30;break;//ポケリン
			case 30:r = 20;break;//ハート
			case 31:r = 15;break;//愛子
			case 32:r = 10;break;//なかよしニャンニャン
			case 40:r = 5;break;//大盛りアップル
			case 41:r = 7;break;//進行度ブレッド
			case 42:r = 6;break;//なかよし運動
			case 43:r = 15;break;//アゲ転
			case 44:r = 6;break;//認知ミサイル
			default:break;
		}
		//情報では6-15程度になる予定だが･･･　4-9,6-16
		r =(int)(r*(0.25f+(SkillLv(sd.equip[0])*0.75f)));
		return(r);
	}
	//
	public static void GetItem(int itemID)
	{
		// TYPE 41 items stop at a count of 2.
		if(csv_item[itemID].TYPE==41){
			if(sd.item[itemID]<2)
				sd.item[itemID]+=1;
		}else if(csv_item[itemID].TYPE==30){

			// The eight stat items can roll over. At 99, if their counter in etc[6..13] is below
			// 10, the counter goes up and the count restarts at 0, so the step below still adds
			// one and grants the stat. i_STR1 at 99 with etc[10] = 2 ends with etc[10] = 3, a
			// count of 1 and STR +3. Once the counter reaches 10, the item stays at 99 and gives
			// nothing more.
			if(sd.item[itemID]==99 && (
				itemID==i_HP1 && sd.etc[6]<10 || 
				itemID==i_MP1 && sd.etc[7]<10 || 
				itemID==i_HP2 && sd.etc[8]<10 || 
				itemID==i_MP2 && sd.etc[9]<10 || 
				itemID==i_STR1 &&  sd.etc[10]<10 || 
				itemID==i_DEF1 && sd.etc[11]<10 || 
				itemID==i_STR2 && sd.etc[12]<10 || 
				itemID==i_DEF2 && sd.etc[13]<10
			)){
				if(itemID==i_HP1)sd.etc[6]++;
				if(itemID==i_MP1)sd.etc[7]++;
				if(itemID==i_HP2)sd.etc[8]++;
				if(itemID==i_MP2)sd.etc[9]++;
				if(itemID==i_STR1)sd.etc[10]++;
				if(itemID==i_DEF1)sd.etc[11]++;
				if(itemID==i_STR2)sd.etc[12]++;
				if(itemID==i_DEF2)sd.etc[13]++;
			
			sd.item[itemID]=0;
			}

			// Gains per pickup: +3 from i_STR1, i_DEF1, i_HP1 and i_MP1, +1 from the second set of
			// these, +1 to all four stats from i_REA_ALL and +10 from i_REA_ALL2. Other TYPE 30
			// items only count up.
			if(sd.item[itemID]<99){
				sd.item[itemID]+=1;
				if(itemID==i_STR1)
					sd.str+=3;
				if(itemID==i_DEF1)
					sd.def+=3;
				if(itemID==i_STR2)
					sd.str+=1;
				if(itemID==i_DEF2)
					sd.def+=1;
				if(itemID==i_HP1)
					sd.maxhp+=3;
				if(itemID==i_MP1)
					sd.maxmp+=3;
				if(itemID==i_HP2)
					sd.maxhp+=1;
				if(itemID==i_MP2)
					sd.maxmp+=1;
				if(itemID==i_REA_ALL){
					sd.str+=1;
					sd.def+=1;
					sd.maxhp+=1;
					sd.maxmp+=1;
				}
				if(itemID==i_REA_ALL2){
					sd.str+=10;
					sd.def+=10;
					sd.maxhp+=10;
					sd.maxmp+=10;
				}
				// The bars are refreshed because max HP, max MP and stats may have changed.
				ui.SetGem();
				ui.SetSpBar();
				ui.SetHpBar(0);
			}
		
		}else{

			// All other types cap at 99.
			if(sd.item[itemID]<99){
				if(itemID==i_UP_COIN){
					// The magnet uses the count after this pickup: 0.7 * (1 + (n+1) * 0.5), so the
					// first pickup gives 1.05 and the second 1.4.
					playercontroller.magnet = 0.7f*(1.0f+(sd.item[i_UP_COIN]+1)*0.5f);
				}
				sd.item[itemID]+=1;
			}
		}
	}

	//カメラのブレ処理
	public static void QuakeCamera(float pow){
		// A new shake is applied only when the stored strength is below pow. The stored strength
		// is 0.6*pow, so repeating the same pow restarts the 0.5 s shake each time, while pow 5
		// during a stored 6 is ignored.
		if(fCameraQuake<pow){
			fCameraQuake = pow*0.6f;
			fCameraQuakeTime = 0.5f;
			fCameraQuakeVec = new Vector3 (0.0f, 1.0f, 0.0f);
		}

	}

	//---------------計算系-----------
	public static float LineDistance(Vector2 line1, Vector2 line2, Vector2 point){
		//任意の２点からこの2点の直線上で一番短い距離になる点を求める　2点が同じだったら点と２点の距離を求める
		float ax = line2.x - line1.x; 
		// Shortest distance from point to the segment line1-line2, found by projecting the point
		// onto it and clamping the projection to the ends.
		float ay = line2.y - line1.y; 
		float b2 = ax * ax + ay * ay; 
		// A zero-length segment falls back to plain point-to-point distance.
		if (b2 == 0.0f) { 
			return Mathf.Sqrt((line1.x - point.x) * (line1.x - point.x) + (line1.y - point.y) * (line1.y - point.y)); 
		} 
		float t = ax * (line1.x - point.x) + ay * (line1.y - point.y); 
		// Projection parameter along the segment, clamped to 0..1. For (0,0)-(10,0) and point
		// (5,3), t is -50 and tika 0.5, so the nearest point is (5,0) and the result 3. For point
		// (-4,3), tika is -0.4, clamped to 0, and the result is 5.
		float tika=-(t / b2);
		if ( tika < 0) { tika = 0.0f; } 
		if ( tika > 1) { tika = 1; }

		float __x = tika * ax + line1.x; 
		float __y = tika * ay + line1.y; 
		return Mathf.Sqrt((__x - point.x) * (__x - point.x) + (__y - point.y) * (__y - point.y));

	}
}
