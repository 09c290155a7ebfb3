/*
 * Builds in code the scene objects, prefabs and Canvas that UIController and the game scripts
 * expect, and wires the buttons to their handlers. It then reads text commands from standard input
 * and plays the game with them. Run turns each command into pointer, key or button input, steps
 * the game through Host, and waits in Ready until Busy reports that the game expects input again.
 * Look prints what is on screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

//はじめ：Unityのシーンが持つものを作ってボタンをつなぎ、打った命令で遊ぶ
public static class Game {
	public const int SETTINGS_LABEL = 30;//設定ボタンが呼ぶイベント
	const int FRAMES = 30;//命令ごとに進めるフレーム数
	/// <summary>
	/// Indexed by (int)Data.is_state. TOWN and MENU are aliases, so STATE has seven distinct
	/// values, FIELD through GAME_OVER, in this order.
	/// </summary>
	static readonly string[] STATE_NAME = {"FIELD", "MENU", "EVENT", "BATTLE_START", "BATTLE", "BATTLE_END", "GAME_OVER"};
	static UIController ui;
	static Button no_button;
	static GameObject canvas, town_base, menu_base_move, main_menu, list_menu;

	public static void Main(string[] args){
		Build();
		Frames(120);
		// The "> " prompt appears only when input is not redirected.
		bool prompt = !Console.IsInputRedirected;
		string line;
		while(!Host.quit){
			if(prompt){ Console.Write("> "); }
			// End of input leaves the loop just as quit does.
			if((line = Console.ReadLine()) == null){ break; }
			string output = Run(line);
			if(output != string.Empty){ Console.WriteLine(output); }
		}
		PlayerPrefs.Save();
	}

	//シーンを作る（テストも同じものを使う）
	public static void Build(){
		Host.Reset();
		//新しく起動したときと同じにする
		Fresh(typeof(Data), typeof(Sound));

		//プレハブ
		GameObject block = Host.Asset("Prefabs/Block00", false, typeof(SpriteRenderer), typeof(BlockController));
		block.transform.localScale = new Vector3(20.2f, 20.2f, 1f);
		Host.Asset("Prefabs/EffDot", true, typeof(SpriteRenderer), typeof(EffectController));
		Host.Asset("Prefabs/Map00", true, typeof(SpriteRenderer));
		Host.Asset("Prefabs/Map01", true, typeof(SpriteRenderer));
		Host.Asset("Enemys/mon_Shadow", true, typeof(SpriteRenderer));
		Host.Asset("Enemys/mon0", true, typeof(SpriteRenderer), typeof(BlockRoot));

		//カメラ
		GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(ScreenOverlay), typeof(CameraController));
		cam.tag = "MainCamera";
		cam.GetComponent<Camera>().fieldOfView = 85f;//敵の並びがどれも舞台に収まる広さ
		GameObject back = Child("BattleBack", cam, typeof(SpriteRenderer));
		//プレイヤー
		GameObject player = new GameObject("Player", typeof(PlayerController), typeof(TrailRenderer));
		player.tag = "Player";
		player.transform.localScale = new Vector3(6, 6, 6);
		Child("head", player, typeof(SpriteRenderer));
		Child("body", player, typeof(SpriteRenderer));
		Child("weapon", player, typeof(SpriteRenderer));
		new GameObject("MapBase");
		new GameObject("back");
		new GameObject("Effect", typeof(EffectRoot));

		BuildCanvas();

		//システム（全部そろってから動かす）
		GameObject sys = new GameObject("System");
		// Components added while System is inactive start only at SetActive(true), so they wake in
		// the order they were added, with Battle_BackBmp and the Canvas already set.
		sys.SetActive(false);
		sys.AddComponent<EventRoot>().Battle_BackBmp = back;
		sys.AddComponent<Data>();
		sys.AddComponent<TMXLoader>();
		sys.AddComponent<UnityAdsController>();
		sys.SetActive(true);
	}

	//static変数を起動したときの値に戻す（最初に覚えておく）
	static Dictionary<FieldInfo, object> initial;
	/// <summary>
	/// The first call records every non-const static field, public or private, of the given types.
	/// Each later call ignores its arguments and writes the recorded values back.
	/// </summary>
	static void Fresh(params Type[] types){
		if(initial != null){
			foreach(KeyValuePair<FieldInfo, object> v in initial){ v.Key.SetValue(null, v.Value); }
			return;
		}
		initial = new Dictionary<FieldInfo, object>();
		foreach(Type t in types){
			foreach(FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)){
				if(!f.IsLiteral){ initial[f] = f.GetValue(null); }
			}
		}
	}

	static GameObject Child(string name, GameObject parent, params Type[] types){
		GameObject obj = new GameObject(name, types);
		obj.transform.SetParent(parent.transform, false);
		return obj;
	}
	static GameObject UI(string name, GameObject parent, params Type[] types){
		Type[] all = new Type[types.Length + 1];
		all[0] = typeof(RectTransform);
		types.CopyTo(all, 1);
		return Child(name, parent, all);
	}
	//アイコンのボタン（ゲージとアイコンつき）
	static GameObject ItemIcon(string name, GameObject parent, params Type[] types){
		GameObject obj = UI(name, parent, types);
		UI("gauge", obj, typeof(Image));
		UI("icon", obj, typeof(Image));
		return obj;
	}
	static void Pos(GameObject obj, float x, float y){
		obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
	}

	//Canvas：UIControllerのSerializeFieldを全部そろえる
	static void BuildCanvas(){
		canvas = new GameObject("Canvas", typeof(RectTransform));
		Dictionary<string, GameObject> objs = new Dictionary<string, GameObject>();
		// A repeated name overwrites the earlier entry. Keys must match UIController's serialized
		// field names.
		Action<string, GameObject> add = (name, obj) => objs[name] = obj;
		foreach(string name in new[]{"menu_UP", "menu_DOWN", "backLine0", "backLine1", "menu_back", "event_back", "face_image"}){
			add(name, UI(name, canvas, typeof(Image)));
		}
		foreach(string name in new[]{"HP_Bar", "HP_Bar_Back", "SP_Bar"}){
			add(name, UI(name, canvas, typeof(Slider)));
		}
		add("HP_Bar_Back_image", UI("HP_Bar_Back_image", objs["HP_Bar_Back"], typeof(Image)));
		foreach(string name in new[]{"Stamina_Text", "coinText", "gemText", "status_message", "banner_message", "combo_message"}){
			add(name, UI(name, canvas, typeof(Text)));
		}
		GameObject meswindow = UI("meswindow", canvas, typeof(Image));
		add("meswindow", meswindow);
		add("message", UI("message", meswindow, typeof(Text)));
		add("item_mess", ItemIcon("item_mess", meswindow, typeof(Image), typeof(ItemController)));
		add("YES_button", UI("YES_button", canvas, typeof(Image), typeof(Button)));
		add("NO_button", UI("NO_button", canvas, typeof(Image), typeof(Button)));
		add("Left_button", UI("Left_button", canvas, typeof(Image), typeof(Button)));
		add("Right_button", UI("Right_button", canvas, typeof(Image), typeof(Button)));
		add("zoom_button", UI("zoom_button", canvas, typeof(Image), typeof(Button)));
		add("sub_menu_base", UI("sub_menu_base", canvas, typeof(Image), typeof(Button)));
		foreach(string name in new[]{"sword", "armor", "helm"}){
			GameObject button = UI(name + "_button", canvas, typeof(Image), typeof(Button));
			add(name + "_button", button);
			add("item_" + name, ItemIcon("item_" + name, button, typeof(Image), typeof(ItemController)));
		}
		//町のボタン
		town_base = UI("town_base", canvas);
		add("town_base", town_base);
		Pos(town_base, -600, -655);
		foreach(string name in new[]{"shop_button", "talk_button", "inn_button"}){
			add(name, UI(name, town_base, typeof(Image), typeof(Button)));
		}
		//サブメニュー
		menu_base_move = UI("menu_base_move", canvas);
		add("menu_base_move", menu_base_move);
		Pos(menu_base_move, 410, 700);
		add("sub_menu_item", UI("sub_menu_item", menu_base_move, typeof(Image), typeof(Button)));
		add("sub_menu_option", UI("sub_menu_option", menu_base_move, typeof(Image), typeof(Button)));
		GameObject soul = UI("sub_menu_soul", menu_base_move);
		add("sub_menu_soul", soul);
		foreach(string name in new[]{"cards_button", "talk_log_button", "sign_log_button"}){
			// These buttons, like the option buttons below, are not added to objs; Wire finds them
			// by name.
			UI(name, soul, typeof(Image), typeof(Button));
		}
		foreach(string name in new[]{"btn_volume", "btn_BGMUP", "btn_BGMDOWN", "btn_SEUP", "btn_SEDOWN", "btn_zoom", "Button_Privacy_Policy", "GameEnd"}){
			UI(name, menu_base_move, typeof(Image), typeof(Button));
		}
		//アイテムのメニュー
		main_menu = UI("main_menu", canvas);
		add("main_menu", main_menu);
		Pos(main_menu, 0, -1400);
		// Wire gives child i the handler OnClickItem(i); the item command and Look use the same
		// index.
		for(int i = 0; i < 68; i++){
			ItemIcon("item" + i, main_menu, typeof(Button), typeof(Image), typeof(ItemController));
		}
		//リスト
		GameObject list_base = UI("list_base", canvas);
		add("list_base", list_base);
		Pos(list_base, 0, -1400);
		list_menu = UI("list_menu", list_base, typeof(GridLayoutGroup));
		add("list_menu", list_menu);
		GameObject row = Host.Asset("Prefabs/ListRow", true, typeof(RectTransform), typeof(Button), typeof(Image), typeof(ListController));
		UI("coin", row, typeof(Image));
		UI("Text1", row, typeof(Text));
		UI("Text2", row, typeof(Text));
		ItemIcon("item_list", row, typeof(Image), typeof(ItemController));
		add("ListPrefab", row);

		//最初に見えていないもの
		foreach(string name in new[]{"meswindow", "face_image", "event_back", "menu_back", "item_mess", "status_message", "YES_button", "NO_button", "Left_button", "Right_button", "list_base", "sub_menu_item", "sub_menu_option", "sub_menu_soul"}){
			objs[name].SetActive(false);
		}

		//シーンの保存値をUIControllerに入れる
		ui = canvas.AddComponent<UIController>();
		// Fills each [SerializeField] field by its type. A GameObject field gets the same-named
		// entry, Sprite[] and Material fields get new objects, and any other type gets that
		// component of the same-named object. A field name missing from objs throws
		// KeyNotFoundException.
		foreach(FieldInfo f in typeof(UIController).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)){
			if(f.GetCustomAttribute<SerializeField>() == null){ continue; }
			if(f.FieldType == typeof(GameObject)){
				f.SetValue(ui, objs[f.Name]);
			}else if(f.FieldType == typeof(Sprite[])){
				// window_sprites gets 4 sprites and every other Sprite[] field gets 14, named
				// after the field plus an index, as in window_sprites0.
				Sprite[] sprites = new Sprite[f.Name == "window_sprites" ? 4 : 14];
				for(int i = 0; i < sprites.Length; i++){ sprites[i] = new Sprite(f.Name + i); }
				f.SetValue(ui, sprites);
			}else if(f.FieldType == typeof(Material)){
				f.SetValue(ui, new Material());
			}else{
				f.SetValue(ui, typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(f.FieldType).Invoke(objs[f.Name], null));
			}
		}
		// Kept for Busy, which treats a yes/no choice with an interactable NO button as waiting
		// for input.
		no_button = objs["NO_button"].GetComponent<Button>();
		Wire();
	}

	//インスペクタでつないだボタン
	static void Wire(){
		On("shop_button", ui.ShopButton);
		On("talk_button", ui.TalKButton);
		On("inn_button", ui.InnButton);
		On("zoom_button", ui.ZoomCamera);
		On("sword_button", () => ui.ButtonEquip(0));
		On("armor_button", () => ui.ButtonEquip(1));
		On("helm_button", () => ui.ButtonEquip(2));
		On("sub_menu_base", ui.SubMenuButton);
		On("sub_menu_item", () => ui.ButtonEquip(3));
		On("cards_button", () => ui.ButtonEquip(4));
		On("talk_log_button", () => ui.ButtonEquip(5));
		On("sign_log_button", () => ui.ButtonEquip(6));
		// The option button starts the settings event through EventRoot instead of a UIController
		// handler.
		On("sub_menu_option", () => Data.eventroot.DirectEvent(SETTINGS_LABEL));
		On("YES_button", ui.ButtonYES);
		On("NO_button", ui.ButtonNO);
		On("Left_button", () => ui.btn_LR(0));
		On("Right_button", () => ui.btn_LR(1));
		On("btn_volume", ui.btn_volume);
		On("btn_BGMUP", ui.btn_BGMUP);
		On("btn_BGMDOWN", ui.btn_BGMDOWN);
		On("btn_SEUP", ui.btn_SEUP);
		On("btn_SEDOWN", ui.btn_SEDOWN);
		On("btn_zoom", ui.btn_zoom);
		On("Button_Privacy_Policy", ui.Button_Privacy_Policy);
		On("GameEnd", ui.GameEnd);
		for(int i = 0; i < 68; i++){
			// Copies i so each listener keeps its own index. Without the copy, every lambda would
			// capture the shared loop variable and see 68.
			int n = i;
			main_menu.transform.GetChild(i).GetComponent<Button>().onClick.AddListener(() => ui.OnClickItem(n));
		}
	}
	static void On(string name, UnityEngine.Events.UnityAction call){
		Find(canvas.transform, name).GetComponent<Button>().onClick.AddListener(call);
	}
	/// <summary>
	/// Depth-first search that checks t before its children and returns the first object with that
	/// name, or null.
	/// </summary>
	static Transform Find(Transform t, string name){
		if(t.gameObject.name == name){ return t; }
		for(int i = 0; i < t.childCount; i++){
			Transform found = Find(t.GetChild(i), name);
			if(found != null){ return found; }
		}
		return null;
	}

	public static void Frames(int n){
		// Stops early once quit is set.
		for(int i = 0; i < n && !Host.quit; i++){ Host.Step(); }
	}
	//ゲームが次の操作を待つまで（演出、メッセージ、バトルの入り。長くても30秒）
	static void Ready(){
		int i = 0;
		// Steps while Busy holds, for at most 1800 steps. If it waited at all, FRAMES more steps
		// follow; if the game was already idle, it returns at once.
		for(; i < 1800 && !Host.quit && Busy(); i++){ Host.Step(); }
		//メッセージが出るまで
		if(i > 0){ Frames(FRAMES); }
	}
	static bool Busy(){
		EventRoot e = Data.eventroot;
		// Busy holds while the player's time is above zero, a battle is starting, step is 6, 7, 10
		// or at least 20, or an event runs without next_ok, unless an interactable NO choice is
		// showing.
		return Data.playercontroller.time > 0 || Data.is_state == STATE.BATTLE_START || e.step >= 20 || e.step == 6 || e.step == 7 || e.step == 10 ||
			((Data.is_state == STATE.EVENT_1 || e.step != 0) && !e.next_ok && !(ui.isYesNo() && no_button.interactable));
	}

	//画面のまん中
	static float CX { get { return Screen.width / 2f; } }
	static float CY { get { return Screen.height / 2f; } }

	//命令を一つ実行する。lookの時は画面の内容を返す
	public static string Run(string line){
		string[] w = line.Trim().Split(new[]{' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);
		if(w.Length == 0){ return string.Empty; }
		// Input commands wait first, so they are never sent while Busy holds.
		if(w[0] == "tap" || w[0] == "swipe" || w[0] == "drag"){ Ready(); }
		switch(w[0]){
		case "tap":
			// Coordinates are used only when both are given, so "tap 100" taps the center.
			// Unparsable numbers become 0.
			float x = w.Length >= 3 ? F(w[1]) : CX, y = w.Length >= 3 ? F(w[2]) : CY;
			Host.PointerDown(x, y);
			// The click area is pressed, held for one step and released.
			Data.playercontroller.ClickAreaDown();
			Frames(1);
			Data.playercontroller.ClickAreaUp();
			break;
		case "swipe":
			// Each direction becomes a unit vector, scaled to 100 pixels below. Any other word
			// gives zero and the usage text.
			Vector2 d = w.Length < 2 ? Vector2.zero : w[1] == "up" ? new Vector2(0, 1) : w[1] == "down" ? new Vector2(0, -1) : w[1] == "left" ? new Vector2(-1, 0) : w[1] == "right" ? new Vector2(1, 0) : Vector2.zero;
			if(d.magnitude == 0){ return "swipe up|down|left|right"; }
			Drag(d * 100);
			break;
		case "drag":
			if(w.Length < 3){ return "drag DX DY"; }
			Drag(new Vector2(F(w[1]), F(w[2])));
			break;
		case "press":
			if(w.Length < 2){ return "press NAME"; }
			Button b = Pressable(w[1]);
			if(b == null){ return "no button " + w[1]; }
			// Invokes the listeners directly; Pressable has already checked that the button is
			// visible and interactable.
			b.onClick.Invoke();
			break;
		case "item":
		case "list":
			GameObject parent = (w[0] == "item") ? main_menu : list_menu;
			int n;
			if(w.Length < 2 || !int.TryParse(w[1], out n)){ return w[0] + " N"; }
			// The menu must be active and n a valid child index, and that button must be visible
			// and interactable; otherwise the command only reports failure.
			Button button = (parent.activeInHierarchy && n >= 0 && n < parent.transform.childCount) ? parent.transform.GetChild(n).GetComponent<Button>() : null;
			if(button == null || !button.gameObject.activeInHierarchy || !button.interactable){ return "no " + w[0] + " " + n; }
			button.onClick.Invoke();
			break;
		case "key":
			if(w.Length < 2){ return "key NAME"; }
			// Holds the key for FRAMES steps, releases it and waits in Ready, returning without
			// the shared tail below.
			Host.KeyDown(w[1]);
			Frames(FRAMES);
			Host.KeyUp(w[1]);
			Ready();
			return string.Empty;
		case "wait":
			if(w.Length < 2){ return "wait SECONDS"; }
			// Converts seconds to steps at 60 per second, truncated: "wait 0.5" runs 30 steps, and
			// a negative value runs none.
			Frames((int)(F(w[1]) * 60));
			return string.Empty;
		case "look":
			return Look();
		case "quit":
			Host.quit = true;
			return string.Empty;
		default:
			return "commands: tap [X Y], swipe up|down|left|right, drag DX DY, press NAME, item N, list N, key NAME, wait SECONDS, look, quit";
		}
		// Shared tail for tap, swipe, drag, press, item and list: FRAMES steps, then Ready.
		Frames(FRAMES);
		Ready();
		return string.Empty;
	}
	static float F(string s){
		float v;
		// Uses the invariant culture so "1.5" parses under any locale; text that does not parse
		// gives 0.
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
	}

	//まん中から押したまま動かして離す
	static void Drag(Vector2 d){
		// Presses at the center, waits 2 steps, moves by d, waits 2 more steps and releases.
		Host.PointerDown(CX, CY);
		Data.playercontroller.ClickAreaDown();
		Frames(2);
		Host.PointerMove(CX + d.x, CY + d.y);
		Frames(2);
		Data.playercontroller.ClickAreaUp();
	}

	//押せるボタン（見えていて押せる状態）
	static Button Pressable(string name){
		foreach(Button b in canvas.GetComponentsInChildren<Button>()){
			if(b.gameObject.name == name && b.interactable && OnScreen(b)){ return b; }
		}
		return null;
	}
	/// <summary>
	/// Item and list buttons never count, since the item and list commands reach them. Town buttons
	/// count while town_base x is above -590, and shop and talk only above -300: at x = -400, only
	/// inn_button counts. Buttons under menu_base_move count only while its y is below 600, so the
	/// submenu, placed at 700, starts off screen.
	/// </summary>
	static bool OnScreen(Button b){
		if(b.transform.parent == main_menu.transform || b.transform.parent == list_menu.transform){ return false; }
		float tx = town_base.GetComponent<RectTransform>().anchoredPosition.x;
		if(b.transform.parent == town_base.transform){
			return tx > -590 && (tx > -300 || b.gameObject.name == "inn_button");
		}
		for(Transform t = b.transform; t != null; t = t.parent){
			if(t == menu_base_move.transform){ return menu_base_move.GetComponent<RectTransform>().anchoredPosition.y < 600; }
		}
		return true;
	}

	/// <summary>
	/// Turns null into empty, drops carriage returns and outer newlines, and indents inner lines by
	/// four spaces: "a\r\nb\n" gives "a\n    b".
	/// </summary>
	static string Clean(string s){
		return (s ?? string.Empty).Replace("\r", string.Empty).Trim('\n').Replace("\n", "\n    ");
	}

	//画面に見えているもの
	public static string Look(){
		StringBuilder sb = new StringBuilder();
		Data.SaveData sd = Data.sd;
		sb.AppendFormat("[{0}] map {1},{2}  HP {3}/{4}  MP {5}/{6}  SP {7}%  gold {8}\n", STATE_NAME[(int)Data.is_state], Data.PosX, Data.PosY, sd.hp, sd.maxhp, sd.mp, sd.maxmp, sd.sp_skill / 100, sd.gold);
		foreach(Text t in canvas.GetComponentsInChildren<Text>()){
			// Skips empty texts; list row texts are printed in the list section instead.
			if(t.text == string.Empty || t.transform.IsChildOf(list_menu.transform)){ continue; }
			sb.Append(t.gameObject.name).Append(": ").Append(Clean(t.text)).Append('\n');
		}
		List<string> buttons = new List<string>();
		foreach(Button b in canvas.GetComponentsInChildren<Button>()){
			if(!OnScreen(b)){ continue; }
			// Buttons that are visible but cannot be pressed are shown in parentheses.
			buttons.Add(b.interactable ? b.gameObject.name : "(" + b.gameObject.name + ")");
		}
		sb.Append("buttons: ").Append(string.Join(" ", buttons)).Append('\n');
		if(main_menu.activeInHierarchy){
			for(int i = 0; i < main_menu.transform.childCount; i++){
				Transform t = main_menu.transform.GetChild(i);
				// Lists only active item buttons, each with its name on one line, the count from
				// sd.item, and "(locked)" when not interactable.
				if(!t.gameObject.activeSelf){ continue; }
				int no = t.GetComponent<ItemController>().item_no;
				sb.AppendFormat("item {0}: {1} x{2}{3}\n", i, Clean(Data.csv_item[no].NAME).Replace("\n    ", " "), sd.item[no], t.GetComponent<Button>().interactable ? string.Empty : " (locked)");
			}
		}
		if(list_menu.activeInHierarchy){
			for(int i = 0; i < list_menu.transform.childCount; i++){
				Transform t = list_menu.transform.GetChild(i);
				sb.AppendFormat("list {0}: {1} | {2}\n", i, Clean(t.FindChild("Text1").GetComponent<Text>().text), Clean(t.FindChild("Text2").GetComponent<Text>().text));
			}
		}
		// Skips empty enemy slots but keeps the slot index in the output.
		for(int i = 0; i < Data.nEnemyCountMAX; i++){
			BlockRoot e = Data.Enemy[i];
			if(e == null){ continue; }
			sb.AppendFormat("enemy {0}: {1} (id {2}) blocks {3}\n", i, Data.en[e.ID].NAME, e.ID, e.block_num);
		}
		return sb.ToString().TrimEnd('\n');
	}
}
