/*
 * Drives the player character in two modes: a tile-by-tile town walk and a free-moving battle
 * where the player is flung by drags. Update reads pointer input through a press/hold/release
 * state that ClickAreaDown and ClickAreaUp set and Update then advances. It also owns shared
 * global effects: it rewrites Time.timeScale each frame, fades Data.sol.intensity back toward
 * zero, regenerates HP/MP in town from wall-clock ticks, and publishes stage bounds and hit size
 * to Data. HitCombo, DamageCombo and ResetCombo keep a timed hit counter that CalcCombo counts
 * down each frame, while damage, LvUp and Equip are called from outside to apply hits, stat growth
 * and gear. Start must run before Update, because Update uses the renderers and shadow that Start
 * creates.
 */
using UnityEngine;
using System;

public class PlayerController : MonoBehaviour
{
	public int chip_E = 10;
	public int chip_S;
	
	/// <summary>
	/// Launch speed in world units per second. Equip overwrites it with the summed speed stats
	/// times 0.65, so this starting value only lasts until Start calls Equip(-1).
	/// </summary>
	public float speed = 10f;
	/// <summary>
	/// Equip recomputes this as 1.2 × (1 + 0.3 per coin-item level); for example, level 2 gives 1.2
	/// × 1.6 = 1.92.
	/// </summary>
	public float magnet = 1f;
	
	/// <summary>
	/// Multiplier applied to the reflected velocity after a wall bounce; 1 keeps the full speed.
	/// </summary>
	private float bound_drag = 1f;
	/// <summary>
	/// Fraction of velocity lost per second in battle. Equip resets it to 1 and lowers it to 0.75
	/// for weapon type 2. At 1 and 60 fps, velocity is scaled by 59/60 each frame.
	/// </summary>
	private float move_drag = 1f;
	/// <summary>
	/// Below this speed the velocity snaps to zero and the attack ends; it is compared squared (4)
	/// against sqrMagnitude.
	/// </summary>
	private float minspeed = 2f;
	/// <summary>
	/// Braking rate while the pointer is held. The per-frame rate is capped at 1 so a long frame
	/// zeroes the velocity instead of reversing it.
	/// </summary>
	private float stop_drag = 20f;
	/// <summary>
	/// Cooldown written into time after each launch; Equip sets it per weapon type.
	/// </summary>
	private float waittime = 0.3f;
	
	/// <summary>
	/// Str and Def are recomputed in Equip from base stats plus every equipped item.
	/// </summary>
	public int Str = 10;
	public int Def = 10;
	
	/// <summary>
	/// Reset to 0 on every launch, every wall contact and the case-10 skill.
	/// </summary>
	public int BleakNum = 10;
	/// <summary>
	/// isHitX and isHitY are +1 normally and -1 for the frame the player is clamped to a stage
	/// edge. They act as sign multipliers when reflecting move_vec and are set back to 1 right
	/// after.
	/// </summary>
	public int isHitX = 1;
	public int isHitY = 1;
	/// <summary>
	/// Base hit radius; Update copies it into Data.hitsize while attacking.
	/// </summary>
	public float hit_size = 1f;
	
	//位置
	public Vector3 mouse_down_pos = Vector3.zero;
	/// <summary>
	/// pos is the working position integrated during Update and written to the transform at the
	/// end.
	/// </summary>
	public Vector3 old_pos = Vector3.zero;
	public Vector3 pos = Vector3.zero;
	
	//move
	public Vector3 move_vec = Vector3.zero;

	[NonSerialized]
	public GameObject myShadow;
	/// <summary>
	/// Secondary velocity pushed by skills. It is integrated alongside move_vec but decays at its
	/// own fixed rate of 5 per second.
	/// </summary>
	public Vector3 force_vec = Vector3.zero;
	/// <summary>
	/// Scratch vector: first the offset to each enemy during the nearest search, then the chosen
	/// target point.
	/// </summary>
	public Vector3 len = Vector3.zero;
	
	/// <summary>
	/// Seconds left on a power-up. Skills 30–32 set types 1–3; once the time runs out, Update
	/// clears the type to 0. Types 1 and 4 block damage, 3 and 4 skip move drag, and type 4 doubles
	/// launch speed and skips braking.
	/// </summary>
	public float PowUpTime;
	public int PowUpType;

	/// <summary>
	/// General input cooldown: while positive it blocks town steps, event advancing, launches and
	/// skills.
	/// </summary>
	public float time;
	/// <summary>
	/// Throttles the aim-arrow effect to one spawn per 0.03 s while holding.
	/// </summary>
	public float teme_time;
	/// <summary>
	/// Skill cooldown. skill_time2 separately gates the extra enemy-move effect at 3 s.
	/// </summary>
	public float skill_time;
	public float skill_time2;
	
	/// <summary>
	/// damage_time is the hurt period that drives Data.sol.intensity; while muteki_time is
	/// positive, damage is ignored.
	/// </summary>
	public float damage_time;
	public float muteki_time;

	/// <summary>
	/// Accumulates across town and battle frames; every 10 s it adds one to Data.sd.etc_int[1].
	/// </summary>
	public float battle_time;
	
	private SpriteRenderer HeadRoot;
	private SpriteRenderer BodyRoot;
	public  SpriteRenderer WeaponRoot;

	/// <summary>
	/// While positive, Time.timeScale is set to 1 minus the remaining time, ramping back to 1. For
	/// example, damage sets 0.7, so 0.2 s later the scale is 0.5.
	/// </summary>
	public float TimeScale_time;

	#region combo
	/// <summary>
	/// fComboTime is the seconds left before the combo resets; nComboNum is the current hit count.
	/// </summary>
	public float fComboTime;
	public int nComboNum;
	#endregion
	
	/// <summary>
	/// Finds the child renderers named head, body and weapon, spawns the shadow, and puts the trail
	/// on the Stage sorting layer. Equip(-1) then applies all three saved equipment slots.
	/// </summary>
	void Start()
	{
		teme_time = 0;
		HeadRoot = this.gameObject.transform.FindChild ("head").GetComponent<SpriteRenderer> ();
		BodyRoot = this.gameObject.transform.FindChild ("body").GetComponent<SpriteRenderer> ();
		WeaponRoot = this.gameObject.transform.FindChild ("weapon").GetComponent<SpriteRenderer> ();
		this.myShadow = (GameObject)Instantiate (Data.ShadowPrefab);
		myShadow.GetComponent<SpriteRenderer> ().sprite = BodyRoot.sprite;
		base.GetComponent<TrailRenderer>().sortingLayerName = "Stage";
		base.GetComponent<TrailRenderer>().sortingOrder = 2;
		Equip (-1);
	}
	
	/// <summary>
	/// 0 idle, 1 pressed, 2 held, 3 released. The setters below write 1 and 3, and Update advances
	/// 1→2 and 3→0, so each edge is seen by a single Update.
	/// </summary>
	public byte isClickArea;
	
	public void ClickAreaDown() {
		isClickArea = 1;
	}
	
	public void ClickAreaUp() {
		isClickArea = 3;
	}
	
	/// <summary>
	/// Set to 1 by launches, wall contacts and skills. HitCombo consumes it, so each action adds at
	/// most one hit to the combo.
	/// </summary>
	public int doComboOk = 0;
	
	public bool isAttack;
	public byte WeaponType;
	
	void Update()
	{
		// The local keeps the value from before advancing, so the rest of this Update still sees 1
		// or 3 on the edge frame while the field has already moved on.
		byte isClickArea = this.isClickArea;
		if (this.isClickArea == 1) {
			this.isClickArea = 2;
		} else {
			if (this.isClickArea == 3) {
				this.isClickArea = 0;
			}
		}
		// The shadow follows the body at a fixed offset with z cancelled to 0, half scale, tilted
		// 45° and turned with the player.
		myShadow.transform.position = BodyRoot.gameObject.transform.position+new Vector3(0.1f,-0.2f,-BodyRoot.gameObject.transform.position.z);
		myShadow.transform.localScale = BodyRoot.gameObject.transform.localScale * 0.5f;
		myShadow.transform.eulerAngles = new Vector3 (45f, 0f, this.transform.eulerAngles.z);
		// Time-scale priority: the damage ramp first, then the battle speed-up below, otherwise 1.
		// The LeftControl and LeftShift keys further down override all of these for the frame.
		if (this.TimeScale_time > 0f)
		{
			this.TimeScale_time -= Time.deltaTime;
			if (this.TimeScale_time <= 0f)
			{
				Time.timeScale = 1f;
			}
			else
			{
				Time.timeScale = 1f-this.TimeScale_time;
			}
		}
		else if (Data.eventroot.battle_num_max == 99 && Data.is_state == STATE.BATTLE)
		{
			// Base 1.6 when mugen_town_no % 5 is 2, otherwise 1, plus 0.02 per battle_num, capped
			// at 3. For example, base 1 with battle_num 30 gives 1.6, and battle_num 120 would
			// give 3.4, clamped to 3.
			if (Data.eventroot.mugen_town_no % 5 == 2) {
				Time.timeScale = 1.6f;
			}
			else {
				Time.timeScale = 1f;
			}
			Time.timeScale += Data.eventroot.battle_num * 0.02f;
			if (Time.timeScale > 3f)
			{
				Time.timeScale = 3f;
			}
		}
		else
		{
			Time.timeScale = 1f;
		}
		// Mathf.Max with 1 pulls channels above 1 down by 10% per frame and lifts any below 1
		// straight to 1, so a flash set elsewhere settles back at white. The result is shared by
		// the head, body and weapon.
		Color color = this.HeadRoot.material.color;
		color.r = Mathf.Max (1f, color.r * 0.9f);
		color.g = Mathf.Max (1f, color.g * 0.9f);
		color.b = Mathf.Max (1f, color.b * 0.9f);
		color.a = Mathf.Max (1f, color.a - 1.5f * Time.deltaTime);
		this.HeadRoot.material.color = color;
		this.BodyRoot.material.color = color;
		this.WeaponRoot.material.color = color;
		if (Data.is_state == STATE.TOWN)
		{
			// DateTime ticks are 100 ns, so dividing by 1,000,000 counts tenths of a second. At
			// item level 0 the interval is 300 units (30 s); at level 2 it is 100 (10 s). After 75
			// s at level 0, 750 / 300 = 2 is restored. The stamp then resets to now, and the
			// leftover fraction is dropped.
			long ticks = DateTime.Now.Ticks;
			int interval = 300 / (Data.sd.item[Data.i_TIME_HP] + 1);
			if ((ticks - Data.sd.time) / 1000000L > interval)
			{
				if (Data.sd.hp < Data.sd.maxhp)
				{
					Data.AddHp((int)((ticks - Data.sd.time) / 1000000L / interval));
				}
				if (Data.sd.mp < Data.sd.maxmp)
				{
					Data.AddMp((int)((ticks - Data.sd.time) / 1000000L / interval));
				}
				Data.sd.time = ticks;
			}
			// Dividing by 10,000,000 gives seconds, so 3600 is one hour since neko_time. This only
			// moves is_bonus from 0 to 1.
			if (Data.sd.move_num >= 30 && Data.is_bonus == 0 && (DateTime.Now.Ticks - Data.sd.neko_time) / 10000000L > 3600L)
			{
				Data.is_bonus = 1;
			}
		}
		this.battle_time += Time.deltaTime;
		if (this.battle_time > 10f)
		{
			this.battle_time = 0f;
			Data.sd.etc_int[1]++;
		}
		// old_pos always equals the transform position here; the rest of Update changes only pos.
		this.pos = this.transform.position;
		this.old_pos = this.pos;
		Vector3 position = Camera.main.transform.position;
		// Camera cell on a 16-unit grid, with an 8-unit offset before the integer truncation.
		Data.camPosX = (int)((position.x + 8f) / 16f);
		Data.camPosY = (int)((position.y - 8f) / 16f);
		if (this.time > 0f)
		{
			this.time -= Time.deltaTime;
		}
		this.CalcCombo();
		// Delete breaks every enemy; LeftControl runs at 10× speed and, during EVENT_1, advances
		// the event without a click, held back by the 1 s cooldown; LeftShift slows to 0.2×.
		if (Input.GetKeyDown(KeyCode.Delete))
		{
			for (int j = 0; j < Data.nEnemyCountMAX; j++)
			{
				if (Data.Enemy[j] != null)
				{
					Data.Enemy[j].mySpriteRenderer.material.color = new Color(10f, 10f, 10f, 0.75f);
					Data.Enemy[j].RandomBreak(50 + Data.Enemy[j].BleakNumMax);
				}
			}
		}
		if (Input.GetKey(KeyCode.LeftControl))
		{
			Time.timeScale = 10f;
			if (Data.is_state == STATE.EVENT_1)
			{
				this.damage_time = 0f;
				if (Data.eventroot.step != 24 && Data.eventroot.next_ok && this.time <= 0f)
				{
					Data.eventroot.NextEvent(-1);
					this.time = 1f;
					Sound.PlaySe("yes", -1);
				}
				return;
			}
		}
		else
		{
			if (Input.GetKey(KeyCode.LeftShift))
			{
				Time.timeScale = 0.2f;
			}
		}
		// On the press frame, a tap effect plays at the world point 10 units in front of the
		// camera. The field keeps the raw screen position because drags are measured in pixels.
		if (isClickArea == 1) {
			Vector3 mouse_down_pos = Input.mousePosition;
			mouse_down_pos.z = 10;
			mouse_down_pos = Camera.main.ScreenToWorldPoint(mouse_down_pos);
			this.mouse_down_pos = Input.mousePosition;
			Data.PlayEffectRnd(EFF_MOVE.TAP, 0, mouse_down_pos, 0f, 1f, Vector3.zero, 360f, 0f);
		}
		// During EVENT_1, a click advances the event unless step is 24 or next_ok is false, then
		// waits 1 s. Movement is skipped entirely.
		if (Data.is_state == STATE.EVENT_1)
		{
			this.damage_time = 0f;
			if (Data.eventroot.step != 24 && Data.eventroot.next_ok && Input.GetMouseButtonDown(0) && this.time <= 0f)
			{
				Data.eventroot.NextEvent(-1);
				this.time = 1f;
				Sound.PlaySe("yes", -1);
			}
			return;
		}
		if (Data.is_state >= STATE.GAME_OVER)
		{
			return;
		}
		// Every later branch is skipped while flag 8393 is set.
		if (Data.GetFlag(8393) == 1)
		{
			return;
		}
		// Town mode moves in 16-unit grid cells. Row numbers grow downward, hence the negated y;
		// the int cast truncates toward zero.
		if (Data.is_state == STATE.TOWN)
		{
			this.move_vec = Vector3.zero;
			Data.PosX = (int)((this.pos.x + 8f) / 16f);
			Data.PosY = -(int)((this.pos.y - 8f) / 16f);
			// Fades intensity toward zero at 2 per second from either sign, clamping so it never
			// crosses zero. The same block appears in BATTLE_START and after damage ends.
			if (Data.sol.intensity > 0f)
			{
				Data.sol.intensity -= Time.deltaTime * 2f;
				if (Data.sol.intensity < 0f)
				{
					Data.sol.intensity = 0f;
				}
			}
			if (Data.sol.intensity < 0f)
			{
				Data.sol.intensity += Time.deltaTime * 2f;
				if (Data.sol.intensity > 0f)
				{
					Data.sol.intensity = 0f;
				}
			}
			// Shows town guide message 121 once; nGuideNum stays non-zero afterward.
			if (Data.nGuideNum == 0)
			{
				Data.ui.SetMessage(Data.txt[121], -3);
				Data.nGuideNum++;
			}
			// The swipe is measured from the press point to the current pointer while held, so a
			// step can fire before release and repeat every 0.25 s. etc[17] == 1 inverts it.
			if (this.time <= 0f && isClickArea == 2)
			{
				Vector3 mousePos = Input.mousePosition;
				int dx = (int)mousePos.x - (int)this.mouse_down_pos.x;
				int dy = (int)mousePos.y - (int)this.mouse_down_pos.y;
				if (Data.sd.etc[17] == 1)
				{
					dx = -dx;
					dy = -dy;
				}
				// A direction is taken only when the axes differ by more than 10 pixels. dx 40, dy
				// 35 gives 5 and is ignored; dx 40, dy 10 gives 30 and is horizontal.
				if (Mathf.Abs(Mathf.Abs(dx) - Mathf.Abs(dy)) > 10)
				{
					byte moveDir = 0;
					int nextX = 0;
					int nextY = 0;
					if (Mathf.Abs(dx) > Mathf.Abs(dy))
					{
						if (dx > 0)
						{
							this.time = 0.25f;
							Data.sd.player_rot = 270f;
							iTween.RotateTo(base.gameObject, iTween.Hash("z", 270, "time", 0.5f));
							// A neighbouring tile is open when (id - 1) % 32 < 18; id 5 gives 4
							// and is open, id 20 gives 19 and is blocked. The facing and cooldown
							// change even when blocked.
							if ((Data.mapdata.layer.Get(Data.PosX + 1, Data.PosY) - 1) % 32 < 18)
							{
								moveDir = 1;
								nextX = Data.PosX + 1;
								nextY = Data.PosY;
							}
							else
							{
								iTween.ShakePosition(base.gameObject, iTween.Hash("x", 3, "time", 0.4f));
							}
						}
						if (dx < 0)
						{
							this.time = 0.25f;
							Data.sd.player_rot = 90f;
							iTween.RotateTo(base.gameObject, iTween.Hash("z", 90, "time", 0.5f));
							if ((Data.mapdata.layer.Get(Data.PosX - 1, Data.PosY) - 1) % 32 < 18)
							{
								moveDir = 2;
								nextX = Data.PosX - 1;
								nextY = Data.PosY;
							}
							else
							{
								iTween.ShakePosition(base.gameObject, iTween.Hash("x", 3, "time", 0.4f));
							}
						}
					}
					if (Mathf.Abs(dx) < Mathf.Abs(dy))
					{
						if (dy > 0)
						{
							this.time = 0.25f;
							Data.sd.player_rot = 0f;
							iTween.RotateTo(base.gameObject, iTween.Hash("z", 0, "time", 0.5f));
							if ((Data.mapdata.layer.Get(Data.PosX, Data.PosY - 1) - 1) % 32 < 18)
							{
								moveDir = 3;
								nextX = Data.PosX;
								nextY = Data.PosY - 1;
							}
							else
							{
								iTween.ShakePosition(base.gameObject, iTween.Hash("y", 3, "time", 0.4f));
							}
						}
						if (dy < 0)
						{
							this.time = 0.25f;
							Data.sd.player_rot = 180f;
							iTween.RotateTo(base.gameObject, iTween.Hash("z", 180, "time", 0.5f));
							if ((Data.mapdata.layer.Get(Data.PosX, Data.PosY + 1) - 1) % 32 < 18)
							{
								moveDir = 4;
								nextX = Data.PosX;
								nextY = Data.PosY + 1;
							}
							else
							{
								iTween.ShakePosition(base.gameObject, iTween.Hash("y", 3, "time", 0.4f));
							}
						}
					}
					// moveDir codes: 1 right, 2 left, 3 row − 1 (up), 4 row + 1 (down).
					if (moveDir != 0)
					{
						Data.ui.SetMessage(null, -1000);
					}
					if (moveDir != 0)
					{
						Sound.PlaySe("attack", -1);
						Data.ui.SetLR(false);
						Data.ui.CloseEtcMove();
						if (Data.is_bonus == 2 || Data.is_bonus == 3)
						{
							Data.is_bonus = 0;
						}
						// Two flag blocks are indexed x + y × 64, the second offset by 4096.
						// Stepping onto a cell with either flag clear goes through event checks.
						if (Data.GetFlag(nextX + nextY * 64) == 0 || Data.GetFlag(4096 + nextX + nextY * 64) == 0)
						{
							// Refused when CheckEvent_WalkOk is false and HP is under 15% of max.
							// 1800 s is thirty minutes since inn_time.
							if (!Data.eventroot.CheckEvent_WalkOk(nextX, nextY) && Data.sd.hp < Data.sd.maxhp * 0.15f)
							{
								moveDir = 0;
								Data.ui.SetMessage(Data.txt[122], -1);
								if (nextX == Data.PosX)
								{
									iTween.ShakePosition(base.gameObject, iTween.Hash("y", 3, "time", 0.4f));
								}
								if (nextY == Data.PosY)
								{
									iTween.ShakePosition(base.gameObject, iTween.Hash("x", 3, "time", 0.4f));
								}
								if (Data.sd.move_num >= 30 && Data.is_bonus != 1 && Data.Interstitial != -1 && (DateTime.Now.Ticks - Data.sd.inn_time) / 10000000L > 1800L)
								{
									Data.is_bonus = 3;
									Data.eventroot.CheckTown();
								}
							}
							else
							{
								// The position is committed before CheckEvent, because the event
								// is evaluated at the new cell. On success, the first flag
								// (counting move_num on the first visit) and the second flag are
								// set. On failure while still in TOWN, the old cell is restored
								// and the step cancelled.
								Data.update++;
								Data.PosX_old = Data.PosX;
								Data.PosY_old = Data.PosY;
								Data.PosX = nextX;
								Data.PosY = nextY;
								if (Data.eventroot.CheckEvent())
								{
									if (Data.GetFlag(nextX + nextY * 64) == 0)
									{
										Data.sd.move_num++;
										Data.SetFlag(nextX + nextY * 64);
									}
									Data.SetFlag(nextX + nextY * 64 + 4096);
								}
								else if (Data.is_state == STATE.TOWN)
								{
									Data.PosX = Data.PosX_old;
									Data.PosY = Data.PosY_old;
									if (nextX == Data.PosX)
									{
										iTween.ShakePosition(base.gameObject, iTween.Hash("y", 3, "time", 0.4f));
									}
									if (nextY == Data.PosY)
									{
										iTween.ShakePosition(base.gameObject, iTween.Hash("x", 3, "time", 0.4f));
									}
									moveDir = 0;
								}
							}
						}
						else
						{
							// When both flags are set the step is direct. For the listed layer2
							// tile ids, CheckEvent runs and nextX/nextY are reread, since the
							// event can change Data.PosX/PosY.
							Data.PosX = nextX;
							Data.PosY = nextY;
							if (Data.mapdata.layer2.Get(Data.PosX, Data.PosY) == 388 || Data.mapdata.layer2.Get(Data.PosX, Data.PosY) == 390 || Data.mapdata.layer2.Get(Data.PosX, Data.PosY) == 322 || Data.mapdata.layer2.Get(Data.PosX, Data.PosY) == 353 || Data.mapdata.layer2.Get(Data.PosX, Data.PosY) == 354)
							{
								Data.eventroot.CheckEvent();
								nextX = Data.PosX;
								nextY = Data.PosY;
							}
						}
						if (moveDir != 0 && (Data.is_state == STATE.TOWN || Data.is_state == STATE.EVENT_1))
						{
							Data.PosX = nextX;
							Data.PosY = nextY;
							// Grid to world is x × 16 and y × −16. The 0.25 s tween matches the
							// step cooldown. The game is saved on town steps unless is_story is 1.
							iTween.MoveTo(base.gameObject, iTween.Hash("x", nextX * 16f, "y", nextY * -16f, "time", 0.25f, "easetype", iTween.EaseType.easeInOutQuad));
							if (Data.eventroot.is_story != 1 && Data.is_state == STATE.TOWN)
							{
								Data.save();
							}
						}
						// Runs for any swipe that found an open tile, even if the step was later
						// refused.
						if (Data.is_state != STATE.BATTLE && Data.is_state != STATE.BATTLE_START)
						{
							Data.eventroot.CheckTown();
						}
					}
				}
			}
			// Town frames end here; nothing below runs in town.
			return;
		}
		if (Data.is_state == STATE.BATTLE_START)
		{
			if (Data.sol.intensity > 0f)
			{
				Data.sol.intensity -= Time.deltaTime * 2f;
				if (Data.sol.intensity < 0f)
				{
					Data.sol.intensity = 0f;
				}
			}
			if (Data.sol.intensity < 0f)
			{
				Data.sol.intensity += Time.deltaTime * 2f;
				if (Data.sol.intensity > 0f)
				{
					Data.sol.intensity = 0f;
				}
			}
			return;
		}
		Data.Bonus_BattleTime += Time.deltaTime;
		// Power-up types 2 and 4 fix the bonus at 10. Otherwise, the MHP item applies at full HP
		// and the HP item at 30% HP or less, each giving 2 per level (level 3 → 6).
		if (this.PowUpTime > 0f && (this.PowUpType == 4 || this.PowUpType == 2))
		{
			Data.item_HitUp = 10;
		}
		else if (Data.sd.item[Data.i_HP_STR] > 0 || Data.sd.item[Data.i_MHP_STR] > 0)
		{
			Data.item_HitUp = 0;
			if (Data.sd.item[Data.i_MHP_STR] > 0 && Data.sd.maxhp == Data.sd.hp)
			{
				Data.item_HitUp = Data.sd.item[Data.i_MHP_STR] * 2;
			}
			
			if (Data.sd.item[Data.i_HP_STR] > 0 && Data.sd.maxhp * 0.3 >= Data.sd.hp)
			{
				Data.item_HitUp = Data.sd.item[Data.i_HP_STR] * 2;
			}
		}
		else
		{
			Data.item_HitUp = 0;
		}
		if (this.nComboNum >= 3 && Data.sd.item[Data.i_HIT_POW] > 0)
		{
			// Integer math: a combo of 10 with level 2 gives 10/3 = 3 plus 10 × 2 × 20 / 100 = 4,
			// so +7.
			Data.item_HitUp += this.nComboNum / 3 + this.nComboNum * Data.sd.item[Data.i_HIT_POW] * 20 / 100;
		}
		if (this.PowUpTime > 0f && this.PowUpType == 4 && Data.sd.item[Data.i_BST_POW] > 0)
		{
			Data.item_HitUp += 1 + Data.sd.item[Data.i_BST_POW] / 2;
		}
		// The play area is the viewport from 5% to 95% horizontally and 13% to 82% vertically,
		// projected onto the z = 0 plane. It is republished to Data every frame so it follows the
		// camera.
		Vector2 stageMin = Camera.main.ViewportToWorldPoint(new Vector3(0.05f, 0.13f, -Camera.main.transform.position.z));
		Vector2 stageMax = Camera.main.ViewportToWorldPoint(new Vector3(0.95f, 0.82f, -Camera.main.transform.position.z));
		Data.STAGE_UP = stageMax.y;
		Data.STAGE_DOWN = stageMin.y;
		Data.STAGE_RIGHT = stageMax.x;
		Data.STAGE_LEFT = stageMin.x;
		if (this.pos.y > Data.STAGE_UP)
		{
			this.isHitY = -1;
			this.pos.y = Data.STAGE_UP;
		}
		if (this.pos.y < Data.STAGE_DOWN)
		{
			this.isHitY = -1;
			this.pos.y = Data.STAGE_DOWN;
		}
		if (this.pos.x > Data.STAGE_RIGHT)
		{
			this.isHitX = -1;
			this.pos.x = Data.STAGE_RIGHT;
		}
		if (this.pos.x < Data.STAGE_LEFT)
		{
			this.isHitX = -1;
			this.pos.x = Data.STAGE_LEFT;
		}
		// Any edge contact starts an attack and re-arms the combo. The velocity is reflected only
		// when move_vec outweighs force_vec, by flipping the sign on the touched axis.
		if (this.isHitX == -1 || this.isHitY == -1)
		{
			this.BleakNum = 0;
			this.isAttack = true;
			this.doComboOk = 1;
			if (this.move_vec.sqrMagnitude > 0f && this.move_vec.sqrMagnitude > this.force_vec.sqrMagnitude)
			{
				Vector2 bounced = this.move_vec;
				bounced.x *= this.isHitX;
				bounced.y *= this.isHitY;
				this.move_vec = bounced * this.bound_drag;
				Data.PlayEffectDot(EFF_MOVE.HIT_WALL, 0, this.pos, 0f, 0.3f);
				Sound.PlaySe("bound", -1);
			}
			this.isHitX = 1;
			this.isHitY = 1;
		}
		// teme_time is reset only when not holding (state 0 or 1).
		if (this.move_vec.sqrMagnitude < this.minspeed * this.minspeed)
		{
			this.move_vec = Vector3.zero;
			this.isAttack = false;
			if (isClickArea <= 1)
			{
				this.teme_time = 0f;
			}
		}
		// 2500 is 50 squared, so speed is capped at 50 units per second.
		if (this.move_vec.sqrMagnitude > 2500f)
		{
			this.move_vec = Vector3.ClampMagnitude(this.move_vec, 50f);
		}
		this.pos += this.move_vec * Time.deltaTime;
		// Move drag is skipped in battle_num_max 99 fights when mugen_town_no % 5 is 0, and during
		// power-up types 3 or 4.
		if (Data.eventroot.battle_num_max == 99 && Data.eventroot.mugen_town_no % 5 == 0)
		{
		}
		else if (!(this.PowUpTime > 0f) || (this.PowUpType != 4 && this.PowUpType != 3))
		{
			this.move_vec *= 1f - this.move_drag * Time.deltaTime;
		}
		this.pos += this.force_vec * Time.deltaTime;
		// At 60 fps this multiplies force_vec by about 0.917 per frame.
		this.force_vec *= 1f - 5f * Time.deltaTime;
		// Order matters here: base size, then 0.15 when not attacking, then the boost-length item
		// under type 4, then the reach item while attacking, which wins last. Each item level adds
		// 0.01.
		Data.hitsize = this.hit_size;
		if (!this.isAttack)
		{
			Data.hitsize = 0.15f;
		}
		if (this.PowUpTime > 0f && this.PowUpType == 4 && Data.sd.item[Data.i_BST_LEN] > 0)
		{
			Data.hitsize = this.hit_size + Data.sd.item[Data.i_BST_LEN] * 0.01f;
		}
		if (this.isAttack && Data.sd.item[Data.i_REA_LEN] > 0)
		{
			Data.hitsize = this.hit_size + Data.sd.item[Data.i_REA_LEN] * 0.01f;
		}
		if (this.skill_time > 0f)
		{
			this.skill_time -= Time.deltaTime;
		}
		if (this.skill_time2 > 0f)
		{
			this.skill_time2 -= Time.deltaTime;
		}
		if (this.time <= 0f)
		{
			// The drag vector runs from the press point to the pointer, in pixels; etc[16] == 1
			// inverts it.
			Vector3 dragVec = Input.mousePosition - this.mouse_down_pos;
			if (Data.sd.etc[16] == 1)
			{
				dragVec = -dragVec;
			}
			float dragLength = Vector3.Magnitude(dragVec);
			// Finds the nearest enemy with block_num > 0 by squared distance. 999 doubles as "none
			// found", so an enemy farther than about 31.6 units counts as no target.
			float nearestDist = 999f;
			int nearestIndex = 0;
			for (int k = 0; k < Data.nEnemyCountMAX; k++)
			{
				if (Data.Enemy[k] != null && Data.Enemy[k].block_num > 0)
				{
					this.len = this.transform.position - Data.Enemy[k].gameObject.transform.position;
					float distSqr = this.len.sqrMagnitude;
					if (distSqr < nearestDist)
					{
						nearestDist = distSqr;
						nearestIndex = k;
					}
				}
			}
			float targetAngle;
			if (nearestDist != 999f)
			{
				this.len = Data.Enemy[nearestIndex].TargetBreak();
				this.len.z = this.pos.z;
				Data.PlayerTarget = this.len;
				// 57.29578 converts radians to degrees; the angle points from the target back to
				// the player.
				targetAngle = Mathf.Atan2((this.pos - this.len).y, (this.pos - this.len).x) * 57.29578f;
			}
			else
			{
				this.len = Data.PlayerTarget = this.pos;
				targetAngle = this.transform.localRotation.z;
			}
			if (this.teme_time > 0f)
			{
				this.teme_time -= Time.deltaTime;
			}
			// While holding, braking applies unless the power-up type is 4. Past 40 pixels of
			// drag, the body turns toward the drag direction at 10 per second. The arrow effect is
			// scaled by drag length, so 200 px gives 7.
			if (isClickArea == 2)
			{
				if (this.PowUpType != 4)
				{
					float stopRate = this.stop_drag * Time.deltaTime;
					if (stopRate > 1f)
					{
						stopRate = 1f;
					}
					this.move_vec *= 1f - stopRate;
				}
				if (dragLength > 40f)
				{
					float aimAngle = Mathf.Atan2(dragVec.y, dragVec.x) * 57.29578f - 90f;
					float z = Mathf.LerpAngle(base.transform.eulerAngles.z, aimAngle, 10f * Time.deltaTime);
					this.transform.eulerAngles = new Vector3(20f, 0f, z);
					if (this.teme_time <= 0f)
					{
						this.teme_time = 0.03f;
						Data.PlayEffectOverLoad(EFF_MOVE.ARROW, 0, this.pos, aimAngle, dragLength * 0.035f);
					}
				}
			}
			// A release after a drag over 40 px launches along the drag, doubled for power-up type
			// 4. It starts an attack, re-arms the combo and begins the waittime cooldown.
			if (isClickArea == 3 && dragLength > 40f)
			{
				if (Data.playercontroller.PowUpType == 4)
				{
					this.move_vec = dragVec.normalized * this.speed * 2f;
				}
				else
				{
					this.move_vec = dragVec.normalized * this.speed;
				}
				this.isAttack = true;
				this.doComboOk = 1;
				this.time = this.waittime;
				Sound.PlaySe("attack", -1);
				this.BleakNum = 0;
			}
			// A release with 40 px or less of drag is a tap that casts the weapon's skill, read
			// from its ETC byte; 0 means none. skillLv is one below SkillLv, so level 1 adds
			// nothing to the formulas. The cost drops by the full-HP item level but never below 1.
			if (dragLength <= 40f && isClickArea == 3 && this.skill_time <= 0f)
			{
				byte skillId = Data.csv_item[Data.sd.equip[0]].ETC;
				int skillCost = 5;
				if (skillId != 0)
				{
					int skillLv = Data.SkillLv (Data.sd.equip [0]) - 1;
					skillCost = Data.SkillCost (Data.csv_item[Data.sd.equip[0]].ETC);
					if (Data.sd.item [Data.i_MHP_SKIL] > 0 && Data.sd.maxhp == Data.sd.hp)
					{
						skillCost -= Data.sd.item [Data.i_MHP_SKIL];
						if (skillCost <= 0)
						{
							skillCost = 1;
						}
					}
					// Skills fire only with a target. Casting spends the cost in MP and grants 30×
					// that in SP (cost 4 gives +120 SP). With too little MP, message 124 is shown
					// instead.
					if (nearestDist != 999f)
					{
						if (skillCost <= Data.sd.mp)
						{
							WeaponRoot.gameObject.transform.localPosition = new Vector3 (0.5f, 0.5f, 0.2f);
							Data.AddSp (skillCost * 30);
							Data.AddMp (-skillCost);
							float spin = 360f;
							if (UnityEngine.Random.Range (0, 2) == 0)
							{
								spin = -spin;
							}
							// Cooldowns and effect counts scale with skillLv. For example, case 18
							// heals 10 + 2 × skillLv, and cases 30–32 grant power-up types 1–3 for
							// 5 + skillLv seconds. Case 16 and unlisted ids leave skill_time
							// unchanged.
							switch (skillId)
							{
							case 10:
								this.move_vec = (this.len - this.pos).normalized * this.speed;
								this.BleakNum = 0;
								this.skill_time = 0.2f;
								this.isAttack = true;
								Data.PlayEffectAtt (EFF_MOVE.CHAGE, 0, this.pos, 0f, 3f, this.transform);
								break;
							case 11:
								this.force_vec = (this.len - this.pos).normalized * 3f;
								this.skill_time = 1f;
								base.StartCoroutine (Data.EffectSetPlayer (EFF_MOVE.SWORD_ATTACK, 100, this.pos, targetAngle, 1f, 2 + skillLv, skillLv * 5, 0.07f));
								iTween.RotateAdd (base.gameObject, iTween.Hash ("z", spin, "time", 1f, "isLocal", false));
								break;
							case 12:
								this.skill_time = 0.6f;
								base.StartCoroutine (Data.EffectSetPlayer (EFF_MOVE.SWORD_THROW, 100, this.pos, targetAngle, 1f, 1 + skillLv, 0f, 0f));
								WeaponRoot.gameObject.transform.localScale = Vector3.zero;
								iTween.ScaleTo (WeaponRoot.gameObject, iTween.Hash ("x", 8, "y", 8, "z", 1, "time", 0.1f, "delay", 0.5f, "isLocal", false));
								break;
							case 15:
								this.skill_time = 1f;
								iTween.RotateAdd (base.gameObject, iTween.Hash ("z", spin, "time", 1f, "isLocal", false));
								base.StartCoroutine (Data.EffectSetPlayer (EFF_MOVE.HEAVY_ATTACK, 100, this.pos, targetAngle, 2f - skillLv * 0.5f, 2 + skillLv, 0f, 0.1f));
								break;
							case 16:
								Data.sol.intensity = 1f;
								Data.PlayEffectAtt (EFF_MOVE.CHAGE, 0, this.pos, 0f, 3f, this.transform);
								for (int l = 0; l < Data.nEnemyCountMAX; l++)
								{
									if (Data.Enemy[l] != null)
									{
										Data.Enemy[l].mySpriteRenderer.material.color = new Color(10f, 10f, 10f, 0.75f);
										Data.Enemy[l].RandomBreak(2 + skillLv + Data.Enemy[l].BleakNumMax);
									}
								}
								break;
							case 17:
								this.skill_time = 0.4f;
								base.StartCoroutine (Data.EffectSetPlayer (EFF_MOVE.SPEAR_ATTACK, 100, this.pos, targetAngle, 1f, 2 + skillLv, 20 + skillLv * 5, 0.1f));
								iTween.MoveAdd (WeaponRoot.gameObject, iTween.Hash ("y", 0.3f, "x", -0.3f, "time", 0.14f));
								iTween.MoveAdd (WeaponRoot.gameObject, iTween.Hash ("y", -0.3f, "x", 0.3f, "time", 0.14f, "delay", 0.15f));
								break;
							case 18:
								this.skill_time = 0.8f;
								Data.effectroot.PlayEff_Bonus (this.pos, 423);
								Data.AddHp (10 + skillLv * 2);
								break;
							case 30:
								this.skill_time = 5f;
								Data.effectroot.PlayEff_Bonus (this.pos, 422);
								this.PowUpTime = 5 + skillLv;
								this.PowUpType = 1;
								Data.effectroot.PlayEff_Attack (base.gameObject, 4.5f);
								break;
							case 31:
								this.skill_time = 5f;
								Data.effectroot.PlayEff_Bonus (this.pos, 420);
								this.PowUpTime = 5 + skillLv;
								this.PowUpType = 2;
								Data.effectroot.PlayEff_Attack (base.gameObject, 4.5f);
								break;
							case 32:
								this.skill_time = 5f;
								Data.effectroot.PlayEff_Bonus (this.pos, 421);
								this.PowUpTime = 5 + skillLv;
								this.PowUpType = 3;
								Data.effectroot.PlayEff_Attack (base.gameObject, 4.5f);
								break;
							case 40:
								this.skill_time = 0.8f;
								base.StartCoroutine (Data.EffectSetPlayer (EFF_MOVE.PLAYER_MAG00, 100, this.pos, targetAngle, 1f + skillLv * 0.3f, 1, 0f, 0f));
								iTween.ShakeScale (WeaponRoot.gameObject, iTween.Hash ("y", 1f, "x", 1f, "time", 0.6f));
								break;
							case 41:
								this.skill_time = 0.8f;
								base.StartCoroutine (Data.EffectSetPlayer (EFF_MOVE.PLAYER_MAG01, 100, this.pos, targetAngle, 1f, 2 + skillLv, 50f, 0.1f));
								break;
							case 42:
								this.skill_time = 0.8f;
								Data.PlayEffectAtt (EFF_MOVE.CHAGE, 0, this.pos, 0f, 3f, this.transform);
								base.StartCoroutine (Data.EffectSetPlayer (EFF_MOVE.PLAYER_MAG02, 100, this.pos, targetAngle, 1f, 1 + skillLv, 20 + skillLv * 10, 0f));
								break;
							case 43:
								this.skill_time = 1.5f;
								base.StartCoroutine (Data.EffectSetPlayer (EFF_MOVE.PLAYER_MAG03, 100, this.pos, targetAngle, 1f + skillLv * 0.5f, 10 + skillLv * 2, 0f, 0.1f));
								break;
							case 44:
								this.skill_time = 0.8f;
								base.StartCoroutine (Data.EffectSetPlayer (EFF_MOVE.PLAYER_MAG04, 100, this.pos, targetAngle, 1f + skillLv * 0.1f, 1 + skillLv, 0f, 0.2f));
								break;
							}
							// Ids 40 and up raise and spin the weapon; 30–39 pulse the head and
							// body.
							if (skillId >= 40)
							{
								iTween.MoveTo (WeaponRoot.gameObject, iTween.Hash ("x", 0.5f, "y", 1.5f, "time", 0.3f, "isLocal", true));
								iTween.MoveTo (WeaponRoot.gameObject, iTween.Hash ("x", 0.5f, "y", 0.5f, "time", 0.3f, "delay", 0.4f, "isLocal", true));
								iTween.RotateAdd (WeaponRoot.gameObject, iTween.Hash ("z", spin * 2f, "time", 0.8f));
							} else if (skillId >= 30)
							{
								iTween.ShakeScale (HeadRoot.gameObject, iTween.Hash ("x", 10f, "y", 10f, "time", 0.5f, "isLocal", true));
								iTween.ShakeScale (BodyRoot.gameObject, iTween.Hash ("x", 10f, "y", 10f, "time", 0.5f, "isLocal", true));
							}
							this.doComboOk = 1;
							Data.Bonus_UseSkill++;
							Data.ui.SetUnderMessage("【" + Data.SkillName(skillId) + "(MP" + skillCost + Data.txt[123]);
							Sound.PlaySe("powup", -1);
							// Turns the body toward the target after casting.
							base.transform.eulerAngles = new Vector3(0f, 0f, targetAngle + 90f);
							if (Data.sd.etc_int[2] != 0 && this.skill_time2 <= 0f)
							{
								this.skill_time2 = 3f;
								// Maps the stored value to an enemy table index: 300 gives 48, and
								// 380 (at least 373) gives 147. A random move of that enemy is
								// then fired from the player.
								int enemyNo = Data.sd.etc_int[2] - 252;
								if (Data.sd.etc_int[2] >= 373)
								{
									enemyNo = Data.sd.etc_int[2] - 233;
								}
								int moveNo = UnityEngine.Random.Range(0, 100) % Data.en[enemyNo].MV.Length;
								base.StartCoroutine(Data.EffectSetPlayer((EFF_MOVE)Data.en[enemyNo].MV[moveNo].e_type, 100, this.pos, targetAngle, 1f, Data.en[enemyNo].MV[moveNo].e_num, Data.en[enemyNo].MV[moveNo].e_rot * 10f, Data.en[enemyNo].MV[moveNo].e_int * 0.05f));
							}
						}
						else
						{
							Data.ui.SetUnderMessage("【" + Data.SkillName(skillId) + "(MP" + skillCost + Data.txt[124]);
						}
					}
				}
			}
		}
		// When a type-4 power-up runs out, the velocity is cut to 30%. The type itself is cleared
		// on the next frame, through the else branch.
		if (this.PowUpTime > 0f)
		{
			this.PowUpTime -= Time.deltaTime;
			if (this.PowUpTime <= 0f && this.PowUpType == 4)
			{
				this.move_vec *= 0.3f;
			}
		}
		else
		{
			this.PowUpType = 0;
		}
		if (this.muteki_time > 0f)
		{
			this.muteki_time -= Time.deltaTime;
		}
		// While hurt, intensity follows damage_time × 0.25 and keeps its sign. damage sets it to
		// −0.9, so on the next frame it becomes about −0.175 and shrinks from there.
		if (this.damage_time > 0f)
		{
			if (Data.sol.intensity > 0f)
			{
				Data.sol.intensity = this.damage_time * 0.25f;
			}
			if (Data.sol.intensity < 0f)
			{
				Data.sol.intensity = -this.damage_time * 0.25f;
			}
			this.damage_time -= Time.deltaTime;
		}
		else
		{
			if (Data.sol.intensity > 0f)
			{
				Data.sol.intensity -= Time.deltaTime * 2f;
				if (Data.sol.intensity < 0f)
				{
					Data.sol.intensity = 0f;
				}
			}
			if (Data.sol.intensity < 0f)
			{
				Data.sol.intensity += Time.deltaTime * 2f;
				if (Data.sol.intensity > 0f)
				{
					Data.sol.intensity = 0f;
				}
			}
		}
		// While flying after release, the body faces the direction of travel and the parts bob in
		// z. The weapon moves between 0.2 and 0.45, the head between −0.2 and 0.3, and the body
		// between 0 and 0.5.
		if (isClickArea == 0 && this.isAttack && this.damage_time <= 0f)
		{
			float moveAngle = Mathf.Atan2(this.move_vec.y, this.move_vec.x) * 57.29578f - 90f;
			float moveZ = Mathf.LerpAngle(base.transform.eulerAngles.z, moveAngle, 10f * Time.deltaTime);
			this.transform.eulerAngles = new Vector3(20f, 0f, moveZ);
			this.WeaponRoot.transform.localPosition = new Vector3(this.WeaponRoot.transform.localPosition.x, this.WeaponRoot.transform.localPosition.y, Mathf.PingPong(Time.time * 3f, 0.25f) + 0.2f);
			this.HeadRoot.transform.localPosition = new Vector3(this.HeadRoot.transform.localPosition.x, this.HeadRoot.transform.localPosition.y, Mathf.PingPong(Time.time * 3f, 0.5f) - 0.2f);
			this.BodyRoot.transform.localPosition = new Vector3(this.BodyRoot.transform.localPosition.x, this.BodyRoot.transform.localPosition.y, Mathf.PingPong(Time.time * 3f, 0.5f));
		}
		this.transform.position = this.pos;
		// pos keeps z at 0 for callers such as HitCombo between frames; the next Update reloads it
		// from the transform.
		this.pos.z = 0f;
	}
	
	/// <summary>
	/// Counts the combo window down and resets the combo when it reaches zero. Under 2 s it fades
	/// the combo colour to half the remaining time (1.5 s gives 0.75).
	/// </summary>
	private void CalcCombo()
	{
		if (this.fComboTime > 0f)
		{
			if ((this.fComboTime -= Time.deltaTime) <= 0f)
			{
				this.ResetCombo();
				return;
			}
			if (this.fComboTime < 2f)
			{
				Data.ui.ComboColor(this.fComboTime * 0.5f);
			}
		}
	}
	
	/// <summary>
	/// Counts a hit only if an action has re-armed doComboOk. Each hit restarts the window at 6 s
	/// plus 0.5 s per item level. Every tenth hit, once event_num is at least 3, fires an effect at
	/// level combo / 10, capped at 4, aimed from PlayerTarget.
	/// </summary>
	public void HitCombo()
	{
		if (this.doComboOk == 1)
		{
			this.doComboOk = 0;
			this.fComboTime = 6f + Data.sd.item[Data.i_HIT_CAT] * 0.5f;
			this.nComboNum++;
			Data.ui.ComboText(this.nComboNum + " Hit");
			Data.ui.ComboColor(1f);
			if (Data.sd.event_num >= 3 && this.nComboNum >= 10 && this.nComboNum % 10 == 0)
			{
				Data.ui.SetUnderMessage(Data.txt[125]);
				float z = Mathf.Atan2((this.pos - Data.PlayerTarget).y, (this.pos - Data.PlayerTarget).x) * 57.29578f;
				int level = this.nComboNum / 10;
				if (level > 4)
				{
					level = 4;
				}
				Data.PlayEffectAtt(EFF_MOVE.CHAGE, 0, this.pos, 0f, 3f, this.transform);
				base.StartCoroutine(Data.EffectSetPlayer(EFF_MOVE.CAT_ATTACK, 100, this.pos, z, 1f, level, 35f, 0f));
			}
		}
	}
	
	/// <summary>
	/// Clears the count and window and blanks the combo text and colour.
	/// </summary>
	public void ResetCombo()
	{
		this.doComboOk = 0;
		this.nComboNum = 0;
		this.fComboTime = 0f;
		Data.ui.ComboColor(0f);
		Data.ui.ComboText(string.Empty);
	}
	
	/// <summary>
	/// Shrinks the window to 0.01 s so the next CalcCombo ends the combo through ResetCombo,
	/// including its UI update.
	/// </summary>
	public void DamageCombo()
	{
		if (this.fComboTime > 0f)
		{
			this.fComboTime = 0.01f;
		}
	}
	
	/// <summary>
	/// Sets the camera zoom from a single float, matching the signature of an iTween onupdate
	/// callback.
	/// </summary>
	private void cb_iTweenUpdate(float value)
	{
		Camera.main.orthographicSize = value;
	}
	
	#region damage
	/// <summary>
	/// Ignored when no enemies remain, during muteki_time, at zero HP, or under power-up types 1 or
	/// 4. At 30% HP or less the skill item subtracts its level from the damage, with a floor of 1.
	/// SP gained is 100 + 3000 × damage / maxhp in integers; 10 damage at 100 max HP gives 400.
	/// </summary>
	public void damage(int damage)
	{
		if (Data.nEnemyCount <= 0)
		{
			return;
		}
		if (muteki_time > 0f || Data.sd.hp <= 0)
		{
			return;
		}
		if (PowUpTime > 0f)
		{
			if (this.PowUpType == 1 || this.PowUpType == 4)
			{
				return;
			}
		}
		if (Data.sd.item[Data.i_HP_SKIL] > 0 && Data.sd.maxhp * 0.3f >= Data.sd.hp)
		{
			damage -= Data.sd.item[Data.i_HP_SKIL];
		}
		if (damage <= 0)
		{
			damage = 1;
		}
		this.DamageCombo();
		Time.timeScale = 0.5f;
		damage_time = 0.7f;
		muteki_time = 1.5f;
		if (Data.sd.item[Data.i_REA_TIME] > 0)
		{
			// This replaces the 1.5 s invulnerability with 0.1 s per item level; level 5 gives 0.5
			// s.
			muteki_time = Data.sd.item[Data.i_REA_TIME] * 0.1f;
		}
		TimeScale_time = 0.7f;
		Data.Bonus_DamageCount++;
		Data.QuakeCamera(0.2f);
		Sound.PlaySe("damage", -1);
		Data.AddHp(-damage);
		Data.AddSp(100 + 3000 * damage / Data.sd.maxhp);
		Data.ui.SetUnderMessage(damage + Data.txt[126]);
		if (Data.sd.hp > 0)
		{ 
			Data.sol.intensity = -0.9f;
		}
		Data.effectroot.PlayEff_Damage(base.transform.position);
	}
	#endregion

	#region levelup
	/// <summary>
	/// An item TYPE below 10 adds 2 to max and current MP; any other type adds 2 to max and current
	/// HP.
	/// </summary>
	public void LvUp(int itemID)
	{
		if (Data.csv_item[itemID].TYPE < 10)
		{
			Data.sd.maxmp += 2;
			Data.sd.mp += 2;
			Data.ui.SetGem();
		}
		else
		{
			Data.sd.maxhp += 2;
			Data.sd.hp += 2;
			Data.ui.SetHpBar(0);
		}
	}
	#endregion

	#region equip
	/// <summary>
	/// −1 reapplies all three slots from the save. Otherwise the ID picks the slot: below 104 is
	/// the weapon (0), 104–146 is the body (1), and 147 and up is the head (2).
	/// </summary>
	public void Equip(int itemID)
	{
		int slot = -1;
		int itemNo = 0;
		if (itemID == -1)
		{
			slot = -1;
		}
		else
		{ 
			if (itemID < 104)
			{
				slot = 0;
			}
			else
			{
				if (itemID < 147)
				{
					slot = 1;
				}
				else
				{
					slot = 2;
				}
			}
		}
		if (slot == 0 || slot == -1)
		{
			if (slot != -1)
			{
				Data.sd.equip[0] = (byte)itemID;
			}
			itemNo = Data.sd.equip[0];
			WeaponRoot.sprite = Data.item_sprites[itemNo];
			// move_drag is reset before the type checks. Weapon types other than 0–3 keep the
			// previous hit_size, waittime and WeaponType.
			this.move_drag = 1f;
			if (Data.csv_item[itemNo].TYPE == 0)
			{
				this.hit_size = 0.6f;
				this.WeaponType = 0;
				this.waittime = 0.3f;
			}
			if (Data.csv_item[itemNo].TYPE == 1)
			{
				this.hit_size = 0.6f;
				this.WeaponType = 1;
				this.waittime = 0.45f;
			}
			if (Data.csv_item[itemNo].TYPE == 2)
			{
				this.hit_size = 0.6f;
				this.WeaponType = 2;
				this.waittime = 0.45f;
				this.move_drag = 0.75f;
			}
			if (Data.csv_item[itemNo].TYPE == 3)
			{
				this.hit_size = 0.6f;
				this.WeaponType = 3;
				this.waittime = 0.45f;
			}
		}
		if (slot == 1 || slot == -1)
		{
			if (slot != -1)
			{
				Data.sd.equip[1] = (byte)itemID;
			}
			itemNo = Data.sd.equip[1];
			BodyRoot.sprite = Data.item_equip[itemNo];
		}
		if (slot == 2 || slot == -1)
		{
			if (slot != -1)
			{
				Data.sd.equip[2] = (byte)itemID;
			}
			itemNo = Data.sd.equip[2];
			HeadRoot.sprite = Data.item_equip[itemNo];
		}
		// Totals come from the base stat plus every equipped piece: 10× STR, 5× DEF, and the plain
		// SPD sum times 0.65. Base speed 10 with item SPD 2, 0 and 1 gives 13 × 0.65 = 8.45.
		this.Str = Data.sd.str + (Data.csv_item[Data.sd.equip[0]].STR * 10 + Data.csv_item[Data.sd.equip[1]].STR * 10 + Data.csv_item[Data.sd.equip[2]].STR * 10);
		this.Def = Data.sd.def + (Data.csv_item[Data.sd.equip[0]].DEF * 5 + Data.csv_item[Data.sd.equip[1]].DEF * 5 + Data.csv_item[Data.sd.equip[2]].DEF * 5);
		this.speed = Data.sd.spd + (Data.csv_item[Data.sd.equip[0]].SPD+ Data.csv_item[Data.sd.equip[1]].SPD+ Data.csv_item[Data.sd.equip[2]].SPD);
		this.speed *= 0.65f;
		this.magnet = 1.2f * (1f + Data.sd.item[Data.i_UP_COIN] * 0.3f);
	}
	#endregion
}
