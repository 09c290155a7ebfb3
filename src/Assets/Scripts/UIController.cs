/*
 * Drives the game's on-screen interface: the sliding top and bottom bars, a small submenu panel,
 * an item grid for equipment and items, list menus built from prefab rows, the town button bar,
 * the HP, SP, coin and gem readouts, and a timed message window with an optional face portrait and
 * event backdrop. Every animation goes through iTwe, which has iTween tween a number, call a named
 * Update* method each frame and a named Complete* method at the end. The Complete* callbacks clear
 * the domovewin lock and advance small state counters (OpenMenu, OpenEtcMenu, OpenTown); a menu
 * requested while another is closing is parked in MenuNo_next and opened by the close callback.
 * SetMessage queues text and Update plays it over a 0–1 fade-out and 1–2 fade-in timeline held in
 * MessageCount. Game state, saved values and flags are read and written through static members of
 * Data.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{	// マップ、メニュー、メッセージとか
	/// <summary>
	/// Menu to open once the current one has finished sliding shut: -1 means none, -2 closes
	/// without clearing the message (CloseWindow skips SetMessage(null) for it), 10 the shop list,
	/// 11 the talk list, and any other value is passed to ButtonEquip by the Complete*Move
	/// callbacks.
	/// </summary>
	public int MenuNo_next=-1;
	/// <summary>
	/// Multiplier on Time.deltaTime for how fast MessageCount grows; at 4 each half of the timeline
	/// takes a quarter second, and 100 (set for item -10) makes Update skip the fade-out branch.
	/// </summary>
	float MessageSpeed=4;
	/// <summary>
	/// While false, Update returns at once; SetMessage clears it when a field message starts
	/// dimming the backdrop, and CompleteMenuBack sets it again after a fade-in, so the text waits
	/// for the dim to finish.
	/// </summary>
	bool EventStart=true;
	/// <summary>
	/// Vertical offset used by the centred message layouts (yes/no, event text and item windows).
	/// </summary>
	int event_y=75;
	[SerializeField][Header("基本ゲームオブジェ")] GameObject menu_UP;
	[SerializeField] GameObject menu_DOWN;
	[SerializeField] GameObject main_menu;
	[SerializeField] GameObject list_menu;
	[SerializeField] GameObject list_base;
	[SerializeField] GameObject town_base;
	[SerializeField] GameObject menu_base_move;
	[SerializeField] Button sub_menu_base;
	[SerializeField] Button sub_menu_item;
	[SerializeField] GameObject sub_menu_soul;
	[SerializeField] Button sub_menu_option;
	[SerializeField] Image menu_back;
	
	[SerializeField] [Header("装飾系")] Image backLine0;
	[SerializeField] Image backLine1;
	[SerializeField] Text Stamina_Text;
	[SerializeField] Slider HP_Bar;
	[SerializeField] Slider HP_Bar_Back;
	[SerializeField]Image HP_Bar_Back_image;
	[SerializeField] Text coinText;
	[SerializeField] Text gemText;
	[SerializeField] Slider SP_Bar;

	[SerializeField] [Header("メッセージ系")]Text message;
	[SerializeField]Image meswindow;
	
	[SerializeField]ItemController item_mess;
	[SerializeField]public Sprite[] window_sprites;
	[SerializeField]public Sprite[] ui_sprites;
	[SerializeField]Image face_image;
	[SerializeField]Image event_back;
	
	[SerializeField] [Header("ボタン系")] Button zoom_button;
	[SerializeField] Button shop_button;
	[SerializeField] Button talk_button;
	[SerializeField] Button inn_button;
	
	[SerializeField] Button sword_button;
	[SerializeField] Button armor_button;
	[SerializeField] Button helm_button;
	[SerializeField] ItemController item_sword;
	[SerializeField] ItemController item_armor;
	[SerializeField] ItemController item_helm;
	
	[SerializeField] Button YES_button;
	[SerializeField] Button NO_button;
	[SerializeField] Button Left_button;
	[SerializeField] Button Right_button;

	[SerializeField] GameObject ListPrefab;
	[SerializeField] Text status_message;
	[SerializeField] Text banner_message;
	[SerializeField] Text combo_message;

	/// <summary>
	/// Number of live rows in list_list; the rows are instantiated from ListPrefab when a list
	/// opens and destroyed in CompleteListMove.
	/// </summary>
	int listnum=0;
	ListController[] list_list;
	/// <summary>
	/// Fixed grid of ItemController slots under main_menu; menus reuse it by switching slots on or
	/// off and calling SetItem with a new item number.
	/// </summary>
	ItemController[] item_list;
	Image i_Arrow;
	Image i_Inn;
	Image i_Shop;
	Image i_Bar;
	RectTransform menu_pos;
	RectTransform mess_pos;
	RectTransform text_pos;
	RectTransform list_pos;
	RectTransform town_pos;
	
	RectTransform status_pos;
	RectTransform etc_pos;
	RectTransform menu_up_pos;
	RectTransform menu_down_pos;
	
	[SerializeField]public Material material_hutuu;
	[SerializeField]public Material material_kasan;
	float status_pos_x;
	/// <summary>
	/// True while a menu or list panel is sliding; most buttons return early while it is set, and
	/// CompleteListMove and CompleteMenuMove clear it.
	/// </summary>
	bool domovewin=false;
	/// <summary>
	/// 0 when no main menu or list is open, 1 when one is.
	/// </summary>
	int OpenMenu = 0;
	/// <summary>
	/// Which view is open: 0–2 the equipment slots, 3 and 4 item grids, 10 the shop list, 11 the
	/// talk and sign lists (views 5 and 6 also switch it to 11).
	/// </summary>
	int MenuNo=0;
	/// <summary>
	/// 0 when the town bar is hidden or sliding away, 1 once TownOpen has shown it.
	/// </summary>
	int OpenTown = 0;
	/// <summary>
	/// Submenu state: 0 closed, 1 sliding in, 2 open, 3 sliding out; CompleteEtcMove moves 1 to 2
	/// and 3 to 0.
	/// </summary>
	int OpenEtcMenu=0;
	/// <summary>
	/// Seconds Update waits before advancing the message timeline; set to 1.5 when a portrait first
	/// fades in.
	/// </summary>
	float Messagedelay=0;
	float MessageCount=0;
	/// <summary>
	/// Text waiting to be laid out once the fade-out reaches 1; "end" hides the window and null
	/// means the current text is already in place.
	/// </summary>
	string nextMessage;
	/// <summary>
	/// The item argument of the last SetMessage call, which Update uses to pick a layout: -2
	/// yes/no, -1, -3, -4 and -5 small top-anchored windows, 0 and other non-positive values
	/// centred event text, 999 an item window without icon, and other positive values an item
	/// window with that item's icon.
	/// </summary>
	int ItemMessage;
	public bool MessageSlow=false;
	/// <summary>
	/// Portrait number wanted for the next message; 0 means none and 100 means reset to none.
	/// </summary>
	public int nestFace=0;
	/// <summary>
	/// Portrait currently shown; -2 marks the first message of a sequence started from the field, 0
	/// means none.
	/// </summary>
	public int Face=0;
	/// <summary>
	/// Item number whose own STR, DEF and SPD SetStatusWin shows in brackets; 0 shows plain totals.
	/// </summary>
	int clickItem=0;
	/// <summary>
	/// Page 0–4 of the item grid in view 4, wrapped around by btn_LR.
	/// </summary>
	int page;
	/// <summary>
	/// One-bit carries per equipment type used by UpdateEquip to add half an experience point per
	/// upgrade item: with 3 upgrade items the carry toggles 1,0,1… so the bonus runs 2,1,2,1…,
	/// averaging 1.5 per call.
	/// </summary>
	int UP_WS,UP_WB,UP_WL,UP_WR,UP_A1,UP_A2,UP_H1,UP_H2;
	/// <summary>
	/// Caches the RectTransforms the tween callbacks move, then hides the main grid and parks the
	/// bars and texts at their start values.
	/// </summary>
	void Start()
	{
		menu_pos=main_menu.GetComponent<RectTransform>();
		mess_pos=meswindow.gameObject.GetComponent<RectTransform>();
		text_pos=message.gameObject.GetComponent<RectTransform>();

		etc_pos=menu_base_move.GetComponent<RectTransform>();
		menu_up_pos=menu_UP.GetComponent<RectTransform>();
		menu_down_pos=menu_DOWN.GetComponent<RectTransform>();
		
		town_pos=town_base.GetComponent<RectTransform>();
		status_pos=status_message.GetComponent<RectTransform>();
		list_pos=list_base.GetComponent<RectTransform>();
		list_list=new ListController[32];
		listnum=0;
		// The same etc[5]%10==1 test also picks smaller fonts in Update, so the status panel x and
		// message sizes switch together.
		if(Data.sd.etc[5]%10==1){
			status_pos_x=140;
		}else{
			status_pos_x=160;
		}
		// Runs before main_menu is deactivated below, since GetComponentsInChildren without an
		// includeInactive argument skips inactive objects; the grid fills in ButtonEquip index up
		// to 68 slots, so main_menu needs at least that many active ItemController children here.
		item_list=main_menu.GetComponentsInChildren<ItemController>();
		i_Shop=shop_button.gameObject.GetComponent<Image>();
		i_Bar = talk_button.gameObject.GetComponent<Image>();
		i_Arrow=zoom_button.gameObject.GetComponent<Image>();
		i_Inn = inn_button.gameObject.GetComponent<Image>();
		// お知らせを消すのが出来ないので最初から消しておく
		main_menu.SetActive(false);

		// The bars start at the same rest positions UpDownMenu_out animates back to.
		menu_up_pos.anchoredPosition=new Vector2(0,-500);
		menu_down_pos.anchoredPosition=new Vector2(0,550);
		banner_message.text=string.Empty;
		combo_message.text=string.Empty;
		// The combo text starts fully transparent; only ComboColor changes its alpha.
		combo_message.color=new Color(1,1,1,0);
	}
	/// <summary>
	/// Sets the text and shakes its scale by 0.5 for 0.25 s; it leaves the alpha alone, so
	/// ComboColor must be called for the text to be seen.
	/// </summary>
	public void ComboText(string text)
	{
		combo_message.text=text;
		iTween.ShakeScale(combo_message.gameObject,iTween.Hash("x",0.5f,"y",0.5f,"time",0.25f));
	}
	public void ComboColor(float a)
	{
		combo_message.color=new Color(1,1,1,a);
	}
	public void UpDownMenu()
	{
		// Both bars tween from where they are now, so calling this mid-slide continues smoothly;
		// the top bar takes 1 s and the bottom 0.5 s.
		iTwe(menu_up_pos.anchoredPosition.y, -800, 1,iTween.EaseType.easeInOutQuad, "UpdateUpMenu", "CompleteUpMenu");
		iTwe(menu_down_pos.anchoredPosition.y, 970, 0.5f,iTween.EaseType.easeInOutQuad, "UpdateDownMenu", "CompleteDownMenu");
	}
	public void UpDownMenu_out()
	{
		iTwe(menu_up_pos.anchoredPosition.y, -500, 1,iTween.EaseType.easeInOutQuad, "UpdateUpMenu", "CompleteUpMenu");
		iTwe(menu_down_pos.anchoredPosition.y, 550, 0.5f,iTween.EaseType.easeInOutQuad, "UpdateDownMenu", "CompleteDownMenu");
	}
	void UpdateUpMenu( float value )
	{
		menu_up_pos.anchoredPosition=new Vector2(0,value);
	}
	void UpdateDownMenu( float value )
	{
		menu_down_pos.anchoredPosition=new Vector2(0,value);
	}
	public void SetUnderMessage_off()
	{
		banner_message.text=string.Empty;
	}
	public void SetUnderMessage(string mess)
	{
		SetMessage(mess,-3);
		// On an empty banner Split returns one element, so both else branches run and the result
		// is "\n\n" followed by mess.
		string[] banners = banner_message.text.Split("\n"[0]);
		if(banners.Length > 1){
			banner_message.text = banners[1] + "\n";
		}else{
			banner_message.text = "\n";
		}
		if(banners.Length > 2){
			banner_message.text += banners[2] + "\n";
		}else{
			banner_message.text += "\n";
		}
		banner_message.text += mess;
	}
	/// <summary>
	/// Flag 8392 works as a toggle: when clear the volume is lowered and the flag set, otherwise
	/// the volume is raised and the flag cleared.
	/// </summary>
	public void btn_volume(){
		if(Data.GetFlag(8392)==0){
			Sound.VolumeDown();
			SetMessage(Data.txt[127],-3);
			Data.SetFlag(8392);
		}else{
			Sound.VolumeUp();
			SetMessage(Data.txt[128],-3);
			Data.ResetFlag(8392);
		}
	}
	/// <summary>
	/// The music level in etc[20] stays within 0–10 and is applied as level × 0.1, so level 7 sets
	/// 0.7.
	/// </summary>
	public void btn_BGMUP(){
		if(Data.sd.etc[20]<10){
			Data.sd.etc[20]++;
		}else{
			Data.sd.etc[20]=10;
		}
		// Item -10 shows the text at once in the small layout and, unlike other codes, does not
		// close the submenu.
		SetMessage("Music："+Data.sd.etc[20]+"       Sound："+Data.sd.etc[21],-10);
		Sound.SetBgmVolume(Data.sd.etc[20]*0.1f);
	}
	/// <summary>
	/// Lowers the level by one with a floor of 0: 2 becomes 1, 1 and 0 become 0.
	/// </summary>
	public void btn_BGMDOWN(){
		if(Data.sd.etc[20]>1){
			Data.sd.etc[20]--;
		}else{
			Data.sd.etc[20]=0;
		}
		SetMessage("Music："+Data.sd.etc[20]+"       Sound："+Data.sd.etc[21],-10);
		Sound.SetBgmVolume(Data.sd.etc[20]*0.1f);
	}
	public void btn_SEUP(){
		if(Data.sd.etc[21]<10){
			Data.sd.etc[21]++;
		}else{
			Data.sd.etc[21]=10;
		}
		Sound.PlaySe("menu",-1);
		SetMessage("Music："+Data.sd.etc[20]+"       Sound："+Data.sd.etc[21],-10);
		Sound.SetSEVolume(Data.sd.etc[21]*0.1f);
	}
	public void btn_SEDOWN(){
		if(Data.sd.etc[21]>1){
			Data.sd.etc[21]--;
		}else{
			Data.sd.etc[21]=0;
		}
		Sound.PlaySe("menu",-1);
		SetMessage("Music："+Data.sd.etc[20]+"       Sound："+Data.sd.etc[21],-10);
		Sound.SetSEVolume(Data.sd.etc[21]*0.1f);
	}
	
	public void btn_zoom(){
		Data.SetFlag(8393);
		SubMenuButton();
		SetMessage(Data.txt[156],-3);
	}

	/// <summary>
	/// Toggles the submenu panel; it is ignored during battle and event states and while a menu is
	/// sliding, and presses while the panel is itself sliding (states 1 and 3) only play the sound.
	/// </summary>
	public void SubMenuButton()
	{
		if(Data.is_state == STATE.BATTLE || Data.is_state == STATE.BATTLE_END || Data.is_state == STATE.BATTLE_START || Data.is_state == STATE.EVENT_1){
			return;
		}		
		if(domovewin){
			return;
		}
		// Any open menu is closed first with no follow-up, so the submenu never sits on top of the
		// grid or a list.
		MenuNo_next=-1;
		CloseWindow();
		// サブのメニューを開く
		if(OpenEtcMenu==0){
			// The item and option buttons stay non-interactable until CompleteEtcMove runs, so
			// they cannot be pressed mid-slide.
			OpenEtcMenu=1;
			iTwe(etc_pos.anchoredPosition.y,-220, 0.3f,iTween.EaseType.easeInOutQuad, "UpdateEtcMove", "CompleteEtcMove");
			sub_menu_item.gameObject.SetActive(true);
			sub_menu_soul.gameObject.SetActive(true);
			sub_menu_option.gameObject.SetActive(true);

			SetMessage("MENU",-10);
		}else if(OpenEtcMenu==2){
			// Buttons are disabled as the panel starts sliding out and hidden in CompleteEtcMove.
			OpenEtcMenu=3;
			iTwe(etc_pos.anchoredPosition.y,700, 0.3f,iTween.EaseType.easeInOutQuad, "UpdateEtcMove", "CompleteEtcMove");
			sub_menu_item.interactable = false;
			sub_menu_option.interactable = false;
			// Code -1000 stops the current message right away by setting nextMessage to "end"
			// without touching layout.
			Data.ui.SetMessage(null,-1000);
		}
		Sound.PlaySe("menu",-1);
	}
	void UpdateEtcMove( float value )
	{
		etc_pos.anchoredPosition=new Vector2(410,value);
	}
	/// <summary>
	/// Finishes a slide: an opening panel becomes usable (state 2), a closing one is hidden (state
	/// 0).
	/// </summary>
	void CompleteEtcMove()
	{
		if(OpenEtcMenu==1){
			sub_menu_item.interactable = true;
			sub_menu_option.interactable = true;
			OpenEtcMenu=2;
		}
		if(OpenEtcMenu==3){
			sub_menu_item.gameObject.SetActive(false);
			sub_menu_soul.gameObject.SetActive(false);
			sub_menu_option.gameObject.SetActive(false);

			OpenEtcMenu=0;
		}
	}
	/// <summary>
	/// Starts the slide-out from any non-zero state, including mid-opening; SetMessage calls this
	/// for most codes, so a new message hides the submenu.
	/// </summary>
	public void CloseEtcMove()
	{
		if(OpenEtcMenu!=0){
			OpenEtcMenu=3;
			iTwe(etc_pos.anchoredPosition.y,700, 0.3f,iTween.EaseType.easeInOutQuad, "UpdateEtcMove", "CompleteEtcMove");
			sub_menu_item.interactable = false;
			sub_menu_option.interactable = false;
		}
	}
	public void CreateList(int no)
	{
	}
	/// <summary>
	/// Acts only when OpenMenu is 1: hides the page buttons, locks input and slides the matching
	/// panel down to -1400; the rest of the close happens in CompleteListMove or CompleteMenuMove.
	/// </summary>
	public void CloseWindow()
	{
		SetLR(false);
		if(OpenMenu==1){
			// メニューをきじまる
			domovewin=true;
			// Views 10, 11 and 5 live on the list panel; all others use the main grid.
			if(MenuNo==10||MenuNo==11||MenuNo==5){
				iTwe(list_pos.anchoredPosition.y,-1400, 0.3f,iTween.EaseType.easeInOutQuad, "UpdateListMove", "CompleteListMove");
				OpenMenu=0;
			}else{
				iTwe(menu_pos.anchoredPosition.y,-1400, 0.3f,iTween.EaseType.easeInOutQuad, "UpdateMenuMove", "CompleteMenuMove");
				OpenMenu=0;
			}
			// With -2 the current message is left on screen; any other value ends it.
			if(MenuNo_next!=-2){
				Data.ui.SetMessage( null ,0);
			}
			// With no follow-up menu the map comes back and the backdrop fades to 0, which
			// CompleteMenuBack then hides; a pending menu keeps the backdrop up for the next view.
			if(MenuNo_next==-1||MenuNo_next==-2){
				Data.map.SetActive(true);
				iTwe( 1,0, 0.3f,iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
				MenuNo_next=-1;
			}
		}
	}
	/// <summary>
	/// Two modes: in view 4 outside the field it pages the item grid, and in the field it moves the
	/// player between unlocked warp spots.
	/// </summary>
	public void btn_LR(int number)
	{
		// ButtonEquip sets the state to MENU_1 when opening view 4, so this branch runs while that
		// grid is open.
		if(MenuNo==4 && Data.is_state != STATE.FIELD)
		{
			if(number==1){
				page+=1;
				if(page>4){
					page=0;
				}
			}else{
				page-=1;
				if(page<0){
					page=4;
				}
			}
			if(page==0){
				SetMessage(Data.txt[129],-3);
			}else{
				SetMessage(Data.txt[130]+page,-3);
			}
			// Per page, eqnum is the first item number and setnum2 the slot count: page 1 shows
			// 253–292, page 2 293–332, page 3 333–372 and page 4 fills 53 slots from 373.
			int setnum=0;
			Data.now_item=null;
			int setnum2=40;
			int eqnum=0;
			if(page==0){
				eqnum=189;
				setnum2=48;
			}
			if(page==1){
				eqnum=253;
				setnum2=40;
			}
			if(page==2){
				eqnum=293;
				setnum2=40;
			}
			if(page==3){
				eqnum=333;
				setnum2=40;
			}
			if(page==4){
				eqnum=373;
				setnum2=53;
			}
			
			if(page==0)
			{
				// Page 0 fills slots 0–3 with items 233–236, slots 4–47 with 189–232 and slots
				// 48–63 with 237–252, so page 1 starts right after it at 253.
				for( ; setnum<4; setnum++){
					item_list[setnum].gameObject.SetActive(true);
					item_list[setnum].SetItem(233+setnum);
				}
				for( ; setnum<setnum2; setnum++){
					item_list[setnum].gameObject.SetActive(true);
					item_list[setnum].SetItem(eqnum+setnum-4);
				}
				for( ; setnum<setnum2+12+4; setnum++){
					item_list[setnum].gameObject.SetActive(true);
					item_list[setnum].SetItem(eqnum+setnum-4+4);
				}
			}
			else
			{
				for( ; setnum<setnum2; setnum++){
					// Slots whose item number minus 252 is one of the listed values, or that are
					// items 377 or 379, are hidden: on page 1, slot 19 is item 272, and 272 − 252
					// = 20 hides it.
					if(eqnum+setnum-252==20 || eqnum+setnum-252==40 || eqnum+setnum-252==59 || eqnum+setnum-252==60 || eqnum+setnum-252==79 || eqnum+setnum-252==80 || eqnum+setnum-252==99 || eqnum+setnum-252==100 || eqnum+setnum-252==119 || eqnum+setnum-252==120 || eqnum+setnum==377 || eqnum+setnum==379){
						item_list[setnum].gameObject.SetActive(false);
					}else{
						item_list[setnum].gameObject.SetActive(true);
						item_list[setnum].SetItem(eqnum+setnum);
					}
				}
			}
			// Every slot past the page's end is hidden so items from a longer page do not stay
			// visible.
			for( ; setnum<item_list.Length; setnum++){
				item_list[setnum].gameObject.SetActive(false);
			}
			// The grid snaps up to y 100 and bounces down to 20 as the page-change effect.
			menu_pos.anchoredPosition=new Vector2(0,100);
			iTwe(menu_pos.anchoredPosition.y,20, 0.225f,iTween.EaseType.easeOutBounce, "UpdateMenuMove", "CompleteMenuMove");

		}else if(Data.is_state == STATE.FIELD){
			// setOK marks that a target spot was found; the player is moved only then.
			bool setOK = false;	
			int spotcount=0;	
			int setcount=0;
			// First pass over the events: counts warp events ('W') whose flag at X_CHIP + Y_PER ×
			// 64 is set and records the index of the one under the player; setcount stays 0 if
			// none matches.
			for(int c=0; c<Data.csv_ev.Length; c++){
				if(Data.csv_ev[c].TYPE=='W' && Data.GetFlag(Data.csv_ev[c].X_CHIP+(Data.csv_ev[c].Y_PER*64))==1 ){
					if(Data.csv_ev[c].X_CHIP==Data.PosX && Data.csv_ev[c].Y_PER==Data.PosY){
						setcount=spotcount;
					}
					spotcount++;
					
				}
			}
			// Steps with wrap-around: with 3 spots and the player on index 2, Right gives 3, which
			// wraps to 0.
			if(number==1){
				setcount+=1;
				if(setcount>=spotcount){
					setcount=0;
				}
			}else{
				setcount-=1;
				if(setcount<0){
					setcount=spotcount-1;
				}
			}
			// With fewer than two spots there is nowhere to go and message 131 is shown; otherwise
			// a second pass with the same filter finds spot number setcount.
			if(spotcount>=2){
				spotcount=0;
				for(int c=0; c<Data.csv_ev.Length; c++){
					if(Data.csv_ev[c].TYPE=='W' && Data.GetFlag(Data.csv_ev[c].X_CHIP+(Data.csv_ev[c].Y_PER*64))==1 ){
						if(setcount==spotcount)
						{
							Data.PosX=Data.csv_ev[c].X_CHIP;
							Data.PosY=Data.csv_ev[c].Y_PER;
							Data.ui.SetMessage(Data.csv_ev[c].mess,-1);
							setOK=true;
							break;
						}
						spotcount++;
						
					}
				}
				if(setOK){
					Sound.PlaySe("clier",-1);
					Data.sol.intensity=1;
					// World positions are tile × 16 with y negated; the camera keeps the player's
					// x, adds DEF_CAM_Y to y and sits at z -50.
					Data.player.transform.position=new Vector3(Data.PosX*16, Data.PosY*-16  ,0);
					Camera.main.gameObject.transform.position=new Vector3(Data.PosX*16, (Data.PosY*-16) + Data.DEF_CAM_Y ,- 50);
				}
			}else{
				Data.ui.SetMessage(Data.txt[131],-1);
			}
			

		}
	}
	public void SetLR(bool bl)
	{
		Right_button.gameObject.SetActive (bl);
		Left_button.gameObject.SetActive (bl);
	}
	/// <summary>
	/// Dispatches by state: in the field it starts event 7 unless in a shop, quest or when mapx_cp
	/// is -1; in MENU_1 it closes the menu and fades the backdrop; in battle with enemies left it
	/// starts event 1, or 25 when battle_num_max is 99.
	/// </summary>
	public void ZoomCamera()
	{
		if(domovewin){
			return;
		}		
		// A positive playercontroller.time blocks field input here and in the other menu buttons;
		// Update sets it while event text appears.
		if(Data.is_state == STATE.FIELD && Data.playercontroller.time>0){
			return;
		}
		if(Data.is_state == STATE.FIELD){
			if(Data.is_shop || Data.is_quest || Data.sd.mapx_cp==-1 ){
				SetMessage(Data.txt[132],-1);
			}else{
				SetLR(false);
				Data.eventroot.DirectEvent(7);
			}
		}else if(Data.is_state == STATE.MENU_1)
		{
			CloseWindow();
			Data.map.SetActive(true);
			iTwe( 1,0, 0.3f,iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
		}else if(Data.is_state == STATE.BATTLE)
		{
			if(Data.nEnemyCount!=0){
				if(Data.eventroot.battle_num_max!=99){
					Data.eventroot.DirectEvent(1);
				}else{
					Data.eventroot.DirectEvent(25);
				}
			}
		}
	}
	/// <summary>
	/// Opens or toggles the shop list for the current town; a second press closes it and a press
	/// from another view queues the shop for after that view closes.
	/// </summary>
	public void ShopButton()
	{	
		if(Data.is_state == STATE.EVENT_1){
			return;
		}
		if(domovewin){
			return;
		}
		if(Data.is_state == STATE.FIELD && Data.playercontroller.time>0){
			return;
		}
		// The backdrop fades in only when opening straight from the field; when switching views it
		// is already up.
		if(Data.is_state == STATE.FIELD && MenuNo_next == -1){
			menu_back.gameObject.SetActive(true);
			menu_back.color=new Color32(  60, 60, 60, 0);
			iTwe( 0,1, 0.3f,iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
		}
		CloseEtcMove();
		// Rows come from the town event's OBJ list, one per entry, with SetTown given the town
		// number and the row index.
		if(OpenMenu==0){
			MenuNo=10;
			domovewin=true;
			SetMessage(Data.txt[133],-3);
			int town_no=Data.eventroot.GetTownEvent(0);
			listnum=0;
			if(town_no!=-1){
				for(int i=0; i<Data.csv_ev[town_no].OBJ.Length; i++){
					GameObject newList=Instantiate(ListPrefab) as GameObject;
					list_list[listnum] = newList.GetComponent<ListController>();
					list_list[listnum].SetTown(Data.csv_ev[town_no].NO,i);
					list_list[listnum].SetList(Data.csv_ev[town_no].OBJ[i],0);

					// Passing false keeps the prefab's local values so the list's GridLayoutGroup
					// places the row.
					newList.transform.SetParent(list_menu.transform,false);
					listnum++;
				}
				// An extra row for item 122 is added under index 5 when etc[0] is non-zero or flag
				// 8347 is set.
				if(Data.sd.etc[0]!=0 || Data.GetFlag(8347)==1)
				{
					GameObject newList=Instantiate(ListPrefab) as GameObject;
					list_list[listnum] = newList.GetComponent<ListController>();
					list_list[listnum].SetTown(Data.csv_ev[town_no].NO,5);

					list_list[listnum].SetList(122,0);

					newList.transform.SetParent(list_menu.transform,false);
					listnum++;
				}
				list_base.SetActive(true);
				Data.is_state=STATE.MENU_1;
				iTwe(list_pos.anchoredPosition.y,20, 0.3f,iTween.EaseType.easeInOutQuad, "UpdateListMove", "CompleteListMove");
				OpenMenu=1;
			}
		}else{
			// Pressing the shop button inside the shop closes everything; from another view it
			// parks 10 so the Complete*Move callback reopens the shop.
			if(MenuNo!=10){
				MenuNo_next=10;
			}else{
				MenuNo_next=-1;
			}
			CloseWindow();
		}
		Sound.PlaySe("menu",-1);
	}
	public void UpdateListALL()
	{
		for(int i=0; i<listnum; i++)
		{
			list_list[i].UpdateItem();
		}
	}

	/// <summary>
	/// Opens the talk list: one row per talk event GetTalkEvent accepts, or when there are none,
	/// the quest rows; rows are built first and the panel opens only if at least one exists.
	/// </summary>
	public void TalKButton()
	{	SetLR(false);
		if(Data.is_state == STATE.EVENT_1){
			return;
		}
		if(domovewin){
			return;
		}
		if(Data.is_state == STATE.FIELD && Data.playercontroller.time>0){
			return;
		}
		if(Data.is_state == STATE.FIELD && MenuNo_next == -1){
			menu_back.gameObject.SetActive(true);
			menu_back.color=new Color32(  60, 60, 60, 0);
			iTwe( 0,1, 0.3f,iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
		}
		CloseEtcMove();
		if(OpenMenu==0){
			listnum=0;
			for(int i=0; i<Data.csv_ev.Length; i++){
				if(Data.eventroot.GetTalkEvent(i)){
					GameObject newList=Instantiate(ListPrefab) as GameObject;
					list_list[listnum] = newList.GetComponent<ListController>();
					list_list[listnum].SetTown(Data.csv_ev[i].NO,listnum);
					list_list[listnum].SetList(i,1);
					newList.transform.SetParent(list_menu.transform,false);
					listnum++;
				}
			}
			if(listnum==0)
			{
				// This condition is the same pair CheckTownImage uses to light the bar icon, so
				// the lit icon and this row appear together.
				if(
					(Data.GetFlag(8397)==0 && (Data.sd.etc[0]>0 || Data.GetFlag(8346)==1)) ||
					(Data.sd.etc_int[1]>=30 && Data.sd.event_num>8 && Data.unityads.IsOkUnityAds())
				){
					GameObject newList=Instantiate(ListPrefab) as GameObject;
					list_list[listnum] = newList.GetComponent<ListController>();
					list_list[listnum].SetTown(Data.csv_ev[5].NO,listnum);
					list_list[listnum].SetList(5,2);
					newList.transform.SetParent(list_menu.transform,false);
					listnum++;
				}
				if(Data.sd.etc_int[4]<396)
				{
					if(Data.sd.etc_int[3]>0 && Data.sd.etc[0]!=0){
						GameObject newList=Instantiate(ListPrefab) as GameObject;
						list_list[listnum] = newList.GetComponent<ListController>();
						list_list[listnum].SetTown(Data.csv_ev[5].NO,listnum);
						list_list[listnum].SetList(6,2);
						newList.transform.SetParent(list_menu.transform,false);
						listnum++;
					}
				}
				// Quest rows 0–4 use events 0–4 and are skipped once their counter reaches its cap
				// (24, 24, 12, and 8 for row 4); row 3 has no cap.
				for(int i=0; i<5; i++)
				{
					if(i==0 && Data.sd.quest_touha>=24){
						continue;
					}
					if(i==1 && Data.sd.quest_lvup>=24){
						continue;
					}
					if(i==2 && Data.sd.quest_dungeon>=12){
						continue;
					}
					if(i==4 && Data.sd.quest_crystal>=8){
						continue;
					}
					GameObject newList=Instantiate(ListPrefab) as GameObject;
					list_list[listnum] = newList.GetComponent<ListController>();
					list_list[listnum].SetTown(Data.csv_ev[i].NO,listnum);
					list_list[listnum].SetList(i,2);
					
					newList.transform.SetParent(list_menu.transform,false);
					listnum++;
				}
			}
			// With no rows nothing opens, but the sound still plays below.
			if(listnum!=0){
				list_base.SetActive(true);
				Data.is_state=STATE.MENU_1;
				iTwe(list_pos.anchoredPosition.y,20, 0.3f,iTween.EaseType.easeInOutQuad, "UpdateListMove", "CompleteListMove");
				OpenMenu=1;
				MenuNo=11;
				domovewin=true;
				SetMessage(Data.txt[134],-3);
			}
		}else{
			if(MenuNo!=11){
				MenuNo_next=11;
			}else{
				MenuNo_next=-1;
			}
			CloseWindow();
		}
		Sound.PlaySe("menu",-1);
	}
	/// <summary>
	/// In battle this is a power-up rather than the inn; elsewhere it closes any open menu and
	/// hands over to InnEvent after the usual guards.
	/// </summary>
	public void InnButton()
	{	
		if(Data.is_state == STATE.BATTLE){
			Data.sol.intensity=1;
			Data.effectroot.PlayEff_Bonus(Data.playercontroller.pos,421);
			// Power-up lasts 4 s plus 0.15 s per BST_TIME item: 10 items give 5.5 s.
			float ps_cost=4;
			if(Data.sd.item[Data.i_BST_TIME]>0){
				ps_cost+=Data.sd.item[Data.i_BST_TIME] * 0.15f;
			}
			Data.playercontroller.skill_time=Data.playercontroller.PowUpTime=ps_cost;
			Data.playercontroller.PowUpType=4;
			// The attack effect runs 0.6 s shorter than the power-up itself.
			Data.effectroot.PlayEff_Attack(Data.playercontroller.gameObject,Data.playercontroller.PowUpTime-0.6f);
			Data.sd.sp_skill=0;
			iTwe( SP_Bar.value,0, Data.playercontroller.skill_time,iTween.EaseType.linear, "UpdateSpBar", string.Empty);
			// Movement is aimed from pos toward len at twice the normal speed.
			Data.playercontroller.move_vec=(Data.playercontroller.len - Data.playercontroller.pos).normalized * Data.playercontroller.speed*2;
			Data.playercontroller.BleakNum=0;
			Sound.PlaySe("powup",-1);	
			Sound.PlaySe("hit_crithical",-1);	
			// The duration is shown with one decimal, for example 5.5, between texts 135 and 136.
			Data.ui.SetMessage(	Data.txt[135] + Data.playercontroller.PowUpTime.ToString("f1") + Data.txt[136],-1 );
			TownClose();
			return;
		}
		if(Data.is_state == STATE.EVENT_1 || Data.is_state == STATE.BATTLE_START){
			return;
		}
		
		if(domovewin){
			return;
		}
		if(Data.is_state == STATE.FIELD && Data.playercontroller.time>0){
			return;
		}
		if(OpenMenu==1){
			MenuNo_next=-1;
			CloseWindow();
		}
		Data.eventroot.InnEvent();

	}
	/// <summary>
	/// Sprite 9 marks the shop as having something to buy, 11 that it does not; ChangeBarImage uses
	/// 8 and 10 the same way.
	/// </summary>
	public void ChangeShopImage(bool ok)
	{
		if(ok){
			i_Shop.sprite=Data.ui.ui_sprites[9];
		}else{
			i_Shop.sprite=Data.ui.ui_sprites[11];
		}
	}
	public void ChangeBarImage(bool ok)
	{
		if(ok){
			i_Bar.sprite=Data.ui.ui_sprites[8];
		}else{
			i_Bar.sprite=Data.ui.ui_sprites[10];
		}
	}
	/// <summary>
	/// Lights the shop icon if the town's shop still has something to buy and the bar icon if any
	/// quest or bonus row is ready.
	/// </summary>
	public void CheckTownImage()
	{
		bool shopok=false;
		// The shop icon is only recomputed in a shop; elsewhere it keeps its last sprite.
		if(Data.is_shop){
			shopok=false;
			int town_no=Data.eventroot.GetTownEvent(0);
			if(town_no!=-1){
				for(int i=0; i<Data.csv_ev[town_no].OBJ.Length; i++){
					int need=1;
					// An entry counts as available when TownShop records fewer purchases than
					// need: items of TYPE 30 or above need 0 once 99 are owned, 4 if the tile's
					// flag is set and 2 otherwise; other items need 1 until owned.
					if(Data.csv_item[Data.csv_ev[town_no].OBJ[i]].TYPE>=30){
						// now_no is the layer2 tile under the player minus 7 × 64, which offsets
						// the flag looked up below.
						int now_no=Data.mapdata.layer2_old.Get(Data.PosX,Data.PosY)-(7*64);
						if(Data.sd.item[Data.csv_ev[town_no].OBJ[i]]>=99){
							need=0;
						}else if(Data.GetFlag((128*64)+now_no+100)==1){
							need=4;
						}else{
							need=2;
						}
					}else{
						if(Data.sd.item[Data.csv_ev[town_no].OBJ[i]]!=0){
							need=0;
						}
					}
					if(Data.sd.TownShop[Data.csv_ev[town_no].NO,i]<need){
						shopok=true;
						break;
					}
				}
			}
			ChangeShopImage(shopok);
		}

		shopok=false;
		int need2=0;
		// Move quest threshold: 30 + floor(n^1.18 × 40), so 30 moves at n 0, 70 at n 1 and 120 at
		// n 2.
		need2 = 30+(int)(Mathf.Pow(Data.sd.quest_touha,1.18f) * 40);
		if(need2 <= Data.sd.move_num && Data.sd.quest_touha<24){
			shopok=true;
		}
		// Level-up quest needs (n + 1) × 8, for example 32 at n 3.
		need2=(Data.sd.quest_lvup+1)*8;
		if(need2 <= Data.sd.lvup_num && Data.sd.quest_lvup<24){
			shopok=true;
		}
		// Dungeon quest needs 1 + 2n, for example 5 at n 2.
		need2=1+Data.sd.quest_dungeon*2;
		if(need2 <= Data.sd.dungeon_num && Data.sd.quest_dungeon<12){
			shopok=true;
		}
		// Battle quest needs 5 + floor(n^1.5 × 30), 245 at n 4, and has no cap.
		need2 = 5+(int)(Mathf.Pow(Data.sd.quest_batlle,1.5f) * 30);
		if(need2 <= Data.sd.break_num){
			shopok=true;
		}
		// Crystal quest needs 3(n + 1) − 2: 1 at n 0, 7 at n 2.
		need2=(Data.sd.quest_crystal+1)*3-2;
		if(need2 <= Data.sd.crystal_num && Data.sd.quest_crystal<8){
			shopok=true;
		}

		if(Data.GetFlag(8397)==0)
		{
			if(Data.sd.etc[0]>0 || Data.GetFlag(8346)==1){
				shopok=true;
			}
		}
		if(Data.sd.etc_int[1]>=30 && Data.sd.event_num>8 && Data.unityads.IsOkUnityAds()){
			shopok=true;
		}
		// Needs 5 + floor(n^1.34 × 5) of etc_int[3]: 5 at n 0, 10 at n 1.
		need2 = 5+(int)(Mathf.Pow(Data.sd.etc_int[4],1.34f) * 5);
		if(Data.sd.etc_int[4]<396 && need2<=Data.sd.etc_int[3] && Data.sd.etc[0]!=0){
			shopok=true;
		}
		ChangeBarImage(shopok);

	}
	/// <summary>
	/// Picks the inn icon, slides the town bar into place and refreshes the shop and bar icons;
	/// only the first call after a close also posts the greeting and activates the bar.
	/// </summary>
	public void TownOpen()
	{
		// Icon priority: battle sprite 1, bonuses 1–3 sprites 5, 6 and 12, full HP and MP with
		// etc[0] set sprite 13, else sprite 4.
		if(Data.is_state == STATE.BATTLE_START || Data.is_state == STATE.BATTLE ){
			i_Inn.sprite=Data.ui.ui_sprites[1];
		}else if(Data.is_bonus==1){
			i_Inn.sprite=Data.ui.ui_sprites[5];
		}else if(Data.is_bonus==2){
			i_Inn.sprite=Data.ui.ui_sprites[6];
		}else if(Data.is_bonus==3){
			i_Inn.sprite=Data.ui.ui_sprites[12];
		}else if(Data.sd.maxhp<=Data.sd.hp && Data.sd.maxmp<=Data.sd.mp && Data.sd.etc[0]!=0 ){
			i_Inn.sprite=Data.ui.ui_sprites[13];
		}else{
			i_Inn.sprite=Data.ui.ui_sprites[4];
		}
		// Any bonus also shakes the inn icon for 0.7 s.
		if(Data.is_bonus != 0){
			iTween.ShakeScale(i_Inn.gameObject,iTween.Hash("x",1f,"y",1f,"time",0.7f));
		}

		// 表示フレーム設定
		if(Data.is_state == STATE.BATTLE_START || Data.is_state == STATE.BATTLE )
		{
			// 戦闘中の場合
			iTwe( town_pos.anchoredPosition.x, -396, 0.25f,iTween.EaseType.easeInOutQuad, "UpdateTownMove", "CompleteTownMove");
		}else if(Data.is_shop || Data.is_quest ){
			// 普段の表示
			iTwe(town_pos.anchoredPosition.x, -78, 0.25f,iTween.EaseType.easeInOutQuad, "UpdateTownMove", "CompleteTownMove");
		}else{
			// 特殊地形の場合
			iTwe( town_pos.anchoredPosition.x, -396, 0.25f,iTween.EaseType.easeInOutQuad, "UpdateTownMove", "CompleteTownMove");
		}
		// Icons are refreshed on every call, even when the bar is already open.
		CheckTownImage();
		
		if(OpenTown==0){
			if(Data.is_shop || Data.is_quest ){
				if(Data.is_state == STATE.FIELD)
				{
					// HPが充分だった場合
					if(Data.sd.maxhp <= Data.sd.hp && Data.sd.maxmp <= Data.sd.mp && Data.sd.etc[0]!=0){
						// The greeting shows the town's best TownTalk record when it is positive;
						// otherwise text 137.
						int town_no=Data.eventroot.GetTownEvent(0);
						if(town_no!=-1){
							town_no=Data.csv_ev[town_no].NO;
							if(Data.sd.TownTalk[town_no,0]>0){
								Data.ui.SetMessage(Data.txt[167]+"  (best "+Data.sd.TownTalk[town_no,0]+")",-3);
							}else{
								Data.ui.SetMessage(Data.txt[137],-3);
							}
						}
					}else{
						Data.ui.SetMessage(Data.txt[137],-3);
					}
				}
			}
			// Setting OpenTown only here means repeated calls slide and refresh without repeating
			// the greeting.
			OpenTown=1;
			town_base.SetActive(true);
		}
	}
	/// <summary>
	/// Slides the bar out to x -600; CompleteTownMove hides it only if OpenTown is still 0, so a
	/// TownOpen during the slide keeps it visible.
	/// </summary>
	public void TownClose()
	{	// 戦闘が終了したときとかに
		if(OpenTown==1){
			OpenTown=0;
			iTwe( town_pos.anchoredPosition.x, -600, 0.25f,iTween.EaseType.easeInOutQuad, "UpdateTownMove", "CompleteTownMove");
		}
	}
	public void Button_Privacy_Policy()
	{
		Application.OpenURL("http://studio.example/privacy-policy.html");
		CloseEtcMove();
	}
	public void ButtonYES()
	{	// はい
		SetMessage(null, 0);
		MessageSpeed=4;
		// Both buttons are disabled before the event runs so further taps during the fade are
		// ignored; the -2 layout in Update re-enables them.
		NO_button.interactable = false;
		YES_button.interactable = false;
		Data.eventroot.YESEvent();
	}

	public void ButtonNO()
	{	// いいえ
		SetMessage(null, 0);
		MessageSpeed=4;
		NO_button.interactable = false;
		YES_button.interactable = false;
		Data.eventroot.NOEvent();
	}
	/// <summary>
	/// Only the -2 layout activates the NO button and the other layouts deactivate it, so its
	/// active state tells whether a yes/no prompt is up.
	/// </summary>
	public bool isYesNo()
	{
		return NO_button.gameObject.activeSelf;
	}
	/// <summary>
	/// Opens view number (0–2 equipment slots, 3–4 item grids, 5 talk list, 6 sign list), toggles
	/// it shut on a second press, or switches views.
	/// </summary>
	public void ButtonEquip(int number)
	{	// メニュー
		// clickItem is reset so the status panel shows plain totals unless a slot view sets it
		// below.
		clickItem=0;
		float iTween_time=0.3f;
		SetLR(false);
		// メニュー移動中
		if(domovewin){
			return;
		}
		if(Data.is_state == STATE.FIELD && Data.playercontroller.time>0){
			return;
		}
		if(Data.is_state == STATE.FIELD && MenuNo_next == -1){
			menu_back.gameObject.SetActive(true);
			menu_back.color=new Color32(  60, 60, 60, 0);
			iTwe( 0,1, 0.3f,iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
		}
		// 何も開いていないとき
		if(OpenMenu==0){
			// A fresh view opens only from the field; in battle or events this press is ignored.
			if(Data.is_state != STATE.FIELD){
				return;
			}
			// Equipment views show the status panel beside the grid; other views hide it.
			if(number<3){
				SetStatusWin();
			}else{
				status_message.gameObject.SetActive(false);
			}
			MenuNo=number;
			// もし表示できる状態ならば
			domovewin=true;
			CloseEtcMove();
			Data.is_state=STATE.MENU_1;
			
			// Views 5 and 6 use the list panel instead, so the main grid stays inactive.
			if(MenuNo!=5 &&MenuNo!=6){
				main_menu.SetActive(true);
				iTwe(menu_pos.anchoredPosition.y,20, iTween_time,iTween.EaseType.easeInOutQuad, "UpdateMenuMove", "CompleteMenuMove");
			}
			OpenMenu=1;

		}else if(MenuNo == number)
		{
			// Pressing the open view's button closes it with no follow-up.
			MenuNo_next=-1;
			CloseWindow();
		}else if(MenuNo==10 ||MenuNo==11 ||MenuNo==3 || MenuNo==4 || MenuNo==5 || MenuNo==6){
			MenuNo_next=number;
			CloseWindow();
		}else{
			// 閉じられないなら別なやつをサクっと開く
			MenuNo=number;
			// Between equipment views the grid swaps in place with a bounce from y 100 at x 130.
			menu_pos.anchoredPosition=new Vector2(130,100);
			iTwe(menu_pos.anchoredPosition.y,20, iTween_time*0.75f,iTween.EaseType.easeOutBounce, "UpdateMenuMove", "CompleteMenuMove");
		}
		if(OpenMenu!=0)
		{			
			int setnum=0;
			Data.now_item=null;
			if(number==0)
			{
				// Consecutive slots cycle through four blocks of 21 item numbers: slot 0 is 21, 1
				// is 42, 2 is 63, 3 is 84, 4 is 22, and slot 67 is 100.
				for( ; setnum<68; setnum++){
					item_list[setnum].gameObject.SetActive(true);
					item_list[setnum].SetItem(((setnum/4)+((1+(setnum%4))*21 )) );
				}
				SetMessage(Data.txt[139],-3);
				clickItem = Data.sd.equip[0];
				SetStatusWin();
			}
			else if(number==1 || number==2)
			{
				// Two blocks each: view 1 starts at 105 and 126, view 2 at 147 and 168; slot 33 of
				// view 1 is 16 + 126 = 142.
				for(; setnum<34; setnum++){
					item_list[setnum].gameObject.SetActive(true);
					if(number==1){
						item_list[setnum].SetItem((setnum/2)+((5+(setnum%2))*21 ));
					}else{
						item_list[setnum].SetItem((setnum/2)+((7+(setnum%2))*21 ));
					}
				}
				if(number==1){
					SetMessage(Data.txt[140],-3);
					clickItem = Data.sd.equip[1];
					SetStatusWin();
				}else{
					SetMessage(Data.txt[141],-3);
					clickItem = Data.sd.equip[2];
					SetStatusWin();
				}
			}
			else if(number==3)
			{
				// Same first 48 slots as page 0 of view 4: items 233–236 then 189–232.
				for( ; setnum<4; setnum++){
					item_list[setnum].gameObject.SetActive(true);
					item_list[setnum].SetItem(233+setnum);
				}
				for( ; setnum<48; setnum++){
					item_list[setnum].gameObject.SetActive(true);
					item_list[setnum].SetItem(189+setnum-4);
				}
				SetMessage(Data.txt[142],-3);
			}
			else if(number==4)
			{
				// View 4 always opens on page 0 with the page buttons shown; btn_LR changes pages
				// from there.
				page=0;
				SetLR(true);
				for( ; setnum<4; setnum++){
					item_list[setnum].gameObject.SetActive(true);
					item_list[setnum].SetItem(233+setnum);
				}
				for( ; setnum<48; setnum++){
					item_list[setnum].gameObject.SetActive(true);
					item_list[setnum].SetItem(189+setnum-4);
				}
				// Slots 48–63 show items 237–252, matching page 0 in btn_LR.
				for( ; setnum<64; setnum++){
					item_list[setnum].gameObject.SetActive(true);
					item_list[setnum].SetItem(189+setnum-4+4);
				}
				SetMessage(Data.txt[143],-3);
			}
			else if(number==5)
			{
				SetMessage(Data.txt[144],-3);

				if(Data.is_state == STATE.FIELD && MenuNo_next == -1){
					menu_back.gameObject.SetActive(true);
					menu_back.color=new Color32(  80, 80, 80, 0);
					iTwe( 0,1, 0.3f,iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
				}
				
				
				MenuNo=11;
				domovewin=true;
				listnum=0;
				// The talk events are checked with the player position set to 0,0, and the real
				// position is restored right after.
				int keep_x=Data.PosX;
				int keep_y=Data.PosY;
				Data.PosX=0;
				Data.PosY=0;
				for(int i=0; i<Data.csv_ev.Length; i++){
					if(Data.eventroot.GetTalkEvent(i)){
						GameObject newList=Instantiate(ListPrefab) as GameObject;
						list_list[listnum] = newList.GetComponent<ListController>();
						list_list[listnum].SetTown(Data.csv_ev[i].NO,listnum);
						list_list[listnum].SetList(i,1);
						newList.transform.SetParent(list_menu.transform,false);
						listnum++;
					}
				}
				Data.PosX=keep_x;
				Data.PosY=keep_y;
				// With no rows the view closes at once with no follow-up.
				if(listnum!=0){
					list_base.SetActive(true);
					Data.is_state=STATE.MENU_1;
					iTwe(list_pos.anchoredPosition.y,20, 0.3f,iTween.EaseType.easeInOutQuad, "UpdateListMove", "CompleteListMove");
					OpenMenu=1;
				}else{
					MenuNo_next=-1;
					CloseWindow();
				}
			}
			else if(number==6)
			{
				SetMessage(Data.txt[145],-3);

				if(Data.is_state == STATE.FIELD && MenuNo_next == -1){
					menu_back.gameObject.SetActive(true);
					menu_back.color=new Color32(  80, 80, 80, 0);
					iTwe( 0,1, 0.3f,iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
				}
				
				
				MenuNo=11;
				domovewin=true;
				listnum=0;
				// Sign rows come from GetKanbanEvent and use list type 3.
				for(int i=0; i<Data.csv_ev.Length; i++){
					if(Data.eventroot.GetKanbanEvent(i)){
						GameObject newList=Instantiate(ListPrefab) as GameObject;
						list_list[listnum] = newList.GetComponent<ListController>();
						list_list[listnum].SetTown(Data.csv_ev[i].NO,listnum);
						list_list[listnum].SetList(i,3);
						newList.transform.SetParent(list_menu.transform,false);
						listnum++;
					}
				}
				if(listnum!=0){
					list_base.SetActive(true);
					Data.is_state=STATE.MENU_1;
					iTwe(list_pos.anchoredPosition.y,20, 0.3f,iTween.EaseType.easeInOutQuad, "UpdateListMove", "CompleteListMove");
					OpenMenu=1;
				}else{
					MenuNo_next=-1;
					CloseWindow();
				}
				// Sign rows use taller 220 cells; CompleteListMove resets the height to 160.
				list_menu.GetComponent<GridLayoutGroup>().cellSize=new Vector2(700,220);

				
			}
			// Hides every slot not filled above; views 5 and 6 fill none, so the whole grid is
			// hidden.
			for( ; setnum<item_list.Length; setnum++){
				item_list[setnum].gameObject.SetActive(false);
			}
		}
		Sound.PlaySe("menu",-1);
	}
	/// <summary>
	/// Handles a tap on grid slot number by its item TYPE: 100 toggles a selection, 30 and above
	/// shows the item's text, and anything else is equipped.
	/// </summary>
	public void OnClickItem(int number)
	{
		// A TYPE 100 item can be selected only when at least 10 are owned; the selection is stored
		// in etc_int[2].
		if(Data.csv_item[item_list[number].item_no].TYPE == 100)
		{
			if(Data.sd.item[item_list[number].item_no] >= 10){
				Data.sd.etc_int[2]=item_list[number].item_no;
				// The previous highlight is cleared; tapping the selected slot again clears the
				// selection, so text 147 is shown instead of 146.
				if(Data.now_item!=null){
					Data.now_item.SetItem(-1);
					if(Data.now_item==item_list[number]){
						Data.sd.etc_int[2]=0;
						Data.now_item=null;
					}
				}
				item_list[number].SetItem(item_list[number].item_no);
				if(Data.sd.etc_int[2] != 0){
					SetMessage(Data.txt[146],-3);
				}else{
					SetMessage(Data.txt[147],-3);
				}
			}
		}else if(Data.csv_item[item_list[number].item_no].TYPE >= 30) {
			// Each "==" in the name is shown as a full-width colon.
			string txt=Data.csv_item[item_list[number].item_no].NAME;
			txt=txt.Replace("==","：");
			SetMessage(txt,-3);
		}else{
			// Equipping refreshes the slot icons, gem and HP readouts and status panel, then
			// saves.
			Data.playercontroller.Equip(item_list[number].item_no);
			SetMessage( Data.csv_item[item_list[number].item_no].NAME ,-3);
			clickItem = item_list[number].item_no;
			// A count of exactly 1 becomes 2 on first equip; larger values, which UpdateEquip uses
			// as experience, are left alone.
			if(Data.sd.item[item_list[number].item_no]==1){
				Data.sd.item[item_list[number].item_no]=2;
			}
			SetEquip();
			SetStatusWin();
			if(Data.now_item!=null){
				Data.now_item.SetItem(-1);
			}
			item_list[number].SetItem(item_list[number].item_no);
			Data.save();
		}

	}

	/// <summary>
	/// Grid views (3 and up) sit at x 0, equipment views at x 130; the status panel moves with the
	/// grid.
	/// </summary>
	void UpdateMenuMove( float value )
	{	// 指定値で移動
		if(MenuNo>=3){
			menu_pos.anchoredPosition=new Vector2(0,value);
			// The panel stays 370 below the grid: a grid at y 20 puts it at -350.
			status_pos.anchoredPosition=new Vector2(status_pos_x, value-380+10);
		}else{
			menu_pos.anchoredPosition=new Vector2(130,value);
			status_pos.anchoredPosition=new Vector2(status_pos_x, value-380+10);
		}
	}
	void UpdateListMove( float value )
	{	// 指定値で移動
		list_pos.anchoredPosition=new Vector2(0,value);
	}
	void UpdateTownMove( float value )
	{	// 指定値で移動
		town_pos.anchoredPosition=new Vector2(value, -655);
	}
	/// <summary>
	/// Only alpha is tweened; callers set the colour first.
	/// </summary>
	void UpdateMenuBack( float value )
	{	// 指定値で移動
		menu_back.color=new Color(menu_back.color.r,menu_back.color.g,menu_back.color.b,value);
	}
	/// <summary>
	/// After a fade to 0 the backdrop is hidden; after a fade up it releases EventStart so a
	/// waiting message can play.
	/// </summary>
	void CompleteMenuBack()
	{
		if(menu_back.color.a<=0){
			menu_back.gameObject.SetActive(false);
		}else{
			EventStart=true;
		}
	}
	void UpdateFace( float value )
	{	// 指定値で移動
		face_image.color=new Color(1,1,1,value);
	}
	void CompleteFace()
	{

	}
	void UpdateEventBack( float value )
	{	// 指定値で移動
		event_back.color=new Color(1,1,1,value);
	}
	void CompleteEventBack()
	{
		if(event_back.color.a<=0){
			event_back.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Ends a list slide: when closing it returns to the field (unless an event is running),
	/// destroys the rows, then opens any parked view; when opening it switches the arrow icon and
	/// hides the map.
	/// </summary>
	void CompleteListMove()
	{	// リスト表示移動終了
		domovewin=false;
		// 終了的な
		if(OpenMenu==0)
		{
			// An event keeps its state so closing a list does not end it.
			if(Data.is_state != STATE.EVENT_1){
				Data.is_state=STATE.FIELD;
			}
			list_base.SetActive(false);
			for(int i=0;i<listnum;i++){
				Destroy(list_list[i].gameObject);
			}
			listnum=0;
			
			// The parked view opens here, after the rows are destroyed, so a new list can reuse
			// list_list from index 0.
			if(MenuNo_next==10){
				ShopButton();
			}else if(MenuNo_next==11){
				TalKButton();
			}else if(MenuNo_next!=-1){
				ButtonEquip(MenuNo_next);
			}
			MenuNo_next=-1;
			// Checked again because the parked call may have opened another view and set OpenMenu
			// back to 1.
			if(OpenMenu==0){
				i_Arrow.sprite=Data.ui.ui_sprites[3];
				menu_back.gameObject.SetActive(false);
				status_message.gameObject.SetActive(false);
			}
			list_menu.GetComponent<GridLayoutGroup>().cellSize=new Vector2(700,160);

		}
		else {i_Arrow.sprite=Data.ui.ui_sprites[2];Data.map.SetActive(false);}
	}
	/// <summary>
	/// Same close and reopen sequence as CompleteListMove for the main grid, which is deactivated
	/// instead of rows being destroyed.
	/// </summary>
	void CompleteMenuMove()
	{	// リスト表示移動終了
		domovewin=false;
		if(OpenMenu==0){
			// 込み込み確定 
			main_menu.SetActive(false);
			if(Data.is_state != STATE.EVENT_1){
				Data.is_state=STATE.FIELD;
			}
			if(MenuNo_next==10){
				ShopButton();
			}else if(MenuNo_next==11){
				TalKButton();
			}else if(MenuNo_next!=-1){
				ButtonEquip(MenuNo_next);
			}
			MenuNo_next=-1;
			if(OpenMenu==0){
				i_Arrow.sprite=Data.ui.ui_sprites[3];
				menu_back.gameObject.SetActive(false);
				status_message.gameObject.SetActive(false);
			}
			
		}
		else {i_Arrow.sprite=Data.ui.ui_sprites[2];Data.map.SetActive(false);}
		
	}
	void CompleteTownMove()
	{	// 拠点メッセージ移動終了
		if(OpenTown==0){
			town_base.SetActive(false);
		}
	}
	public void SetArrowImage(int no)
	{
		i_Arrow.sprite=Data.ui.ui_sprites[no];
	}
	/// <summary>
	/// The colour of the back bar picks which bar moves: red means damage, so the back bar drains;
	/// otherwise the front bar catches up.
	/// </summary>
	void UpdateHpBar( float value )
	{	// 移動
		if(HP_Bar_Back_image.color != Color.red){
			HP_Bar.value=value;
		}else{
			HP_Bar_Back.value=value;
		}
	}
	void UpdateSpBar( float value )
	{	// 移動
		SP_Bar.value=value;
	}
	/// <summary>
	/// Sets both bars from hp/maxhp: 0 jumps at once, a positive no is healing (back bar jumps,
	/// front follows over 0.6 s) and a negative no is damage (front drops, back drains in red).
	/// </summary>
	public void SetHpBar(int no)
	{	// no==0　すぐ変更　no>0 移動 no==-1 移動 no<-1
		// For example 30 of 120 HP gives 0.25.
		float value=(float)Data.sd.hp/(float)Data.sd.maxhp;
		if(no==0){
			HP_Bar_Back.value=value;
			HP_Bar.value=value;
		}else if(no>0){
			HP_Bar_Back.value=value;
			iTwe(HP_Bar.value,value,0.6f,iTween.EaseType.easeInOutQuad,"UpdateHpBar",string.Empty);
			HP_Bar_Back_image.color = Color.white;
		}else{
			HP_Bar.value=value;
			iTwe(HP_Bar_Back.value,value,0.6f,iTween.EaseType.easeInOutQuad,"UpdateHpBar",string.Empty);
			HP_Bar_Back_image.color = Color.red;
		}
		Stamina_Text.text=Data.sd.hp+"/"+Data.sd.maxhp;
		
		// The text turns red below 15%: with 120 max HP that is under 18.
		if(Data.sd.hp<Data.sd.maxhp*0.15f){
			Stamina_Text.color=Color.red;
		}else{
			Stamina_Text.color=Color.white;
		}
	}
	public void SetCoin()
	{
		coinText.text=string.Empty+Data.sd.gold;
	}
	public void SetGem()
	{
		gemText.text=Data.sd.mp+"/"+Data.sd.maxmp;
		// Gems turn red when mp is below the cost of the equipped weapon's skill.
		if(Data.sd.mp<Data.SkillCost(Data.csv_item[Data.sd.equip[0]].ETC)){
			gemText.color=Color.red;
		}else{
			gemText.color=Color.white;
		}

	}
	public void SetSpBar()
	{
		// SP is stored as 0–10000, so 2500 fills a quarter.
		float value=(float)Data.sd.sp_skill/10000;
		SP_Bar.value=value;
	}
	/// <summary>
	/// Redraws the three slot icons, then the gem and HP readouts at once.
	/// </summary>
	public void SetEquip()
	{
		item_sword.SetItem(Data.sd.equip[0],2);
		item_armor.SetItem(Data.sd.equip[1],2);
		item_helm.SetItem(Data.sd.equip[2],2);
		SetGem();
		SetHpBar(0);
	}
	/// <summary>
	/// Equipped items' counts in Data.sd.item act as experience; this finds each slot's tier, adds
	/// gains from to, caps at the tier and limit-break bounds, and draws the three gauges.
	/// </summary>
	public void UpdateEquip( byte to )
	{
		// e0[i] becomes the first tier c whose EQ_EXP2 threshold is above the count; if none of
		// the five is, it keeps its earlier value.
		for(int i=0; i<3; i++){
			for(byte c=0; c<5; c++){
				if(Data.sd.item[Data.sd.equip[i]] < Data.EQ_EXP2[c]){
					Data.e0[i]=c;
					break;
				}
			}
		}
		// The weapon gains to + 1 and armor and helm to/2 each, so to 3 gives 4, 1 and 1.
		if(to!=0){
			Data.sd.item[Data.sd.equip[0]]+=(byte)(to+1);
			Data.sd.item[Data.sd.equip[1]]+=(byte)(to/2);
			Data.sd.item[Data.sd.equip[2]]+=(byte)(to/2);

			// Armor or helm whose number within its block of 21 is 0–3 gains one more point.
			if(Data.sd.equip[1]%21 <4){
				Data.sd.item[Data.sd.equip[1]]+=1;
			}
			if(Data.sd.equip[2]%21 <4){
				Data.sd.item[Data.sd.equip[2]]+=1;
			}
			if(Data.csv_item[Data.sd.equip[0]].TYPE==0){
				// Each carry adds its upgrade count modulo 2 and stays 0 or 1; only the equipped
				// type's carry moves.
				UP_WS = (UP_WS + Data.sd.item[Data.i_UP_WS]%2)%2;
			}
			if(Data.csv_item[Data.sd.equip[0]].TYPE==1){
				UP_WB = (UP_WB + Data.sd.item[Data.i_UP_WB]%2)%2;
			}	
			if(Data.csv_item[Data.sd.equip[0]].TYPE==2){
				UP_WL= (UP_WL + Data.sd.item[Data.i_UP_WL]%2)%2;
			}	
			if(Data.csv_item[Data.sd.equip[0]].TYPE==3){
				UP_WR = (UP_WR + Data.sd.item[Data.i_UP_WR]%2)%2;
			}	
			if(Data.csv_item[Data.sd.equip[1]].TYPE==10){
				UP_A1=(UP_A1+ Data.sd.item[Data.i_UP_A1]%2)%2;
			}	
			if(Data.csv_item[Data.sd.equip[1]].TYPE==11){
				UP_A2= (UP_A2+Data.sd.item[Data.i_UP_A2]%2)%2;
			}	
			if(Data.csv_item[Data.sd.equip[2]].TYPE==20){
				UP_H1= (UP_H1+Data.sd.item[Data.i_UP_H1]%2)%2;
			}	
			if(Data.csv_item[Data.sd.equip[2]].TYPE==21){
				UP_H2= (UP_H2+Data.sd.item[Data.i_UP_H2]%2)%2;
			}	
			
			// Upgrade bonus is count/2 plus the carry, adding half a point per upgrade item over
			// two calls.
			if(Data.csv_item[Data.sd.equip[0]].TYPE==0){
				Data.sd.item[Data.sd.equip[0]]+= (byte)((Data.sd.item[Data.i_UP_WS]/2) + UP_WS);
			}
			if(Data.csv_item[Data.sd.equip[0]].TYPE==1){
				Data.sd.item[Data.sd.equip[0]]+= (byte)((Data.sd.item[Data.i_UP_WB]/2) +UP_WB);
			}	
			if(Data.csv_item[Data.sd.equip[0]].TYPE==2){
				Data.sd.item[Data.sd.equip[0]]+= (byte)((Data.sd.item[Data.i_UP_WL]/2) +UP_WL);
			}	
			if(Data.csv_item[Data.sd.equip[0]].TYPE==3){
				Data.sd.item[Data.sd.equip[0]]+= (byte)((Data.sd.item[Data.i_UP_WR]/2) +UP_WR);
			}	
			if(Data.csv_item[Data.sd.equip[1]].TYPE==10){
				Data.sd.item[Data.sd.equip[1]]+= (byte)((Data.sd.item[Data.i_UP_A1]/2) +UP_A1);
			}	
			if(Data.csv_item[Data.sd.equip[1]].TYPE==11){
				Data.sd.item[Data.sd.equip[1]]+= (byte)((Data.sd.item[Data.i_UP_A2]/2) +UP_A2);
			}	
			if(Data.csv_item[Data.sd.equip[2]].TYPE==20){
				Data.sd.item[Data.sd.equip[2]]+= (byte)((Data.sd.item[Data.i_UP_H1]/2) +UP_H1);
			}	
			if(Data.csv_item[Data.sd.equip[2]].TYPE==21){
				Data.sd.item[Data.sd.equip[2]]+= (byte)((Data.sd.item[Data.i_UP_H2]/2) +UP_H2);
			}	

		}

		// Reaching the current tier threshold clamps the count there and marks the slot 100, a
		// full gauge.
		for(int i=0; i<3; i++){
			if(Data.sd.item[Data.sd.equip[i]] >= Data.EQ_EXP2[Data.e0[i]]){
				Data.sd.item[Data.sd.equip[i]]=Data.EQ_EXP2[Data.e0[i]];
				Data.e0[i]=100;
			}
		}
		// The weapon is also capped at EQ_EXP2[1 + limit-break count] for its type and marked 101
		// unless already 100; armor and helm follow below.
		if(Data.csv_item[Data.sd.equip[0]].TYPE==0 && Data.sd.item[Data.sd.equip[0]] >= Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_WS]] ){
			Data.sd.item[Data.sd.equip[0]]=Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_WS]];
			if(Data.e0[0] != 100){
				Data.e0[0]=101;
			}
		}
		if(Data.csv_item[Data.sd.equip[0]].TYPE==1 && Data.sd.item[Data.sd.equip[0]] >= Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_WB]] ){
			Data.sd.item[Data.sd.equip[0]]=Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_WB]];
			if(Data.e0[0] != 100){
				Data.e0[0]=101;
			}
		}
		if(Data.csv_item[Data.sd.equip[0]].TYPE==2 && Data.sd.item[Data.sd.equip[0]] >= Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_WL]] ){
			Data.sd.item[Data.sd.equip[0]]=Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_WL]];
			if(Data.e0[0] != 100){
				Data.e0[0]=101;
			}
		}
		if(Data.csv_item[Data.sd.equip[0]].TYPE==3 && Data.sd.item[Data.sd.equip[0]] >= Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_WR]] ){
			Data.sd.item[Data.sd.equip[0]]=Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_WR]];
			if(Data.e0[0] != 100){
				Data.e0[0]=101;
			}
		}
		if(Data.csv_item[Data.sd.equip[1]].TYPE==10 && Data.sd.item[Data.sd.equip[1]] >= Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_A1]] ){
			Data.sd.item[Data.sd.equip[1]]=Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_A1]];
			if(Data.e0[1] != 100){
				Data.e0[1]=101;
			}
		}
		if(Data.csv_item[Data.sd.equip[1]].TYPE==11 && Data.sd.item[Data.sd.equip[1]] >= Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_A2]] ){
			Data.sd.item[Data.sd.equip[1]]=Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_A2]];
			if(Data.e0[1] != 100){
				Data.e0[1]=101;
			}
		}
		if(Data.csv_item[Data.sd.equip[2]].TYPE==20 && Data.sd.item[Data.sd.equip[2]] >= Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_H1]] ){
			Data.sd.item[Data.sd.equip[2]]=Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_H1]];
			if(Data.e0[2] != 100){
				Data.e0[2]=101;
			}
		}
		if(Data.csv_item[Data.sd.equip[2]].TYPE==21 && Data.sd.item[Data.sd.equip[2]] >= Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_H2]] ){
			Data.sd.item[Data.sd.equip[2]]=Data.EQ_EXP2[1+Data.sd.item[Data.i_LB_H2]];
			if(Data.e0[2] != 100){
				Data.e0[2]=101;
			}
		}

		// Below 100 the gauge shows the count, 100 uses SetGage2 and 101 SetGage3.
		if(Data.e0[0]<100){
			item_sword.SetGage(Data.sd.item[Data.sd.equip[0]]);
		}else if(Data.e0[0]==100){
			item_sword.SetGage2();
		}else if(Data.e0[0]==101){
			item_sword.SetGage3();
		}
		if(Data.e0[1]<100){
			item_armor.SetGage(Data.sd.item[Data.sd.equip[1]]);
		}else if(Data.e0[1]==100){
			item_armor.SetGage2();
		}else if(Data.e0[1]==101){
			item_armor.SetGage3();
		}
		if(Data.e0[2]<100){
			item_helm.SetGage(Data.sd.item[Data.sd.equip[2]]);
		}else if(Data.e0[2]==100){
			item_helm.SetGage2();
		}else if(Data.e0[2]==101){
			item_helm.SetGage3();
		}
	}
	/// <summary>
	/// to picks the slot: 0 sword, 1 armor, 2 helm.
	/// </summary>
	public void ZeroBar(byte to)
	{
		if(to==0){
			item_sword.SetGage4();
		}
		if(to==1){
			item_armor.SetGage4();
		}
		if(to==2){
			item_helm.SetGage4();
		}
		SetEquip();
	}
	public bool GetMessActive()
	{
		return meswindow.gameObject.activeSelf;
	}
	public void MessageQuake()
	{
	}
	/// <summary>
	/// Queues mess for Update and picks its layout from item (see ItemMessage); null closes the
	/// window and text starting with 'g' goes to SetEventGraphic instead.
	/// </summary>
	public void SetMessage(string mess ,int item = 0)
	{	
		// -1000 ends the message with no other changes.
		if(item == -1000){ // 強制停止 
			MessageCount=0;
			nextMessage="end";
			return;
		}
		// Any non-zero code clears the slow-text request.
		if(item <0 || item>0){
			Data.ui.MessageSlow=false;	
			MessageSpeed=4;
		}
		ItemMessage=item;
		MessageSpeed=4;
		// -10 uses the -3 layout at speed 100 and is the only code that leaves the submenu open.
		if(item == -10){
			ItemMessage=item=-3;
			MessageSpeed=100;
		}else
		{
			CloseEtcMove();
		}
		
		// In the field, a code of 0 or above starts a new sequence: everything is hidden, the
		// backdrop dims from 0 to 0.6 over 1 s, and Update waits until CompleteMenuBack sets
		// EventStart.
		if(Data.is_state == STATE.FIELD){
			// 初出のメッセージだったら
			if(ItemMessage>=0){
				menu_back.gameObject.SetActive(false);
				meswindow.gameObject.SetActive(false);
				event_back.gameObject.SetActive(false);
				face_image.gameObject.SetActive(false);
				item_mess.gameObject.SetActive(false);
				message.color=new Color(1,1,1,0);
				meswindow.color=new Color(1,1,1,0);
				meswindow.gameObject.transform.localScale=new Vector3(1,0,1);
				menu_back.gameObject.SetActive(true);
				menu_back.color=new Color32(  0, 0, 0, 0);
				
				// Face -2 set below marks this as the sequence's first message for the portrait
				// logic.
				EventStart=false;
				iTwe( 0,0.6f, 1,iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
				
				MessageCount=0;
				MessageSpeed=2;
				Face=-2;
			}
		}
		
		// Any text beginning with 'g' is a graphic command and is never shown as text.
		if(mess!=null && mess[0]=='g'){
			SetEventGraphic(mess);
		}
		// おわりのメッセージだったら
		else if(mess==null)
		{
			// Closing: the window fades out toward "end" and a visible portrait fades too.
			nestFace=-1;
			Face=0;
			MessageCount=0;
			nextMessage="end";
			if(Data.is_state == STATE.EVENT_1){
				MessageSpeed=1;
				// During an event, closing with any code but -1 also fades the backdrop out.
				if(item!=-1 && menu_back.gameObject.activeSelf){
					iTwe( 0.6f,0, 0.6f,iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
				}
			}

			// Yes/no and small windows close at speed 4.
			if(meswindow.sprite==window_sprites[3]||meswindow.sprite==window_sprites[1]){
				MessageSpeed=4;
			}
			if(face_image.color.a>0){
				iTwe( face_image.color.a,0,0.6f,iTween.EaseType.linear,"UpdateFace", "CompleteFace");
			}
		}else if(!this.meswindow.gameObject.activeSelf)
		{
			// When the window was hidden, the timeline starts at 0.999 and Update runs once, so
			// the new text is laid out right away with no fade-out; while EventStart is false that
			// call returns and the text waits.
			this.meswindow.gameObject.SetActive(true);
			
			nextMessage=mess;
			MessageCount=0.999f;
			Update();
			// Switching between two different portraits fades the old one out.
			if(Face != -2 && Face!=0 && nestFace!=0 && nestFace!=Face){
				iTwe( face_image.color.a,0,0.6f,iTween.EaseType.linear,"UpdateFace", "CompleteFace");
			}
		}else{
			// With the window already up, the timeline restarts so the old text fades out and the
			// new one replaces it at 1; without a portrait this runs at speed 2.
			MessageCount=0;
			nextMessage=mess;
			if(nestFace == 0){
				MessageSpeed=2;
			}
		}
	}
	/// <summary>
	/// Plays the message timeline: 0–1 fades out the old content, at 1 the queued text is laid out,
	/// 1–2 fades it in, and from 2 it stays.
	/// </summary>
	void Update()
	{
		if(!EventStart){
			return;
		}
		// The delay holds the timeline without advancing it.
		if(Messagedelay>0){
			Messagedelay -=Time.deltaTime;
		}else if(this.meswindow.gameObject.activeSelf && MessageCount<500)
		{
			// Story mode 2 and the slow request override the speed SetMessage set.
			if(Data.eventroot.is_story==2){
				MessageSpeed=1.2f;
			}
			if(Data.ui.MessageSlow){
				MessageSpeed=2;
			}
			// MessageCount stops growing after 500, so a long-held message does not count forever.
			MessageCount+=(Time.deltaTime*MessageSpeed);


			if(MessageCount<1 && MessageSpeed<100)
			{
				// メッセージポップ中
				if(meswindow.sprite==window_sprites[0] || meswindow.sprite==window_sprites[2]){
					// Sprites 0 and 2 fade by alpha; the window itself fades only when the
					// portrait changes or for sprite 2.
					meswindow.gameObject.transform.localScale=new Vector3(1,1,1);
					message.color=new Color(1,1,1,1-MessageCount);
					if(nestFace!=Face || meswindow.sprite==window_sprites[2]){
						meswindow.color=new Color(1,1,1,1-MessageCount);
					}	

					// 顔があるなら
					if(nestFace!=Face){
						// かつ画像が表示されてる場合
						if(face_image.color.a>0){
							face_image.color=new Color(1,1,1,1-MessageCount);
						}	
					}
				}else{
					// Other sprites collapse vertically as scale y runs from 1 to 0.
					meswindow.gameObject.transform.localScale=new Vector3(1,1-MessageCount,1);
					message.color=new Color(1,1,1,1);
					meswindow.color=new Color(1,1,1,1);
				}
			}else if(nextMessage!=null){
				
				if(nextMessage=="end"){
					// 見えなくする
					if(ItemMessage != -1 && MenuNo_next==-1 && Data.is_state !=STATE.MENU_1){
						// The backdrop stays when a menu is open or parked, or for -1 messages.
						menu_back.gameObject.SetActive(false);
					}
					meswindow.gameObject.SetActive(false);
					face_image.gameObject.SetActive(false);
					message.color=new Color(1,1,1,0);
				}else{
					// nextMessage is cleared so this branch runs once per message.
					message.text=nextMessage;
					nextMessage=null;
					// ボタンによって変更
					if(ItemMessage==-2){
						// Yes/no layout: centred 900 × 200 at event_y with both buttons enabled.
						meswindow.sprite= window_sprites[1];
						item_mess.gameObject.SetActive(false);
						YES_button.gameObject.SetActive(true);
						NO_button.gameObject.SetActive(true);
						face_image.gameObject.SetActive(false);
						NO_button.interactable = true;
						YES_button.interactable = true;
						mess_pos.anchorMax =mess_pos.anchorMin =new Vector2(0.5f,0.5f);
						mess_pos.anchoredPosition=new Vector2(0,event_y);
						mess_pos.sizeDelta=new Vector2(900,200);
						text_pos.anchoredPosition=new Vector2(0,0);
						message.fontSize = 24;
					} else if(ItemMessage<=0){
						item_mess.gameObject.SetActive(false);
						YES_button.gameObject.SetActive(false);
						NO_button.gameObject.SetActive(false);
						face_image.gameObject.SetActive(false);
						// Small top-anchored windows: -5 is 680 × 260, -4 is 700 × 280, both at
						// -290; -1 and -3 are 700 × 120 at -226.
						if(ItemMessage==-1 || ItemMessage==-3 || ItemMessage==-4 || ItemMessage==-5){
							if(ItemMessage==-5){
								meswindow.sprite= window_sprites[0];
							}else{
								meswindow.sprite= window_sprites[3];
							}
							message.fontSize = 23;
							mess_pos.anchorMax =mess_pos.anchorMin =new Vector2(0.5f,1f);
							if(ItemMessage== -4 || ItemMessage==-5){
								if(ItemMessage==-5){
									message.fontSize = 23;
									mess_pos.anchoredPosition=new Vector2(0,-290);
									mess_pos.sizeDelta=new Vector2(680,260);
								}else{
									if(Data.sd.etc[5]%10==1){
										message.fontSize = 20;
									}else{
										message.fontSize = 23;
									}
									mess_pos.anchoredPosition=new Vector2(0,-290);
									mess_pos.sizeDelta=new Vector2(700,280);
								}
							}else{
								mess_pos.anchoredPosition=new Vector2(0,-226);
								mess_pos.sizeDelta=new Vector2(700,120);
							}
							text_pos.anchoredPosition=new Vector2(0,0);
						}else{
							message.fontSize = 26;
							mess_pos.anchorMax =mess_pos.anchorMin =new Vector2(0.5f,0.5f);
							// メッセージ
							
							mess_pos.anchoredPosition=new Vector2(0,-200+event_y);
							mess_pos.sizeDelta=new Vector2(900,220);
							text_pos.anchoredPosition=new Vector2(0,0);

							meswindow.gameObject.transform.localScale=new Vector3(1,1,1);
							
							// 戦闘中の場合 へんしゅう* 串刺し1より上にする
							Data.eventroot.next_ok=true;
							// Event text sets next_ok and a short playercontroller.time, which
							// blocks field buttons meanwhile.
							Data.playercontroller.time=0.5f;
							if(nestFace == 0){
								// もし白フチだったら（おきなったら）メッセージ長さ調整
								message.fontSize = 26;
								int setnum=(message.text.Split('\n').Length -1);
								mess_pos.sizeDelta=new Vector2(120+(1.85f*message.preferredWidth),120+(60*setnum));
								// ウィンドウを真ん中から下に移す
								mess_pos.anchoredPosition=new Vector2(0,event_y);
								// メッセージを真ん中から上に移す
								meswindow.sprite= window_sprites[2];
								text_pos.anchoredPosition=new Vector2(0,0);
							}else if(Data.sol.intensity>=1 || nestFace==17|| nestFace==16){
								// もし白フチだったら（こわれたら）メッセージ長さ調整
								message.fontSize = 26;
								// Same fit but the position is kept when intensity is 1 or more or
								// for portraits 16 and 17.
								int setnum=(message.text.Split('\n').Length -1);
								mess_pos.sizeDelta=new Vector2(120+(1.85f*message.preferredWidth),120+(60*setnum));
								meswindow.sprite= window_sprites[2];
							}else{
								meswindow.sprite= window_sprites[0];
							}
							// Portrait 100 resets to none and marks the next message as a first
							// one.
							if(nestFace == 100){
								nestFace=0;
								Face=-2;
								// 顔文字でなければ窓もリセット
								if(meswindow.sprite!=window_sprites[2]){
									meswindow.sprite= window_sprites[0];
								}
							}

							if(nestFace==0 && Face==-2){
								// おきな初回
							}else if(nestFace!=0 && nestFace!=Face){
								// 顔文字なしから顔つきに、顔つき同士
								string setname = (nestFace.ToString());
								// The portrait loads from Resources with its number padded to two
								// digits: 5 loads "event/ch05".
								setname="event/ch"+setname.PadLeft(2,'0');
								face_image.sprite=Resources.Load<Sprite>(setname);
								face_image.gameObject.SetActive(true);
								face_image.color=Color.clear;
								
								
								

								// On the first portrait or in story mode 2 the text is hidden, the
								// face fades in over 1 s and the timeline waits 1.5 s at speed 1;
								// the face reaches alpha 0.7 in story mode 2 or at intensity 1 and
								// up, otherwise 1.
								if(Face==-2 || Data.eventroot.is_story == 2 ){
									message.color=meswindow.color=Color.clear;
									if(Data.eventroot.is_story == 2 || Data.sol.intensity>=1 )
									{
										iTwe( 0,0.7f, 1,iTween.EaseType.easeInQuart, "UpdateFace", "CompleteFace");
									}else{
										iTwe( 0,1, 1,iTween.EaseType.easeInQuart, "UpdateFace", "CompleteFace");
									}
									Messagedelay=1.5f;
									MessageSpeed=1;

									Data.playercontroller.time=2.51f;
								}else if(Data.eventroot.is_story == 2 || Data.sol.intensity>=1 )
								{
									iTwe( 0,0.7f, 0.3f,iTween.EaseType.easeInQuart, "UpdateFace", "CompleteFace");
								}else{
									iTwe( 0,1, 0.3f,iTween.EaseType.easeInQuart, "UpdateFace", "CompleteFace");
								}

								Face=nestFace;
							}else{
								// With no portrait requested, a visible one fades out.
								if(nestFace==0)
								{
									if(face_image.color.a>0){
										Face=nestFace;
										iTwe( face_image.color.a,0,0.6f,iTween.EaseType.easeInQuart,"UpdateFace", "CompleteFace");
									}
								}
								face_image.gameObject.SetActive(true);
							}
						}
					}else
					{
						// Item windows show the item icon and shift the text 64 to the right.
						MessageSpeed=4;
						meswindow.sprite= window_sprites[1];
						
						item_mess.gameObject.SetActive(true);
						YES_button.gameObject.SetActive(false);
						NO_button.gameObject.SetActive(false);
						face_image.gameObject.SetActive(false);
						mess_pos.sizeDelta=new Vector2(900,200);
						// Code 999 is an item layout without icon.
						if(ItemMessage == 999){
							item_mess.gameObject.SetActive(false);
							text_pos.anchoredPosition=new Vector2(0,0);
						}else{
							item_mess.gameObject.SetActive(true);
							item_mess.SetItem(ItemMessage,1);
							text_pos.anchoredPosition=new Vector2(64,0);
							// Items from 427 get a taller window and no pickup sound.
							if(ItemMessage>=427){
								mess_pos.sizeDelta=new Vector2(900,300);
							}else{
								Sound.PlaySe("item_get",-1);
							}
						}
						mess_pos.anchorMax =mess_pos.anchorMin =new Vector2(0.5f,0.5f);
						// メッセージ
						mess_pos.anchoredPosition=new Vector2(0,event_y);
						
						// Same language test as in Start picks font 21 or 24.
						if(Data.sd.etc[5]%10==1){
							message.fontSize = 21;
						}else{
							message.fontSize = 24;
						}
						
					}
				}
				
			}else if(MessageCount<2)
			{
				// メッセージポップ中
				if(meswindow.sprite==window_sprites[0] || meswindow.sprite==window_sprites[2]){
					// Fade-in mirrors the fade-out, running alpha or scale from 0 to 1.
					meswindow.gameObject.transform.localScale=new Vector3(1,1,1);
					message.color=new Color(1,1,1,MessageCount-1);
					if(meswindow.color.a!=1){
						meswindow.color=new Color(1,1,1,MessageCount-1);
					}
				}else{
					meswindow.gameObject.transform.localScale=new Vector3(1,MessageCount-1,1);
					message.color=new Color(1,1,1,1);
					meswindow.color=new Color(1,1,1,1);
				}
			}

			if(MessageCount>=2){
				// 完全に表示されたとき
				// すぐに消して欲しい も容量の問題ではないのだ
				if(ItemMessage==-1 && MessageCount>16){
					// -1 messages close by themselves once the count passes 16, about 3.5 s after
					// full view at speed 4.
					MessageCount=0;
					nextMessage="end";
				}

				// Final values are forced since the last step may stop short of full alpha.
				meswindow.gameObject.transform.localScale=new Vector3(1,1,1);
				message.color=new Color(1,1,1,1);
				meswindow.color=new Color(1,1,1,1);
			}
		}
	}
	public void SetMessageWidth()
	{
		this.message.gameObject.transform.localScale=new Vector3(1.5f,2.2f,1);
		this.status_message.gameObject.transform.localScale=new Vector3(1.3f,1.8f,1);
	}
	/// <summary>
	/// "g_end" fades the backdrop out over 1 s, or hides it if already invisible; any other name
	/// loads "event/" plus the name and fades it in over 2 s after 0.4 s.
	/// </summary>
	public void SetEventGraphic(string mess)
	{
		float target_num=1;
		if(Data.eventroot.is_story == 2){
			target_num=1;
		}
		if(mess=="g_end"){
			if(event_back.color.a>0){
					iTwe( target_num,0, 1,iTween.EaseType.linear,"UpdateEventBack", "CompleteEventBack");
			}else{
				event_back.gameObject.SetActive(false);
			}
		}else
		{
			string setname= ("event/"+mess);
			event_back.sprite=Resources.Load<Sprite>(setname);
			event_back.gameObject.SetActive(true);
			event_back.color=Color.clear;
			iTwe( 0,target_num, 2,iTween.EaseType.linear,"UpdateEventBack", "CompleteEventBack",0.4f);
			
			// The title image is scaled 3, others 3.5.
			if(mess=="g_title"){
				event_back.gameObject.transform.localScale= Vector3.one*3;
			}else{
				event_back.gameObject.transform.localScale= Vector3.one*3.5f;
			}
		}
	}
	public void SetStatusWin()
	{
		status_message.gameObject.SetActive(true);
		// STR is base plus 10 per equipped STR point: base 20 with items giving 1, 0 and 2 shows
		// 50.
		int setint = Data.sd.str + (
			(Data.csv_item[Data.sd.equip[0]].STR*10) +
			(Data.csv_item[Data.sd.equip[1]].STR*10) +
			(Data.csv_item[Data.sd.equip[2]].STR*10)
			);
		
		// DEF adds 5 per point; SPD below also multiplies the base by 5.
		int set_def = Data.sd.def + (
			(Data.csv_item[Data.sd.equip[0]].DEF*5) +
			(Data.csv_item[Data.sd.equip[1]].DEF*5) +
			(Data.csv_item[Data.sd.equip[2]].DEF*5)
			);
		int set_spd = (Data.sd.spd*5) + (
			(Data.csv_item[Data.sd.equip[0]].SPD*5) +
			(Data.csv_item[Data.sd.equip[1]].SPD*5) +
			(Data.csv_item[Data.sd.equip[2]].SPD*5)
			);

		string txt_status=("HP :"+Data.sd.hp + "/"+Data.sd.maxhp+"\n");
		txt_status+=("MP :"+Data.sd.mp + "/"+Data.sd.maxmp+"\n");
		
		// With clickItem set, a non-zero stat of that item is shown in brackets with the same
		// multipliers.
		if(clickItem == 0){
			txt_status+="STR:"+setint+"\n";
			txt_status+="DEF:"+set_def+"\n";
			txt_status+="SPD:"+set_spd+"\n";
		}else{
			if(Data.csv_item[clickItem].STR==0){
				txt_status+="STR:"+setint+"\n";
			}else{
				txt_status+="STR:"+setint+"("+(Data.csv_item[clickItem].STR*10)+")\n";
			}
			if(Data.csv_item[clickItem].DEF==0){
				txt_status+="DEF:"+set_def+"\n";
			}else{
				txt_status+="DEF:"+set_def+"("+(Data.csv_item[clickItem].DEF*5)+")\n";
			}
			if(Data.csv_item[clickItem].SPD==0){
				txt_status+="SPD:"+set_spd+"\n";
			}else{
				txt_status+="SPD:"+set_spd+"("+(Data.csv_item[clickItem].SPD*5)+")\n";
			}
		}
		txt_status+="\n";
		// ETC 0 means no skill, so no level or cost is shown.
		if(Data.csv_item[Data.sd.equip[0]].ETC==0){
			txt_status+="skill："+"\n\u3000"+Data.SkillName(Data.csv_item[Data.sd.equip[0]].ETC)+"\n";
			txt_status+=Data.txt[148];
		}else{
			txt_status+="skill："+"\n\u3000"+Data.SkillName(Data.csv_item[Data.sd.equip[0]].ETC)+" Lv"+Data.SkillLv(Data.sd.equip[0])+"\n";

			txt_status+=Data.txt[149]+Data.SkillCost(Data.csv_item[Data.sd.equip[0]].ETC)+"\n\n";
		}
		txt_status+=Data.txt[150]+ Data.sd.event_num+"\n";
		txt_status+=Data.txt[151]+ Data.sd.move_num+"\n";
		txt_status+=Data.txt[152]+ Data.sd.break_num+"\n";
		txt_status+=Data.txt[153]+ Data.sd.lvup_num+"\n";
		txt_status+=Data.txt[154]+ Data.sd.dungeon_num+"\n";
		txt_status+=Data.txt[155]+ Data.sd.crystal_num;
		// The etc_int[3] line appears only when it is positive.
		if(Data.sd.etc_int[3]>0){
			txt_status+="\n"+Data.txt[161]+Data.sd.etc_int[3];
		}
		
		status_message.text=txt_status;
	}
	/// <summary>
	/// Tweens a value on this object; iTween calls update and complete by name on this component,
	/// and string.Empty means no completion call.
	/// </summary>
	void iTwe(float from,float to,float time,iTween.EaseType easetype,string update,string complete,float delay = 0){
		iTween.ValueTo( this.gameObject, iTween.Hash("from", from, "to", to, "time", time,"delay",delay, "onupdate",update,"oncomplete",complete, "easetype",easetype));
	}

    /// <summary>
    /// Same dispatch as ZoomCamera, but in the field it starts event 27 with no shop or quest
    /// check.
    /// </summary>
    public void GameEnd(){
        if(Data.ui.domovewin){
            return;
        }		
		if(Data.is_state == STATE.FIELD && Data.playercontroller.time>0){
			return;
		}
		if(Data.is_state == STATE.FIELD){
			SetLR(false);
			Data.eventroot.DirectEvent(27);
		}else if(Data.is_state == STATE.MENU_1){
			Data.ui.CloseWindow();
			Data.map.SetActive(true);
			Data.ui.iTwe( 1,0, 0.3f,iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
		}else if(Data.is_state == STATE.BATTLE)
		{
			if(Data.nEnemyCount!=0){
				if(Data.eventroot.battle_num_max!=99){
					Data.eventroot.DirectEvent(1);
				}else{
					Data.eventroot.DirectEvent(25);
				}
			}
		}
    }
	

}
