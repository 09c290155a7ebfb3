/*
 * Runs one reusable sprite effect from setup through to its reset. SetEffect, SetChild or
 * SetEffect_color fill in the motion, the sprite frame range, the timing and a set of EffFlag
 * bits, then move step to MOVE. Update then advances the effect every frame: it cycles frames,
 * moves, scales and rotates the object, bounces or clamps it at stage edges, steers it toward a
 * target, and runs hit tests. Effects marked as the player's break blocks on enemies, while the
 * others damage or buff the player or act as obstacles that push or redirect the player. Alpha
 * fades in over starttime and out over endtime, and once time passes lifetime, Reset hides the
 * object and restores defaults so it can be set up again.
 */
using UnityEngine;
using STEP = Block.STEP;

public class EffectController : MonoBehaviour
{
	/// <summary>
	/// Bit set held in flag. Each bit turns on one behaviour in Update's MOVE step, and Update
	/// clears single bits with &amp;= ~ when that behaviour ends, for example when a hit lands, a
	/// target is reached or acceleration dies out. The values are distinct powers of two so they
	/// can be combined with |.
	/// </summary>
	[System.Flags]
	private enum EffFlag
	{
		NONE = 0,
		USE_ADD_SCL = 1,
		USE_ADD_ROT = 2,
		USE_HANSHA = 4,
		USE_MUL_SCL = 8,
		USE_HIT = 0x10,
		USE_TARGET = 0x20,
		USE_ADD_POS = 0x40,
		USE_PLAYER = 0x80,
		USE_OBJ = 0x100,
		USE_CHILD = 0x200,
		USE_ACCELE = 0x800,
		USE_HITEND = 0x1000,
		USE_ATTACH = 0x2000
	}

	/// <summary>
	/// Chooses behaviour in Update that flags alone do not cover. SetEffect can store a different
	/// kind than the one requested: PLAYER_MAG00 is stored as NORMAL1 and PLAYER_MAG04 as CHASE1,
	/// so trails and checks treat them as the stored kind.
	/// </summary>
	public EFF_MOVE movetype = EFF_MOVE.NONE;

	/// <summary>
	/// Index into Data.Enemy for the enemy that owns this effect. It is used to follow that enemy,
	/// to read its damage amount and to check that it still exists. Player-owned effects store 0
	/// and rely on USE_PLAYER instead.
	/// </summary>
	public int useID;

	/// <summary>
	/// Running total of the values returned by BlockBreak for player effects. Update stops calling
	/// BlockBreak on an enemy once this total reaches that enemy's limit.
	/// </summary>
	public int breakNum;

	/// <summary>
	/// Total seconds the MOVE step lasts before Reset runs.
	/// </summary>
	private float lifetime = 1f;

	/// <summary>
	/// Length of the final fade-out. With lifetime 2 and endtime 0.5, alpha falls from full to 0
	/// between 1.5 s and 2 s.
	/// </summary>
	private float endtime = 1f;

	/// <summary>
	/// Length of the fade-in. Enemy-owned hits and obstacle contact are also ignored until time
	/// reaches this value.
	/// </summary>
	private float starttime = 1f;

	/// <summary>
	/// Peak opacity that the fade-in rises to and the fade-out starts from.
	/// </summary>
	private float alpha = 1f;

	/// <summary>
	/// First index of the Data.eff_sprites frames that Update cycles through. A value of -1 marks
	/// an item sprite that Update must not overwrite; it also shrinks the player hit size and
	/// switches to the other steering branch.
	/// </summary>
	public int chip_S;

	/// <summary>
	/// Last frame index, inclusive.
	/// </summary>
	public int chip_E;

	/// <summary>
	/// Percentage applied to each enemy's BleakNumMax when Update works out how many blocks this
	/// effect may break.
	/// </summary>
	public int breakPow = 100;

	public STEP step = STEP.NOACTIVE;

	public SpriteRenderer mySpriteRenderer;

	/// <summary>
	/// Seconds since the effect became active. Code elsewhere jumps it to lifetime - endtime to
	/// force an early fade-out.
	/// </summary>
	public float time;

	/// <summary>
	/// Timer for spawning trail effects. It is compared against time2_max and restarts from zero
	/// after each spawn.
	/// </summary>
	public float time2;

	/// <summary>
	/// Seconds the DELAY step waits before it shows the sprite and switches to MOVE.
	/// </summary>
	public float delay;

	private EffFlag flag;

	/// <summary>
	/// Point that steering aims at. For GOLD_GET and GEM_GET, Update recomputes it every frame from
	/// the camera.
	/// </summary>
	private Vector3 target_pos = Vector3.zero;

	/// <summary>
	/// Seconds between calls to Data.PlayEffectCld while USE_CHILD is set.
	/// </summary>
	private float time2_max;

	/// <summary>
	/// Scale change per second under USE_ADD_SCL. Under USE_MUL_SCL only x is read, as the
	/// per-second rate of a multiplying factor.
	/// </summary>
	private Vector3 scale_add = Vector3.zero;

	private Vector3 rotate_add = Vector3.zero;

	/// <summary>
	/// World-space velocity in units per second, applied under USE_ADD_POS.
	/// </summary>
	private Vector3 pos_add = Vector3.zero;

	/// <summary>
	/// Velocity used only in the DEAD step.
	/// </summary>
	private Vector3 move_vec = Vector3.zero;

	/// <summary>
	/// Per-second rate that multiplies pos_add, or scale_add when the effect is not moving. A
	/// negative rate slows it down and a positive rate speeds it up.
	/// </summary>
	private float pos_accele;

	private Color color_to;

	/// <summary>
	/// Turns this effect into a trail particle of oya. It copies oya's owner, transform and player
	/// ownership, and clears the break counters so the particle gets its own block allowance. It
	/// then picks scale change, frames and timing from oya.movetype. Flags are added with |=, so
	/// the object is expected to come fresh from Reset, which clears them.
	/// </summary>
	public void SetChild(EffectController oya)
	{
		movetype = EFF_MOVE.NONE;
		useID = oya.useID;
		Color white = Color.white;
		base.transform.position = oya.gameObject.transform.position;
		base.transform.localScale = oya.gameObject.transform.localScale;
		base.transform.localEulerAngles = oya.gameObject.transform.localEulerAngles;
		// A parent showing an item sprite (chip_S -1) was scaled up at setup, so the child starts
		// at 0.16 of that scale. For example, a parent scaled to 4 gives 0.64. Cases below that
		// assign localScale outright replace this.
		if (oya.chip_S == -1)
		{
			base.transform.localScale *= 0.16f;
		}
		if (oya.FlagC(EffFlag.USE_PLAYER))
		{
			flag |= EffFlag.USE_PLAYER;
			breakNum = 0;
			breakPow = 100;
		}
		switch (oya.movetype)
		{
		case EFF_MOVE.CHASE1:
			// Adds up to 0.1 of jitter on each axis. The particle starts at scale 1 and shrinks by
			// 1 to 1.5 per second. Because lifetime equals endtime, it fades out over its whole
			// 0.4 s life.
			base.transform.position += new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), 0f);
			base.transform.localScale = new Vector3(1f, 1f, 1f);
			scale_add = new Vector3(-1f, -1f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			scale_add *= Random.Range(1f, 1.5f);
			white = Color.white;
			chip_S = 72;
			chip_E = 79;
			lifetime = endtime = 0.4f;
			alpha = 0.8f;
			break;
		case EFF_MOVE.NORMAL1:
		case EFF_MOVE.CHASE2:
			scale_add = new Vector3(-2f, -2f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			white = Color.white;
			chip_S = 32;
			chip_E = 39;
			lifetime = 0.4f;
			endtime = 0.3f;
			alpha = 1f;
			break;
		case EFF_MOVE.NORMAL3:
			// This is the only child case that can hit and also ends early on a hit. Its 3 s life
			// is cut to the 0.3 s fade as soon as it touches something.
			flag |= EffFlag.USE_HIT | EffFlag.USE_HITEND;
			scale_add = new Vector3(0.5f, 0.5f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			white = Color.white;
			chip_S = chip_E = 6;
			lifetime = 3f;
			endtime = 0.3f;
			alpha = 1f;
			break;
		case EFF_MOVE.POINT1:
			flag |= EffFlag.USE_HIT;
			chip_S = chip_E = 0;
			scale_add = new Vector3(5f, 5f, 0f);
			// With USE_MUL_SCL and x = 5, the scale is multiplied by 1 + 5·dt every frame. Over
			// the 0.5 s life that compounds to about e^2.5, roughly 12 times the starting size.
			flag |= EffFlag.USE_MUL_SCL;
			lifetime = 0.5f;
			endtime = 0.1f;
			alpha = 1f;
			break;
		case EFF_MOVE.POINT2:
			flag |= EffFlag.USE_HIT | EffFlag.USE_HITEND;
			lifetime = 4f;
			endtime = 0.3f;
			chip_S = 32;
			chip_E = 39;
			alpha = 1f;
			// Fixed scale of 1.5 with no size change. It can hit for up to 4 s and ends early on a
			// hit.
			base.transform.localScale = Vector3.one * 1.5f;
			break;
		case EFF_MOVE.CAT_ATTACK:
			// Pushed 0.1 back in z, and shrinks from 1.5 at 3 per second.
			base.transform.position += new Vector3(0f, 0f, 0.1f);
			base.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			scale_add = new Vector3(-3f, -3f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			white = Color.white;
			chip_S = 58;
			chip_E = 63;
			lifetime = 0.3f;
			endtime = 0.23f;
			alpha = 0.7f;
			break;
		case EFF_MOVE.NORMAL4:
		default:
			scale_add = new Vector3(-2f, -2f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			white = Color.white;
			chip_S = 58;
			chip_E = 63;
			lifetime = 0.4f;
			endtime = 0.3f;
			alpha = 1f;
			break;
		}
		// Activation is the same for every case. The first frame is drawn at once and the color
		// takes this case's alpha with no fade-in.
		base.gameObject.SetActive(true);
		mySpriteRenderer.enabled = true;
		mySpriteRenderer.sprite = Data.eff_sprites[chip_S];
		step = STEP.MOVE;
		white.a = alpha;
		mySpriteRenderer.color = white;
	}

	/// <summary>
	/// Spawns a colored debris fragment at the given transform. It gets a random velocity of up to
	/// ±10 on each axis plus 3 units along the player's current movement. The velocity decays at a
	/// rate of -6 per second until its length drops below 0.2, after which it stops.
	/// </summary>
	public void SetEffect_color(Vector3 pos, Vector3 rot, Vector3 scl, Color32 color)
	{
		movetype = EFF_MOVE.BLOCK_BLEAK;
		pos_add = new Vector3(Random.Range(-10f, 10f), Random.Range(-10f, 10f), 0f);
		flag |= EffFlag.USE_ADD_POS;
		// If the player is not moving, normalized returns zero and this adds nothing.
		pos_add += Data.playercontroller.move_vec.normalized * 3f;
		chip_S = chip_E = 110;
		lifetime = 1f;
		endtime = 0.4f;
		alpha = 1f;
		base.gameObject.SetActive(true);
		mySpriteRenderer.enabled = true;
		if (chip_S != -1)
		{
			mySpriteRenderer.sprite = Data.eff_sprites[chip_S];
		}
		base.transform.position = pos;
		base.transform.localScale = scl;
		base.transform.localEulerAngles = rot;
		step = STEP.MOVE;
		pos_accele = -6f;
		flag |= EffFlag.USE_ACCELE;
		mySpriteRenderer.color = color;
	}

	/// <summary>
	/// Main setup. It clears the flags, maps the player sentinel, then sets flags, velocity, scale,
	/// frames and timing per move kind. Most velocities start along -x and are rotated by rot.z.
	/// Afterwards it applies pos, rot and scl to the transform and enters MOVE, starting
	/// transparent whenever there is a fade-in.
	/// </summary>
	public void SetEffect(EFF_MOVE move, int userID, Vector3 pos, Vector3 rot, Vector3 scl)
	{
		movetype = move;
		flag = EffFlag.NONE;
		// 100 marks the player as owner. It is rewritten to 0 so useID stays a usable Data.Enemy
		// index, and the break counters are set to their defaults. Some cases below assign their
		// own breakPow.
		if (userID == 100)
		{
			flag |= EffFlag.USE_PLAYER;
			userID = 0;
			breakNum = 0;
			breakPow = 100;
		}
		useID = userID;
		Color white = Color.white;
		switch (move)
		{
		case EFF_MOVE.NORMAL1:
			flag |= EffFlag.USE_HIT;
			scl *= 0.7f;
			pos_add = new Vector3(-2f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			// Base velocity (-2,0) rotated by rot.z. For example, rot.z = 90 gives (0,-2).
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			lifetime = 2.5f;
			endtime = 0.2f;
			chip_S = 32;
			chip_E = 39;
			alpha = 1f;
			time2_max = 0.1f;
			// Spawns a trail child every 0.1 s through Data.PlayEffectCld.
			flag |= EffFlag.USE_CHILD;
			break;
		case EFF_MOVE.NORMAL2:
			flag |= EffFlag.USE_HIT;
			scl *= 0.4f;
			rotate_add = new Vector3(0f, 0f, 1200f);
			flag |= EffFlag.USE_ADD_ROT;
			pos_add = new Vector3(-2f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			lifetime = 2.5f;
			endtime = 0.2f;
			chip_S = chip_E = 0;
			alpha = 1f;
			break;
		case EFF_MOVE.NORMAL3:
			scl *= 0.7f;
			pos_add = new Vector3(-4f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			// Random direction. A time2_max of 1000 stops the timer from ever spawning children in
			// practice, so the only child comes from Update's stage-edge check, which fires once.
			pos_add = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f)) * pos_add;
			lifetime = 2.5f;
			endtime = 0.2f;
			chip_S = 72;
			chip_E = 78;
			alpha = 1f;
			time2_max = 1000f;
			flag |= EffFlag.USE_CHILD;
			break;
		case EFF_MOVE.NORMAL4:
			// USE_HANSHA makes Update reflect the velocity at stage edges.
			flag |= EffFlag.USE_HIT | EffFlag.USE_HANSHA;
			pos_add = new Vector3(-3f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			lifetime = 3.5f;
			endtime = 0.2f;
			chip_S = 58;
			chip_E = 63;
			alpha = 1f;
			time2_max = 0.1f;
			flag |= EffFlag.USE_CHILD;
			break;
		case EFF_MOVE.BRAKE1:
		case EFF_MOVE.BRAKE2:
			flag |= EffFlag.USE_HIT | EffFlag.USE_HITEND;
			pos_accele = -2f;
			flag |= EffFlag.USE_ACCELE;
			rotate_add = new Vector3(0f, 0f, 300f);
			flag |= EffFlag.USE_ADD_ROT;
			pos_add = new Vector3(-4f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			// The direction is spread ±45° around rot.z, and -2 acceleration slows the effect to a
			// stop. USE_HITEND cuts the 5 s life short when it hits.
			pos_add = Quaternion.Euler(0f, 0f, rot.z + Random.Range(-45f, 45f)) * pos_add;
			lifetime = 5f;
			endtime = 0.5f;
			chip_S = chip_E = 5;
			alpha = 1f;
			if (move == EFF_MOVE.BRAKE2)
			{
				chip_S = 58;
				chip_E = 63;
			}
			break;
		case EFF_MOVE.ACCEL1:
		case EFF_MOVE.ACCEL2:
			flag |= EffFlag.USE_HIT | EffFlag.USE_HITEND;
			// A positive rate multiplies speed by 1 + 2·dt each frame, about e^2 ≈ 7.4 times per
			// second. The x scale grows while y shrinks.
			pos_accele = 2f;
			flag |= EffFlag.USE_ACCELE;
			pos_add = new Vector3(-1f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			scale_add = new Vector3(1f, -0.5f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			lifetime = 2f;
			endtime = 0.5f;
			chip_S = chip_E = 8;
			alpha = 1f;
			break;
		case EFF_MOVE.ACCEL3:
			flag |= EffFlag.USE_HIT | EffFlag.USE_HITEND;
			pos_accele = 2f;
			flag |= EffFlag.USE_ACCELE;
			pos_add = new Vector3(-1f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			scale_add = new Vector3(2f, 0f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			lifetime = 2f;
			endtime = 0.5f;
			chip_S = chip_E = 7;
			alpha = 1f;
			break;
		case EFF_MOVE.LASER1:
			flag |= EffFlag.USE_HIT;
			scl.y *= 0.5f;
			scale_add = new Vector3(6f, -0.3f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			pos_add = new Vector3(-3f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			lifetime = 2f;
			endtime = 0.4f;
			// The beam grows 6 per second in x. The 0.4 s starttime fades it in and holds off hits
			// until then.
			starttime = 0.4f;
			chip_S = chip_E = 4;
			alpha = 1f;
			break;
		case EFF_MOVE.LASER2:
			flag |= EffFlag.USE_HIT;
			scl.y *= 0.5f;
			// USE_ADD_POS is also set, so Update applies the -2 decay to pos_add only and
			// scale_add keeps growing at full rate.
			pos_accele = -2f;
			flag |= EffFlag.USE_ACCELE;
			// The angle is randomized before pos_add is rotated, so this random angle sets both
			// the facing and the drift, which runs at right angles along local +y.
			rot.z = Random.Range(0f, 360f);
			scale_add = new Vector3(6f, -0.1f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			pos_add = new Vector3(0f, 2f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			lifetime = 3f;
			endtime = 0.4f;
			starttime = 2f;
			chip_S = chip_E = 4;
			alpha = 1f;
			break;
		case EFF_MOVE.LASER3:
			// Moved 2 units along its facing once at setup. Because there is no USE_ADD_POS,
			// Update applies the -6 decay to scale_add, so the 30-per-second x growth fades until
			// its length is below 0.2 and then stops.
			pos += Quaternion.Euler(0f, 0f, rot.z) * new Vector3(-2f, 0f, 0f);
			flag |= EffFlag.USE_HIT;
			pos_accele = -6f;
			flag |= EffFlag.USE_ACCELE;
			scale_add = new Vector3(30f, 0f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			lifetime = 1.5f;
			endtime = 0.4f;
			starttime = 0.2f;
			chip_S = chip_E = 3;
			break;
		case EFF_MOVE.LASER4:
			pos += Quaternion.Euler(0f, 0f, rot.z) * new Vector3(-1.5f, 0f, 0f);
			flag |= EffFlag.USE_HIT;
			pos_accele = -6f;
			flag |= EffFlag.USE_ACCELE;
			scale_add = new Vector3(15f, 0f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			lifetime = 1.5f;
			endtime = 0.4f;
			starttime = 0.2f;
			chip_S = chip_E = 2;
			alpha = 1f;
			break;
		case EFF_MOVE.CHASE1:
			flag |= EffFlag.USE_HIT;
			scl.y *= 0.5f;
			scl.x *= 0.8f;
			// Travels along +x of rot.z and steers toward the player position taken at spawn.
			pos_add = new Vector3(4f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS | EffFlag.USE_TARGET;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			lifetime = 2f;
			endtime = 0.1f;
			chip_S = chip_E = 11;
			alpha = 1f;
			time2_max = 0.1f;
			flag |= EffFlag.USE_CHILD;
			target_pos = Data.playercontroller.pos;
			// z is zeroed so that steering angles and distance checks work in the plane.
			target_pos.z = pos_add.z = 0f;
			break;
		case EFF_MOVE.CHASE2:
			flag |= EffFlag.USE_HIT;
			scl.y *= 0.6f;
			scl.x *= 0.6f;
			pos_add = new Vector3(3f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS | EffFlag.USE_TARGET;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			lifetime = 3f;
			endtime = 0.1f;
			chip_S = chip_E = 10;
			alpha = 1f;
			time2_max = 0.1f;
			flag |= EffFlag.USE_CHILD;
			target_pos = Data.playercontroller.pos;
			target_pos.z = pos_add.z = 0f;
			break;
		// Shared puff setup that BREATH2 and BREATH3 then adjust. Update tests these against a
		// line segment instead of a box.
		case EFF_MOVE.BREATH1:
		case EFF_MOVE.BREATH2:
		case EFF_MOVE.BREATH3:
			flag |= EffFlag.USE_HIT;
			scl *= 0.5f;
			scale_add = new Vector3(4f, 4f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			pos_add = new Vector3(-4f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			chip_S = 41;
			chip_E = 46;
			lifetime = 0.5f;
			endtime = 0.2f;
			alpha = 1f;
			// The facing is randomized after pos_add was rotated, so the spin does not change the
			// direction of travel.
			rot.z = Random.Range(0f, 360f);
			pos += new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), 0f);
			if (move == EFF_MOVE.BREATH2)
			{
				pos_add *= 0.3f;
				scale_add *= 0.2f;
				alpha = 0.75f;
				lifetime = 1.5f;
				white = new Color32(128, 255, 128, 255);
				chip_S = 64;
				chip_E = 69;
			}
			if (move == EFF_MOVE.BREATH3)
			{
				scl *= 0.5f;
				pos_add *= 0.7f;
				scale_add *= 0.6f;
				white = new Color32(206, 169, 114, 255);
				chip_S = 64;
				chip_E = 69;
			}
			break;
		case EFF_MOVE.POINT1:
		case EFF_MOVE.POINT2:
		{
			// Picks a random point inside the stage, keeping 0.5 away from each edge.
			pos = new Vector3(Random.Range(Data.STAGE_LEFT + 0.5f, Data.STAGE_RIGHT - 0.5f), Random.Range(Data.STAGE_UP - 0.5f, Data.STAGE_DOWN + 0.5f), 0f);
			chip_S = chip_E = 20;
			scale_add = new Vector3(-2f, 0f, 0f);
			// Under USE_MUL_SCL, x = -2 makes the marker shrink by a factor of about e^-2 over its
			// 1 s life.
			flag |= EffFlag.USE_MUL_SCL;
			white = new Color32(255, 0, 0, 0);
			lifetime = 1f;
			endtime = 0.4f;
			starttime = 0.2f;
			alpha = 0.8f;
			rot = Vector3.zero;
			scl *= 2f;
			// There is no USE_HIT here; with lifetime 1 and an interval of 0.9, about one child is
			// spawned, near the end of the life.
			time2_max = 0.9f;
			flag |= EffFlag.USE_CHILD;
			break;
		}
		case EFF_MOVE.AURA:
		case EFF_MOVE.RING2:
			// USE_ATTACH makes Update move the effect onto enemy useID every frame.
			flag |= EffFlag.USE_HIT | EffFlag.USE_ATTACH;
			if (move == EFF_MOVE.RING2)
			{
				chip_S = chip_E = 12;
				alpha = 0.75f;
			}
			else
			{
				white = new Color32(255, 128, 128, 0);
				chip_S = chip_E = 23;
			}
			scale_add = new Vector3(1.35f, 0f, 0f);
			flag |= EffFlag.USE_MUL_SCL;
			lifetime = 1.2f;
			endtime = 0.2f;
			rot = Vector3.zero;
			// Size comes from the owner: enemy size.x 2 with scl.x 1 gives 2·0.8·1 = 1.6. The
			// enemy at useID is read here directly, so it must exist when this is called.
			scl = new Vector3(Data.Enemy[useID].size.x, Data.Enemy[useID].size.x, 1f) * 0.8f * scl.x;
			break;
		case EFF_MOVE.RING1:
			flag |= EffFlag.USE_HIT;
			chip_S = chip_E = 13;
			scale_add = new Vector3(5f, 5f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			lifetime = 0.6f;
			endtime = 0.2f;
			alpha = 1f;
			break;
		case EFF_MOVE.CAT_ATTACK:
			flag |= EffFlag.USE_HIT | EffFlag.USE_HANSHA;
			pos_add = new Vector3(-8f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			lifetime = 2f;
			endtime = 0.2f;
			alpha = 1f;
			time2_max = 0.08f;
			flag |= EffFlag.USE_CHILD;
			scl *= 3f;
			// chip_S -1 keeps Update from replacing the item sprite set below.
			chip_S = -1;
			mySpriteRenderer.material = Data.ui.material_hutuu;
			mySpriteRenderer.sprite = Data.item_sprites[124];
			// Each item counted at Data.i_HIT_CAT2 adds 20 percent, so a count of 2 gives breakPow
			// 140.
			breakPow = 100 + 20 * Data.sd.item[Data.i_HIT_CAT2];
			break;
		case EFF_MOVE.SWORD_ATTACK:
			scl.y *= 1.5f;
			flag |= EffFlag.USE_HIT | EffFlag.USE_HITEND;
			pos_accele = -4f;
			flag |= EffFlag.USE_ACCELE;
			pos_add = new Vector3(-14f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			scale_add = new Vector3(-0.6f, 4f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			lifetime = 0.4f;
			endtime = 0.2f;
			chip_S = chip_E = 8;
			alpha = 1f;
			breakPow = 150;
			break;
		case EFF_MOVE.HEAVY_ATTACK:
			flag |= EffFlag.USE_HIT;
			chip_S = chip_E = 1;
			// Negative scale mirrors the sprite. The random tilts on all three axes vary its look
			// while it spins and grows.
			scl *= -1f;
			rot.x = Random.Range(-90f, 90f);
			rot.y = Random.Range(-90f, 90f);
			rot.z = Random.Range(-90f, 90f);
			rotate_add = new Vector3(0f, 0f, 1500f);
			flag |= EffFlag.USE_ADD_ROT;
			scale_add = new Vector3(15f, 15f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			lifetime = 0.5f;
			endtime = 0.2f;
			alpha = 1f;
			breakPow = 100;
			break;
		case EFF_MOVE.SPEAR_ATTACK:
			scl.y *= 0.8f;
			flag |= EffFlag.USE_HIT | EffFlag.USE_HITEND;
			pos_accele = 3f;
			flag |= EffFlag.USE_ACCELE;
			pos_add = new Vector3(-6f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			scale_add = new Vector3(3f, -2f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			lifetime = 0.3f;
			endtime = 0.2f;
			chip_S = chip_E = 8;
			alpha = 1f;
			breakPow = 100;
			break;
		case EFF_MOVE.SWORD_THROW:
			// Starts off course by up to ±90°, then re-aims at Data.PlayerTarget after 0.3 s.
			rot.z += Random.Range(-90f, 90f);
			flag |= EffFlag.USE_HIT;
			scl *= 4f;
			pos_add = new Vector3(4f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS | EffFlag.USE_TARGET;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			lifetime = 1.5f;
			endtime = 0.1f;
			alpha = 1f;
			time2_max = 0.1f;
			flag |= EffFlag.USE_CHILD;
			target_pos = Data.PlayerTarget;
			target_pos.z = pos_add.z = 0f;
			// Update adds the same 225° offset when it re-aims an item sprite, so the facing stays
			// consistent before and after that turn.
			rot.z += 225f;
			chip_S = -1;
			mySpriteRenderer.material = Data.ui.material_hutuu;
			mySpriteRenderer.sprite = Data.item_sprites[Data.sd.equip[0]];
			break;
		case EFF_MOVE.HEAVY_THROW:
			flag |= EffFlag.USE_HIT | EffFlag.USE_HITEND;
			scl *= 4f;
			rotate_add = new Vector3(0f, 0f, 600f);
			flag |= EffFlag.USE_ADD_ROT;
			pos_add = new Vector3(-4f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			lifetime = 5f;
			endtime = 0.5f;
			alpha = 1f;
			rot.z = Random.Range(0f, 360f);
			chip_S = -1;
			mySpriteRenderer.sprite = Data.item_sprites[Data.sd.equip[0]];
			break;
		case EFF_MOVE.SPEAR_THROW:
			break;
		case EFF_MOVE.BORNUS_GARD:
		case EFF_MOVE.BORNUS_POWER:
		case EFF_MOVE.BORNUS_SPEED:
		case EFF_MOVE.BORNUS_SKILL:
		case EFF_MOVE.BORNUS_HEART:
			mySpriteRenderer.material = Data.ui.material_hutuu;
			// Pickups that drift and bounce. On contact with the player, Update grants the
			// matching bonus instead of doing damage, and the pickup fades out.
			flag |= EffFlag.USE_HIT | EffFlag.USE_HITEND | EffFlag.USE_HANSHA;
			pos_accele = -2f;
			flag |= EffFlag.USE_ACCELE;
			pos_add = new Vector3(-4f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f)) * pos_add;
			lifetime = 5f;
			starttime = 1f;
			endtime = 0.5f;
			alpha = 1f;
			if (move == EFF_MOVE.BORNUS_POWER)
			{
				chip_S = chip_E = 103;
			}
			if (move == EFF_MOVE.BORNUS_GARD)
			{
				chip_S = chip_E = 104;
			}
			if (move == EFF_MOVE.BORNUS_SPEED)
			{
				chip_S = chip_E = 105;
			}
			if (move == EFF_MOVE.BORNUS_SKILL)
			{
				chip_S = chip_E = 106;
			}
			if (move == EFF_MOVE.BORNUS_HEART)
			{
				chip_S = chip_E = 107;
			}
			break;
		case EFF_MOVE.PLAYER_MAG00:
			// Stored as NORMAL1, so the trail children and Update treat this as NORMAL1.
			movetype = EFF_MOVE.NORMAL1;
			flag |= EffFlag.USE_HIT;
			scl *= 1f;
			pos_add = new Vector3(-5f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			lifetime = 2.5f;
			endtime = 0.2f;
			chip_S = 32;
			chip_E = 39;
			alpha = 1f;
			time2_max = 0.06f;
			flag |= EffFlag.USE_CHILD;
			breakPow = 200;
			break;
		case EFF_MOVE.PLAYER_MAG01:
			scl.y *= 0.5f;
			scl *= 0.6f;
			flag |= EffFlag.USE_HIT;
			pos_add = new Vector3(-5f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			lifetime = 1f;
			endtime = 0.2f;
			chip_S = chip_E = 0;
			alpha = 1f;
			breakPow = 50;
			break;
		case EFF_MOVE.PLAYER_MAG02:
			flag |= EffFlag.USE_HIT;
			scl.y *= 0.5f;
			scale_add = new Vector3(16f, -0.6f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			pos_add = new Vector3(-8f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			lifetime = 1f;
			endtime = 0.4f;
			starttime = 0.4f;
			chip_S = chip_E = 16;
			alpha = 1f;
			breakPow = 80;
			break;
		case EFF_MOVE.PLAYER_MAG03:
			flag |= EffFlag.USE_HIT;
			scl *= 0.5f;
			scale_add = new Vector3(4f, 4f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			// The offset uses scl.x after the halving above, so bigger puffs start farther out.
			pos_add = new Vector3(-4f - scl.x, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			chip_S = 41;
			chip_E = 46;
			lifetime = 0.5f;
			endtime = 0.2f;
			alpha = 1f;
			rot.z = Random.Range(0f, 360f);
			pos += new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), 0f);
			breakPow = 20;
			break;
		case EFF_MOVE.PLAYER_MAG04:
			// Stored as CHASE1 so children use the CHASE1 trail.
			movetype = EFF_MOVE.CHASE1;
			flag |= EffFlag.USE_HIT;
			scl.y *= 0.75f;
			scl.x *= 1f;
			pos_add = new Vector3(6f, 0f, 0f);
			flag |= EffFlag.USE_ADD_POS | EffFlag.USE_TARGET;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			lifetime = 2f;
			endtime = 0.1f;
			chip_S = chip_E = 11;
			alpha = 1f;
			time2_max = 0.05f;
			flag |= EffFlag.USE_CHILD;
			target_pos = Data.PlayerTarget;
			target_pos.z = pos_add.z = 0f;
			break;
		case EFF_MOVE.ENEMY_AURA:
			// Follows its enemy but has no hit. It starts at seven times the enemy's size and
			// shrinks.
			chip_S = chip_E = 24;
			flag |= EffFlag.USE_ATTACH;
			scale_add = new Vector3(-2f, 0f, 0f);
			flag |= EffFlag.USE_MUL_SCL;
			white = new Color32(255, 255, 255, 0);
			lifetime = 1f;
			endtime = 0.4f;
			starttime = 0.2f;
			alpha = 0.8f;
			rot = Vector3.zero;
			scl = Data.Enemy[useID].size * 7f;
			break;
		case EFF_MOVE.TYAKUTI:
			scale_add = new Vector3(1f, 1f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			scale_add *= Random.Range(1.5f, 2.2f);
			pos_add = new Vector3(Random.Range(-1.2f, -0.5f), 0f, 0f);
			flag |= EffFlag.USE_ADD_POS;
			pos_add = Quaternion.Euler(0f, 0f, rot.z) * pos_add;
			white = new Color32(220, 210, 170, 255);
			chip_S = 64;
			chip_E = 69;
			// lifetime equals endtime, so the fade-out spans the whole random 0.8 to 1.2 s life.
			lifetime = endtime = Random.Range(0.8f, 1.2f);
			alpha = 1f;
			break;
		case EFF_MOVE.ATTACK:
			lifetime = 1f;
			endtime = 0.1f;
			chip_S = chip_E = 13;
			alpha = 0.5f;
			break;
		case EFF_MOVE.DASH_KEMURI:
			scale_add = new Vector3(0.5f, 0.5f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			scale_add *= Random.Range(1.5f, 3f);
			white = new Color32(220, 210, 170, 255);
			chip_S = 64;
			chip_E = 69;
			lifetime = endtime = 0.3f;
			alpha = 1f;
			break;
		case EFF_MOVE.HIT_WALL:
			scale_add = new Vector3(5f, 5f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			lifetime = 0.25f;
			endtime = 0.25f;
			chip_S = chip_E = 19;
			alpha = 1f;
			break;
		case EFF_MOVE.CHAGE:
			scale_add = new Vector3(-20f, -20f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			lifetime = 0.5f;
			endtime = 0.5f;
			chip_S = chip_E = 13;
			alpha = 1f;
			break;
		case EFF_MOVE.TAP:
			scale_add = new Vector3(2f, 2f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			lifetime = 0.25f;
			endtime = 0.25f;
			chip_S = chip_E = 20;
			alpha = 1f;
			// Parenting to the camera while keeping the world position makes the effect move with
			// the camera.
			base.transform.SetParent(Camera.main.transform, true);
			break;
		case EFF_MOVE.ARROW:
		case EFF_MOVE.ARROW2:
			scl.x = 1f;
			starttime = 0f;
			lifetime = 0.2f;
			// An endtime of 0 means no fade: Update resets once time passes 0.2 s, before the fade
			// branch (which divides by endtime) can be reached.
			endtime = 0f;
			chip_S = chip_E = 31;
			alpha = 0.2f;
			break;
		case EFF_MOVE.GOLD_GET:
			lifetime = 1f;
			endtime = 0.1f;
			chip_S = 48;
			chip_E = 57;
			alpha = 1f;
			target_pos = Camera.main.transform.position + new Vector3(1.6f, 3.6f, 0f);
			// This velocity would cover the gap in one second. Update replaces it every frame with
			// its own homing speed.
			pos_add = target_pos - pos;
			flag |= EffFlag.USE_ADD_POS;
			target_pos.z = pos_add.z = 0f;
			base.transform.SetParent(Camera.main.transform, true);
			break;
		case EFF_MOVE.GEM_GET:
			lifetime = 1f;
			endtime = 0.1f;
			chip_S = chip_E = 41;
			alpha = 1f;
			target_pos = Camera.main.transform.position + new Vector3(-1.6f, 3.6f, 0f);
			pos_add = target_pos - pos;
			flag |= EffFlag.USE_ADD_POS;
			target_pos.z = pos_add.z = 0f;
			base.transform.SetParent(Camera.main.transform, true);
			break;
		case EFF_MOVE.ENCOUNT:
			scale_add = new Vector3(25f, 25f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			scale_add *= Random.Range(1.2f, 1.6f);
			lifetime = 2f;
			endtime = 0.5f;
			starttime = 0.5f;
			chip_S = chip_E = 25;
			alpha = 0.6f;
			pos = Camera.main.transform.position;
			// Placed 10 units in front of the camera along z.
			pos.z += 10f;
			base.transform.SetParent(Camera.main.transform, true);
			break;
		case EFF_MOVE.ENCOUNT_END:
			scale_add = new Vector3(-30f, -30f, 0f);
			flag |= EffFlag.USE_ADD_SCL;
			lifetime = 1.5f;
			endtime = 1f;
			chip_S = chip_E = 22;
			alpha = 1f;
			pos = Camera.main.transform.position;
			pos.z += 10f;
			base.transform.SetParent(Camera.main.transform, true);
			break;
		case EFF_MOVE.STONE:
		case EFF_MOVE.STONE_HARD:
		case EFF_MOVE.WOOD:
		case EFF_MOVE.KINOKO_FIT:
		case EFF_MOVE.KINOKO_JUMP:
		case EFF_MOVE.SABOTEN:
		case EFF_MOVE.MAHOUJIN:
		case EFF_MOVE.MAHOUJIN_DOWN:
		case EFF_MOVE.YAJIRUSI:
		case EFF_MOVE.YAJIRUSI_DOWN:
		case EFF_MOVE.POD_2:
		case EFF_MOVE.POD_1:
			mySpriteRenderer.material = Data.ui.material_hutuu;
			if (move == EFF_MOVE.STONE)
			{
				if (Random.Range(0, 2) == 0)
				{
					chip_S = chip_E = 80;
				}
				else
				{
					chip_S = chip_E = 81;
				}
			}
			if (move == EFF_MOVE.STONE_HARD)
			{
				if (Random.Range(0, 2) == 0)
				{
					chip_S = chip_E = 82;
				}
				else
				{
					chip_S = chip_E = 83;
				}
			}
			if (move == EFF_MOVE.WOOD)
			{
				chip_S = chip_E = 84;
			}
			if (move == EFF_MOVE.KINOKO_FIT)
			{
				chip_S = chip_E = 86;
			}
			if (move == EFF_MOVE.KINOKO_JUMP)
			{
				chip_S = chip_E = 87;
			}
			if (move == EFF_MOVE.SABOTEN)
			{
				chip_S = chip_E = 88;
			}
			if (move == EFF_MOVE.POD_2)
			{
				chip_S = chip_E = 90;
			}
			if (move == EFF_MOVE.POD_1)
			{
				chip_S = chip_E = 91;
			}
			if (move == EFF_MOVE.MAHOUJIN)
			{
				chip_S = chip_E = 92;
			}
			if (move == EFF_MOVE.MAHOUJIN_DOWN)
			{
				chip_S = chip_E = 93;
			}
			if (move == EFF_MOVE.YAJIRUSI)
			{
				chip_S = chip_E = 94;
			}
			if (move == EFF_MOVE.YAJIRUSI_DOWN)
			{
				chip_S = chip_E = 95;
			}
			// STONE_HARD and WOOD keep the full passed scale, while the other obstacles are drawn
			// at 0.6.
			if (move != EFF_MOVE.STONE_HARD && move != EFF_MOVE.WOOD)
			{
				scl *= 0.6f;
			}
			flag |= EffFlag.USE_OBJ;
			// An effectively endless life. Update wraps time back to starttime at 5000, so the
			// obstacle never reaches its fade-out.
			lifetime = 9998f;
			endtime = 0.5f;
			starttime = 1f;
			alpha = 1f;
			break;
		}
		base.gameObject.SetActive(true);
		mySpriteRenderer.enabled = true;
		if (chip_S != -1)
		{
			mySpriteRenderer.sprite = Data.eff_sprites[chip_S];
		}
		base.transform.position = pos;
		base.transform.localScale = scl;
		base.transform.localEulerAngles = rot;
		step = STEP.MOVE;
		// With no fade-in the color shows at alpha right away. Otherwise it starts fully
		// transparent and Update raises it over starttime.
		if (starttime == 0f)
		{
			white.a = alpha;
		}
		else
		{
			white.a = 0f;
		}
		mySpriteRenderer.color = white;
	}

	/// <summary>
	/// Attaches the effect to tr1, then sets its local position to zero, so it sits on tr1's origin
	/// and follows it.
	/// </summary>
	public void SetTransform(Transform tr1, Transform tr2)
	{
		base.transform.SetParent(tr1, true);
		base.transform.localPosition = Vector3.zero;
	}

	public void SetUserID(int userID)
	{
		useID = userID;
	}

	/// <summary>
	/// True when any bit of checkFlag is set in flag.
	/// </summary>
	private bool FlagC(EffFlag checkFlag)
	{
		if ((flag & checkFlag) == EffFlag.NONE)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Per-frame driver. Frame cycling and child spawning run before the step switch, so they
	/// happen in every step.
	/// </summary>
	private void Update()
	{
		time += Time.deltaTime;
		if (chip_S != -1)
		{
			// Advances frames at 30 per second, wrapping within chip_S to chip_E. For frames 32 to
			// 39 at time 0.5: 15 % 8 = 7, which shows frame 39.
			int frame = chip_S + (int)(time * 30f) % (chip_E - chip_S + 1);
			mySpriteRenderer.sprite = Data.eff_sprites[frame];
		}
		if (FlagC(EffFlag.USE_CHILD))
		{
			time2 += Time.deltaTime;
			if (time2 > time2_max)
			{
				Data.PlayEffectCld(this);
				time2 = 0f;
			}
		}
		switch (step)
		{
		case STEP.NOACTIVE:
			break;
		// time counts from activation, so the sprite stays hidden until delay has passed, and then
		// time restarts for MOVE.
		case STEP.DELAY:
			if (time > delay)
			{
				mySpriteRenderer.enabled = true;
				time = 0f;
				step = STEP.MOVE;
			}
			break;
		case STEP.MOVE:
		{
			if (FlagC(EffFlag.USE_ADD_SCL))
			{
				base.transform.localScale += scale_add * Time.deltaTime;
			}
			if (FlagC(EffFlag.USE_ADD_POS))
			{
				base.transform.position += pos_add * Time.deltaTime;
			}
			if (FlagC(EffFlag.USE_ADD_ROT))
			{
				base.transform.eulerAngles += rotate_add * Time.deltaTime;
			}
			if (FlagC(EffFlag.USE_MUL_SCL))
			{
				// scale_add.x is used as a rate: each frame the scale is multiplied by 1 +
				// rate·dt.
				base.transform.localScale *= 1f + scale_add.x * Time.deltaTime;
			}
			// Acceleration applies to the velocity when the effect is moving and to the scale
			// change otherwise. A decaying value that falls below 0.2 is set to zero and the flag
			// is cleared so no tiny drift is left. A growing value is never capped.
			if (FlagC(EffFlag.USE_ACCELE))
			{
				if (FlagC(EffFlag.USE_ADD_POS))
				{
					pos_add *= 1f + pos_accele * Time.deltaTime;
					if (pos_accele < 0f && pos_add.sqrMagnitude < 0.2f * 0.2f)
					{
						pos_add = Vector3.zero;
						flag &= ~EffFlag.USE_ACCELE;
					}
				}
				else if (FlagC(EffFlag.USE_ADD_SCL))
				{
					scale_add *= 1f + pos_accele * Time.deltaTime;
					if (pos_accele < 0f && scale_add.sqrMagnitude < 0.2f * 0.2f)
					{
						scale_add = Vector3.zero;
						flag &= ~EffFlag.USE_ACCELE;
					}
				}
			}
			// Clamps the effect 0.2 inside each stage edge and flips the velocity component that
			// crossed it. For example, pos_add (3,-2) past the right edge becomes (-3,-2). The
			// small step along the new velocity moves the effect off the edge.
			if (FlagC(EffFlag.USE_HANSHA))
			{
				Vector3 position = base.transform.position;
				int signX = 1;
				int signY = 1;
				if (position.y > Data.STAGE_UP - 0.2f)
				{
					signY = -1;
					position.y = Data.STAGE_UP - 0.2f;
				}
				if (position.y < Data.STAGE_DOWN + 0.2f)
				{
					signY = -1;
					position.y = Data.STAGE_DOWN + 0.2f;
				}
				if (position.x > Data.STAGE_RIGHT - 0.2f)
				{
					signX = -1;
					position.x = Data.STAGE_RIGHT - 0.2f;
				}
				if (position.x < Data.STAGE_LEFT + 0.2f)
				{
					signX = -1;
					position.x = Data.STAGE_LEFT + 0.2f;
				}
				if (signX == -1 || signY == -1)
				{
					Vector2 reflected = pos_add;
					reflected.x *= signX;
					reflected.y *= signY;
					pos_add = reflected;
					base.transform.position = position + pos_add * 0.05f;
					if (movetype == EFF_MOVE.CAT_ATTACK)
					{
						// CAT_ATTACK gets its full break allowance back on every bounce.
						breakNum = 0;
					}
				}
			}
			// The first time a NORMAL3 that can still spawn children leaves the stage, it stops,
			// jumps to its fade-out, spawns one child and clears USE_CHILD so this happens only
			// once.
			if (movetype == EFF_MOVE.NORMAL3 && FlagC(EffFlag.USE_CHILD))
			{
				Vector3 position = base.transform.position;
				bool isOut = false;
				if (position.y > Data.STAGE_UP - 0.2f)
				{
					isOut = true;
					position.y = Data.STAGE_UP - 0.2f;
				}
				if (position.y < Data.STAGE_DOWN + 0.2f)
				{
					isOut = true;
					position.y = Data.STAGE_DOWN + 0.2f;
				}
				if (position.x > Data.STAGE_RIGHT - 0.2f)
				{
					isOut = true;
					position.x = Data.STAGE_RIGHT - 0.2f;
				}
				if (position.x < Data.STAGE_LEFT + 0.2f)
				{
					isOut = true;
					position.x = Data.STAGE_LEFT + 0.2f;
				}
				if (isOut)
				{
					pos_add = Vector3.zero;
					time = lifetime - endtime;
					Data.PlayEffectCld(this);
					flag &= ~EffFlag.USE_CHILD;
					base.transform.position = position;
				}
			}
			if (FlagC(EffFlag.USE_ATTACH) && Data.Enemy[useID] != null && Data.Enemy[useID].gameObject != null)
			{
				base.transform.position = Data.Enemy[useID].gameObject.transform.position;
			}
			if (movetype == EFF_MOVE.GOLD_GET || movetype == EFF_MOVE.GEM_GET)
			{
				// The goal follows the camera. The offset is scaled by camera z / -4, so at z = -4
				// it stays at (±1.6, 3.6).
				target_pos = Camera.main.transform.position + new Vector3(movetype == EFF_MOVE.GEM_GET ? -1.6f : 1.6f, 3.6f, 0f) * (Camera.main.transform.position.z / -4f);
				Vector3 toGoal = target_pos - base.transform.position;
				toGoal.z = 0f;
				float distance = toGoal.magnitude;
				// Homing speed grows with both distance and age. With distance 2 at time 0.5 the
				// speed is 4·2·0.5 + 1 = 5 units per second.
				pos_add = toGoal.normalized * (4f * distance * time + 1f);
			}
			if (FlagC(EffFlag.USE_TARGET))
			{
				if (chip_S != -1)
				{
					Vector3 toTarget = target_pos - base.transform.position;
					// 57.29578 converts radians to degrees.
					float targetAngle = Mathf.Atan2(toTarget.y, toTarget.x) * 57.29578f;
					// The turn factor 25·dt·time grows with age, so steering starts loose and
					// tightens. Velocity is realigned to the new facing with its speed unchanged,
					// and steering stops once the effect is within 1 unit of the target.
					float angle = Mathf.LerpAngle(base.transform.eulerAngles.z, targetAngle, 5f * Time.deltaTime * 5f * time);
					base.transform.eulerAngles = new Vector3(0f, 0f, angle);
					pos_add = Quaternion.Euler(0f, 0f, angle) * new Vector3(pos_add.magnitude, 0f, 0f);
					if (toTarget.sqrMagnitude < 1f)
					{
						flag &= ~EffFlag.USE_TARGET;
					}
				}
				else if (time > 0.3f)
				{
					// Item sprites make a single turn after 0.3 s: their velocity points straight
					// at the target at double speed and steering ends.
					Vector3 toTarget = target_pos - base.transform.position;
					float angle = Mathf.Atan2(toTarget.y, toTarget.x) * 57.29578f;
					base.transform.eulerAngles = new Vector3(0f, 0f, angle + 225f);
					pos_add = Quaternion.Euler(0f, 0f, angle) * new Vector3(pos_add.magnitude, 0f, 0f) * 2f;
					flag &= ~EffFlag.USE_TARGET;
				}
			}
			else if (movetype == EFF_MOVE.CAT_ATTACK)
			{
				// Turns the sprite smoothly toward 90° from its direction of travel.
				float targetAngle = Mathf.Atan2(pos_add.y, pos_add.x) * 57.29578f + 90f;
				float angle = Mathf.LerpAngle(base.transform.eulerAngles.z, targetAngle, 5f * Time.deltaTime);
				base.transform.eulerAngles = new Vector3(0f, 0f, angle);
			}
			// While Data.is_state is EVENT_1, no damage, buff or block breaking happens, but
			// movement and fading continue.
			if (Data.is_state != STATE.EVENT_1)
			{
				if (FlagC(EffFlag.USE_PLAYER))
				{
					if (FlagC(EffFlag.USE_HIT))
					{
						target_pos = Data.PlayerTarget;
						// Hit half-size is 0.1 + 0.35 × world x scale; item sprites use 0.3 of
						// that.
						float hitSize = 0.1f + base.transform.lossyScale.x * 0.35f;
						if (chip_S == -1)
						{
							hitSize *= 0.3f;
						}
						for (int i = 0; i < Data.nEnemyCountMAX; i++)
						{
							if (Data.Enemy[i] != null)
							{
								// Break limit per enemy: BleakNumMax × breakPow / 100 + 8. For
								// example, 20 at 150 percent gives 38, or 19 when Data.sd.etc[0]
								// is non-zero. USE_HIT stays set, so breaking continues for the
								// whole life.
								int breakMax = Data.Enemy[i].BleakNumMax * breakPow / 100 + 8;
								if (Data.sd.etc[0] != 0)
								{
									breakMax /= 2;
								}
								if (breakMax > breakNum)
								{
									Vector3 diff = base.transform.position - Data.Enemy[i].gameObject.transform.position;
									// A cheap box test against 0.6 of the enemy's size comes
									// first. BlockBreak is then passed the remaining allowance,
									// and its return value is added to breakNum.
									if (Mathf.Abs(diff.x) < hitSize + Data.Enemy[i].size.x * 0.6f && Mathf.Abs(diff.y) < hitSize + Data.Enemy[i].size.y * 0.6f)
									{
										breakNum += Data.Enemy[i].BlockBreak(base.transform.position, hitSize, breakMax - breakNum);
									}
								}
							}
						}
					}
				}
				else if (FlagC(EffFlag.USE_HIT) && time >= starttime)
				{
					// Once the owner is gone, enemy hits are turned off for good.
					if (Data.Enemy[useID] == null)
					{
						flag &= ~EffFlag.USE_HIT;
					}
					else if (Data.playercontroller.muteki_time <= 0f)
					{
						// This relies on BREATH1 to BREATH3 being consecutive in EFF_MOVE.
						if (movetype >= EFF_MOVE.BREATH1 && movetype <= EFF_MOVE.BREATH3)
						{
							// Builds a segment through the effect's centre, 0.6 × local x scale
							// long, along its z angle. The player is hit when within 0.1 + 0.7 ×
							// world y scale of that segment.
							Vector2 halfLine = Quaternion.Euler(0f, 0f, base.transform.eulerAngles.z) * new Vector3(base.transform.localScale.x * 0.3f, 0f, 0f);
							if (0.1f + base.transform.lossyScale.y * 0.7f > Data.LineDistance((Vector2)base.transform.position + halfLine, (Vector2)base.transform.position - halfLine, Data.playercontroller.pos))
							{
								Data.playercontroller.damage(Data.Enemy[useID].DamageNum);
								flag &= ~EffFlag.USE_HIT;
							}
						}
						else
						{
							float hitSize = 0.1f + base.transform.lossyScale.x * 0.35f;
							Vector3 diff = Data.playercontroller.pos - base.transform.position;
							// A box test with a depth limit of 1, then a circle of radius hitSize.
							if (Mathf.Abs(diff.x) < hitSize && Mathf.Abs(diff.y) < hitSize && Mathf.Abs(diff.z) < 1f && diff.sqrMagnitude < hitSize * hitSize)
							{
								if (movetype == EFF_MOVE.BORNUS_GARD)
								{
									Data.effectroot.PlayEff_Bonus(Data.playercontroller.pos, 422);
									Data.playercontroller.PowUpTime = 5f;
									Data.playercontroller.PowUpType = 1;
									Data.effectroot.PlayEff_Attack(Data.playercontroller.gameObject, 5f);
								}
								else if (movetype == EFF_MOVE.BORNUS_POWER)
								{
									Data.effectroot.PlayEff_Bonus(Data.playercontroller.pos, 420);
									Data.playercontroller.PowUpTime = 5f;
									Data.playercontroller.PowUpType = 2;
									Data.effectroot.PlayEff_Attack(Data.playercontroller.gameObject, 5f);
								}
								else if (movetype == EFF_MOVE.BORNUS_SPEED)
								{
									Data.effectroot.PlayEff_Bonus(Data.playercontroller.pos, 421);
									Data.playercontroller.PowUpTime = 5f;
									Data.playercontroller.PowUpType = 3;
									Data.effectroot.PlayEff_Attack(Data.playercontroller.gameObject, 5f);
								}
								else if (movetype == EFF_MOVE.BORNUS_HEART)
								{
									Data.effectroot.PlayEff_Bonus(Data.playercontroller.pos, 423);
									Data.AddHp(10);
								}
								else if (movetype != EFF_MOVE.BORNUS_SKILL)
								{
									Data.playercontroller.damage(Data.Enemy[useID].DamageNum);
									// Points the camera shake along the direction of travel when
									// the effect is moving.
									if (pos_add.normalized != Vector3.zero)
									{
										Data.fCameraQuakeVec = pos_add.normalized;
									}
								}
								// Effects with USE_HITEND jump straight to their fade-out. Every
								// effect that connects stops hitting after this one hit.
								if (FlagC(EffFlag.USE_HITEND))
								{
									time = lifetime - endtime;
								}
								flag &= ~EffFlag.USE_HIT;
							}
						}
					}
				}
			}
			// Obstacles react only after the fade-in and before the fade-out. Contact uses a
			// square of half-size 0.1 + 0.4 × world x scale with a depth limit of 1.
			if (FlagC(EffFlag.USE_OBJ) && time >= starttime && time < lifetime - endtime)
			{
				float objSize = 0.1f + base.transform.lossyScale.x * 0.4f;
				Vector3 toPlayer = Data.playercontroller.pos - base.transform.position;
				if (Mathf.Abs(toPlayer.x) < objSize && Mathf.Abs(toPlayer.y) < objSize && Mathf.Abs(toPlayer.z) < 1f)
				{
					switch (movetype)
					{
					case EFF_MOVE.WOOD:
					case EFF_MOVE.STONE:
					case EFF_MOVE.STONE_HARD:
					case EFF_MOVE.KINOKO_FIT:
					case EFF_MOVE.SABOTEN:
					case EFF_MOVE.POD_2:
					case EFF_MOVE.POD_1:
						// Tells the player which axis was blocked, then pushes the player 0.25
						// directly away from the obstacle.
						if (Mathf.Abs(toPlayer.x) > Mathf.Abs(toPlayer.y))
						{
							Data.playercontroller.isHitX = -1;
						}
						else
						{
							Data.playercontroller.isHitY = -1;
						}
						Vector3 pushDir = (Data.playercontroller.pos - base.transform.position).normalized;
						pushDir.z = 0f;
						Data.player.transform.position += pushDir * 0.25f;
						if (movetype == EFF_MOVE.SABOTEN)
						{
							Data.playercontroller.damage(0);
							flag &= ~EffFlag.USE_HIT;
						}
						if (movetype == EFF_MOVE.KINOKO_FIT)
						{
							// move_vec is zeroed further down, so only force_vec carries the
							// player away, at 1.25 times the speed the player had when they
							// touched.
							Data.playercontroller.force_vec = pushDir.normalized * Data.playercontroller.move_vec.magnitude * 1.25f;
							Data.playercontroller.move_vec = Data.playercontroller.move_vec * 0.5f;
						}
						if (movetype == EFF_MOVE.POD_2 || movetype == EFF_MOVE.POD_1)
						{
							// Pods and STONE break on touch by jumping to their fade-out.
							time = lifetime - endtime;
						}
						if (movetype == EFF_MOVE.STONE)
						{
							time = lifetime - endtime;
						}
						if (movetype == EFF_MOVE.KINOKO_FIT)
						{
							Data.playercontroller.move_vec = Vector3.zero;
						}
						break;
					case EFF_MOVE.MAHOUJIN:
					case EFF_MOVE.MAHOUJIN_DOWN:
					case EFF_MOVE.YAJIRUSI:
					case EFF_MOVE.YAJIRUSI_DOWN:
						if (movetype == EFF_MOVE.MAHOUJIN)
						{
							Data.playercontroller.move_vec = Data.playercontroller.move_vec.normalized * Data.playercontroller.speed;
						}
						if (movetype == EFF_MOVE.MAHOUJIN_DOWN)
						{
							Data.playercontroller.move_vec = Data.playercontroller.move_vec * 0.3f;
						}
						if (movetype == EFF_MOVE.YAJIRUSI)
						{
							// Sends the player at speed 15, opposite to the obstacle's facing.
							Data.playercontroller.move_vec = Quaternion.Euler(0f, 0f, base.transform.localEulerAngles.z + 180f) * new Vector3(15f, 0f, 0f);
						}
						if (movetype == EFF_MOVE.YAJIRUSI_DOWN)
						{
							Data.playercontroller.move_vec = Vector3.zero;
						}
						// Resetting time to 0 brings back the 1 s fade-in, so the object flashes
						// from transparent. It stays active, so it keeps acting every frame while
						// the player remains on it.
						time = 0f;
						break;
					}
				}
				// Wraps long-lived obstacles back to starttime so they never reach lifetime -
				// endtime and never fade.
				if (time >= 5000f && time < lifetime - endtime)
				{
					time = starttime;
				}
			}
			if (time > lifetime)
			{
				Reset();
			}
			else if (time > lifetime - endtime)
			{
				// Linear fade-out. With lifetime 2, endtime 0.5 and time 1.75, the result is alpha
				// × 0.5.
				mySpriteRenderer.color = new Color(mySpriteRenderer.color.r, mySpriteRenderer.color.g, mySpriteRenderer.color.b, alpha * (lifetime - time) / endtime);
			}
			else if (time < starttime)
			{
				// Linear fade-in from 0 to alpha over starttime.
				mySpriteRenderer.color = new Color(mySpriteRenderer.color.r, mySpriteRenderer.color.g, mySpriteRenderer.color.b, alpha * time / starttime);
			}
			break;
		}
		case STEP.DEAD:
			// Drifts along move_vec and resets one second after time began counting.
			base.transform.position += move_vec * Time.deltaTime;
			if (time > 1f)
			{
				Reset();
			}
			break;
		}
	}

	/// <summary>
	/// Ends the effect early by jumping to the start of its fade-out. Effects that are already
	/// fading keep their current progress.
	/// </summary>
	public void DelEffect()
	{
		if (time < lifetime - endtime)
		{
			time = lifetime - endtime;
		}
	}

	/// <summary>
	/// Returns the effect to its idle state. It fetches the renderer if it is not set yet, detaches
	/// from any parent, clears timers and flags, and deactivates the object. The material goes back
	/// to material_kasan, so setup cases that need material_hutuu must set it again themselves.
	/// </summary>
	public void Reset()
	{
		if (mySpriteRenderer == null)
		{
			mySpriteRenderer = GetComponent<SpriteRenderer>();
			mySpriteRenderer.enabled = false;
		}
		base.transform.localScale = new Vector3(20f, 20f, 1f);
		base.transform.eulerAngles = new Vector3(0f, 0f, 0f);
		time = 0f;
		base.transform.parent = null;
		chip_S = 0;
		alpha = 1f;
		lifetime = 1f;
		endtime = 0.5f;
		starttime = 0f;
		time2 = 0f;
		flag = EffFlag.NONE;
		base.gameObject.SetActive(false);
		mySpriteRenderer.enabled = false;
		mySpriteRenderer.sprite = Data.eff_sprites[0];
		mySpriteRenderer.material = Data.ui.material_kasan;
	}

	/// <summary>
	/// Shows or hides the object without touching step or time, so a hidden effect carries on from
	/// where it stopped when shown again.
	/// </summary>
	public void Active(bool isactive)
	{
		base.gameObject.SetActive(isactive);
	}
}
