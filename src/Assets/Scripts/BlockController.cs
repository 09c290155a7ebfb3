/*
 * Drives one pooled block sprite through its life: setBlock places and tints it on a grid cell,
 * and Update advances a timed STEP machine that tests contact with the player, animates dying
 * blocks and flies dropped coins to the player. HitBlock is the single damage path: it wears down
 * layered blocks, breaks the rest, rolls a coin or orb drop and updates shared counters on
 * block_root and Data. Reset returns the object to the pool (inactive, type ROOT), and setBlock
 * must run again before reuse.
 */
using UnityEngine;

public class BlockController : MonoBehaviour {
	public BlockRoot block_root;
	public Block.TYPE type = Block.TYPE.ROOT;
	[HideInInspector]
	public Block.STEP step = Block.STEP.NOACTIVE;
	public Block.iPosition i_pos;
	public Vector3 old_pos = Vector3.zero;
	private Vector3 move_vec = new Vector3();
	
	/// <summary>
	/// Seconds spent in the current step; each step change sets it back to zero.
	/// </summary>
	public float time;
	/// <summary>
	/// Wait threshold shared by the DELAY, HIDE and SHOW steps.
	/// </summary>
	public float delay;
	public SpriteRenderer mySpriteRenderer;
	public Vector3 origin_scale;
	/// <summary>
	/// 0 is plain gold, 2 mana, 3 HP and 4 the rare orb when collected as a coin; 1 makes the scale
	/// follow Data.Meimetu_fast.
	/// </summary>
	public byte colorType;

	void Awake(){
		mySpriteRenderer = GetComponent<SpriteRenderer>();
		mySpriteRenderer.enabled = false;
		type = Block.TYPE.ROOT;
		time = 0;
		colorType = 0;
	}

	public void setBlock(Vector3 pos, int x, int y ,Color color){
		gameObject.SetActive(true);
		mySpriteRenderer.color = color;
		type = Block.TYPE.FLAT;

		float r = mySpriteRenderer.color.r;
		float g = mySpriteRenderer.color.g;
		float b = mySpriteRenderer.color.b;
		float a = mySpriteRenderer.color.a;
		a = 1f;
		
		// Remaps the channels by mugen_town_no mod 5, with remainder 3 left unchanged; e.g. town 7
		// gives 2, so the new red is the old green, green is blue and blue is red.
		if(Data.eventroot.battle_num_max == 99 && ( Data.eventroot.mugen_town_no%5) != 3){
			if(Data.eventroot.mugen_town_no%5 == 0){ r = mySpriteRenderer.color.b;	g = mySpriteRenderer.color.r;	b = mySpriteRenderer.color.g; }
			if(Data.eventroot.mugen_town_no%5 == 1){ float rgb = (r+g+b)/3f;		b = rgb;	g = rgb;	r = rgb; }
			if(Data.eventroot.mugen_town_no%5 == 2){ r = mySpriteRenderer.color.g;	g = mySpriteRenderer.color.b;	b = mySpriteRenderer.color.r; }
			if(Data.eventroot.mugen_town_no%5 == 4){ r = 1f-r;	g = 1f-g;  b = 1f-b; }
			mySpriteRenderer.color = new Color(r,g,b,1f);
		}
		mySpriteRenderer.sprite = Data.sprites[(int)type];
		// Grows with BL_size, then halves for normal blocks or grows 1.5x when isbig is 2; from
		// the pooled scale 20.2 with BL_size 10 a normal block ends at 10.1.
		transform.localScale = transform.localScale * 0.1f * block_root.BL_size;
		if(type != Block.TYPE.FLAT){ mySpriteRenderer.color = Color.white; }
		if(block_root.isbig != 0){
			mySpriteRenderer.color = new Color(r,g,b,a);
			if(block_root.isbig == 2){ transform.localScale *= 1.5f; }
		} else {
			transform.localScale *= 0.5f;
		}

		// Grid cells are 0.1 * BL_size world units apart, so BL_size 10 puts neighbouring cells
		// one unit apart.
		transform.position = pos + new Vector3(x,y) * 0.1f * block_root.BL_size;
		i_pos.x = x;
		i_pos.y = y;
		// Remembered so SetWeak and the colorType 1 pulse can scale from the placed size.
		origin_scale	= transform.localScale;
		
		time = 0;
		step = Block.STEP.AWAKE;
	}

	void Update () {
		// Leaving play for these states returns every block to the pool.
		if(Data.is_state == STATE.MENU || Data.is_state == STATE.EVENT_1){ Reset(); return; }
		if(Data.is_state == STATE.EVENT_1){ return; }
		time += Time.deltaTime;

		switch(step){
		case Block.STEP.NOACTIVE:
			break;

		case Block.STEP.DELAY:
			if(time > delay)
			{
				mySpriteRenderer.enabled = true;
				time = 0;
				step = Block.STEP.AWAKE;
			}
			break;

		case Block.STEP.AWAKE:
			if(time > 1.0f){
				time = 0;
				// PLAYER has no case below, so these blocks never get the contact test.
				if(block_root.state == 2){  step = Block.STEP.PLAYER; }
				else{ step = Block.STEP.WAIT; }
			}
			break;

		case Block.STEP.HIDE:
			if(time > delay){ mySpriteRenderer.enabled = false; }
			break;

		case Block.STEP.SHOW:
			if(time > delay)
			{
				mySpriteRenderer.enabled = true;  time = 0;
				step = Block.STEP.WAIT;
			}
			break;

		case Block.STEP.WAIT:
		case Block.STEP.DAMAGE:
			if(block_root.isCalc)
			{
				Vector3 p = Data.playercontroller.pos - transform.position;
				// A cheap per-axis box check runs first, then the exact circle of radius hitsize
				// in the squared-distance test.
				if(Mathf.Abs(p.x) < Data.hitsize && Mathf.Abs(p.y) < Data.hitsize && Mathf.Abs(p.z) < 0.5f && p.sqrMagnitude < Data.hitsize*Data.hitsize)
				{
					switch(type)
					{
					case Block.TYPE.FLAT:
					case Block.TYPE.WAKEPOINT:
					case Block.TYPE.BOM:
					case Block.TYPE.DAMAGE_04:
					case Block.TYPE.DAMAGE_03:
					case Block.TYPE.DAMAGE_02:
					case Block.TYPE.DAMAGE_01:
						HitBlock(0);
						Data.playercontroller.BleakNum ++;
						// Once the break count reaches its cap (BleakNumMax plus item_HitUp), or
						// the player isn't attacking, the player is knocked back along the axis
						// with the larger offset.
						if(block_root.BleakNumMax + Data.item_HitUp <= Data.playercontroller.BleakNum || !Data.playercontroller.isAttack)
						{
							if(Data.playercontroller.WeaponType == 2 || Data.playercontroller.PowUpType == 4) {
							} else {
								if(Mathf.Abs(p.x) > Mathf.Abs(p.y)){ Data.playercontroller.isHitX = -1; }
								else{ Data.playercontroller.isHitY = -1; }

								// old_pos is stored at the end of each Update, so this is the
								// block's movement since the last frame, pushed onto the player 50
								// times over.
								Vector3 f = transform.position - old_pos;
								f.z = 0;
								Data.playercontroller.force_vec = f * 50;
							}
							if(Data.playercontroller.isAttack && block_root.BleakNumMax + Data.item_HitUp <= Data.playercontroller.BleakNum)
							{
								Data.AddSp(100);
								Data.playercontroller.isAttack = false;
							}
						}
						break;
					}
				}
			}
			break;

		case Block.STEP.DEAD:
			transform.position += move_vec * Time.deltaTime;
			if(type == Block.TYPE.COIN){
				Vector3 p = Data.playercontroller.pos - transform.position;
				float len = p.sqrMagnitude;
				// Damps the coin's drift each frame (about 0.967 at 60 fps), while the z part
				// pulls it back toward z = 0.
				move_vec = move_vec * (1.0f - 2.0f * Time.deltaTime);
				move_vec.z = -transform.position.z;
				if(time < 1.0f )
				{
					// Eases the scale 5% per frame toward 1.8, or 2.2 for special orbs, during the
					// first second.
					if(colorType == 0) { transform.localScale = new Vector3(1.8f,1.8f,1.8f)*0.05f + transform.localScale * 0.95f; }
					else{ transform.localScale = new Vector3(2.2f,2.2f,2.2f)*0.05f + transform.localScale * 0.95f; }
				}
				else
				{
					// len is a squared distance, so a magnet radius of 2 attracts coins within 2
					// units; 0.36 below means pickup within 0.6 units.
					if(Data.playercontroller.magnet*Data.playercontroller.magnet > len){ move_vec = p.normalized * Time.deltaTime * 400.0f; }
					if(colorType != 0){ move_vec.z -= 0.3f; }
					if(len < 0.36f)	//コインが回収された
					{
						if(colorType == 2)//マナ回収
						{
							Data.effectroot.PlayEff_Bonus(Data.playercontroller.pos,423);
							Data.AddMp(1 + Data.sd.item[Data.i_DOT_MP]);
							Sound.PlaySe("heal",-1);
						}
						else if(colorType == 3)//HP回収
						{
							Data.effectroot.PlayEff_Bonus(Data.playercontroller.pos,424);
							Data.AddHp(1 + Data.sd.item[Data.i_DOT_HP]);
							Sound.PlaySe("heal",-1);
						}
						else if (colorType == 4)	//最大のレアオーブ回収
						{
							Data.effectroot.PlayEff_Bonus(Data.playercontroller.pos, 999);
							Data.AddSp(200 + Data.sd.item[Data.i_DOT_POW] * 20);
							Sound.PlaySe("heal",-1);
						}
						else							//ゴールド回収
						{
							Data.getgold += block_root.CoinNum;
							Data.PlayEffectRnd(EFF_MOVE.GOLD_GET,0,transform.position,0,0.2f,Vector3.zero,360,0);
						}
						// Gold pickups share one "money" sound per 0.2 s window so a burst of
						// coins plays it once.
						if(colorType != 4 && Data.money_se_interval <= 0f)
						{
							Data.money_se_interval = 0.2f;
							Sound.PlaySe("money",-1);
						}
						Reset();
					}
				}
				// Coins left uncollected vanish after ten seconds.
				if(time > 10.0f){ Reset(); }
			}
			else
			{
				if(time > 1.0f){ Reset(); }
			}
			break;

		case Block.STEP.PLAYER2:
			transform.position += move_vec * Time.deltaTime;
			if(time > 1.0f){  Reset(); }
			break;

		case Block.STEP.DEADEND:
			// Spins at 400 degrees per second and fades alpha from 1 to 0 over the 0.5 s before
			// Reset.
			transform.eulerAngles += new Vector3(0, 0, 400 * Time.deltaTime);
			mySpriteRenderer.color = new Color(1 ,1 ,1 ,1 - time*2);
			transform.position += move_vec * Time.deltaTime;
			if(time > 0.5f){ Reset(); }
			break;
		}
		old_pos = transform.position;

		if(type == Block.TYPE.WAKEPOINT){ transform.eulerAngles = new Vector3(0, 0, Data.MainTime * 80); }
		if(colorType == 1 )
		{
			if(Data.Meimetu_fast > 0)
			{
				transform.localScale = new Vector3(origin_scale.x * (2+Data.Meimetu_fast), origin_scale.y * (2+Data.Meimetu_fast), 0);
			}
			else
			{
				transform.localScale = origin_scale;
			}
		}
	}
	public void Reset(){
		transform.parent = null;
		// Puts back the fixed pooled scale that setBlock later multiplies from.
		transform.localScale = origin_scale = new Vector3(20.2f,20.2f,1f);
		transform.eulerAngles = new Vector3(0, 0, 0);
		mySpriteRenderer.enabled = false;
		type = Block.TYPE.ROOT;
		time = 0;
		colorType = 0;
		gameObject.SetActive(false);
	}

	public void SetWeak(){
		type = Block.TYPE.WAKEPOINT;
		mySpriteRenderer.color = Color.red;
		mySpriteRenderer.sprite = Data.sprites[(int)type];
		transform.position += new Vector3(0,0,-0.2f);
		// Flattens z scale to 0 and enlarges 2.5x from the placed size; z moves by -0.2.
		transform.localScale = new Vector3(origin_scale.x*2.5f,origin_scale.y*2.5f,0);
	}

	/// <summary>
	/// attacktype 0 is body contact from Update; 1 and 2 break the block even when the player isn't
	/// attacking. Returns false only when a layered block loses a layer, otherwise true.
	/// </summary>
	public bool HitBlock(int attacktype){
		if(attacktype == 0 && type == Block.TYPE.BOM)
		{
			// A bomb hurt by contact stays intact and still returns true.
			Data.playercontroller.damage(0);  // 爆弾に乗り上げるとダメージ
		}
		else
		{
			// Relies on DAMAGE_04..DAMAGE_01 being consecutive enum values; each hit drops one
			// layer, and DAMAGE_01 turns NORMAL so the next hit can break it.
			if(type >= Block.TYPE.DAMAGE_04 && type <= Block.TYPE.DAMAGE_01)
			{
				switch(type)
				{
				case Block.TYPE.DAMAGE_01: type = Block.TYPE.NORMAL; break;
				case Block.TYPE.DAMAGE_02: type = Block.TYPE.DAMAGE_01; break;
				case Block.TYPE.DAMAGE_03: type = Block.TYPE.DAMAGE_02; break;
				case Block.TYPE.DAMAGE_04: type = Block.TYPE.DAMAGE_03; break;
				}
				mySpriteRenderer.sprite = Data.sprites[(int)type];
				return false;		//まだ壊れない！
			}
			else if( attacktype == 1 || attacktype == 2 || Data.playercontroller.isAttack )	//===== 通常攻撃による破壊 =====
			{
				if(type == Block.TYPE.WAKEPOINT)	//弱点ブロック
				{
					Data.sol.intensity = 0.9f;  Data.QuakeCamera(0.2f);
					// Breaks a line of blocks in four directions from this grid cell.
					block_root.BlockBreakLine(i_pos.x,i_pos.y,6,6);		//十字に弱点ブロックが壊れる
					block_root.wake_num --;
					Sound.PlaySe("clier",-1);
				}

				// Scatters randomly, biased 5 units along the player's direction of travel.
				move_vec = new Vector3(Random.Range(-3.0f,3.0f), Random.Range(-3.0f,3.0f),Random.Range(-0.1f,-5.0f)) + Data.playercontroller.move_vec.normalized*5;
				block_root.block_num--;
				time = 0;
				step = Block.STEP.DEAD;
				transform.parent = null;
				colorType = 0;

				//コイン or 回復
				int drop_rate = 20;		//イベント時ドロップの確率追加
				if(block_root.ID ==  19){ drop_rate += 10; }
				if(block_root.ID ==  20){ drop_rate += 20; }
				if(block_root.ID ==  39){ drop_rate += 30; }
				if(block_root.ID ==  40){ drop_rate += 40; }
				// Integer division: combo 10 with HIT_DOT 3 adds 10*16/100 + 1 = 2 percent.
				if(Data.playercontroller.nComboNum >= 5 && Data.sd.item[Data.i_HIT_DOT] > 0 )	//コインボーナス効果
				{
					drop_rate += ( Data.playercontroller.nComboNum * (10 + Data.sd.item[Data.i_HIT_DOT]*2)/100 + 1);
				}
				if(Data.playercontroller.PowUpTime > 0f && Data.playercontroller.PowUpType == 4 && Data.sd.item[Data.i_BST_DOT] > 0){ drop_rate += Data.sd.item[Data.i_BST_DOT]*2; }	// Extraコイン増加
				Data.PlayEffectBlockBlack(transform.position,0,0.3f,mySpriteRenderer.color);
				if(block_root.isbig != 0){
					Data.PlayEffectBlockBlack(transform.position,0,0.3f,mySpriteRenderer.color);
				}

				// A percentage roll; Random.Range with ints excludes 100, so a rate of 100 always
				// drops.
				if(Random.Range(0,100) < drop_rate + Data.sd.item[Data.i_UP_DOT]*2 && Data.eventroot.battle_num_max != 99)
				{
					type = Block.TYPE.COIN;
					mySpriteRenderer.sprite = Data.sprites[0];
					transform.eulerAngles = new Vector3(0,0,315);
					move_vec *= 0.3f;
					// Out of 1500: 0-99 mana (about 6.7%), 100-199 rare orb, 200-209 life (about
					// 0.7%), the rest plain gold.
					int buff_rate = Random.Range(0,1500);
					if( buff_rate < 100 )		//マナゴールド
					{
						colorType = 2;
					}
					else if( buff_rate < 200 )	//レアゴールド
					{
						colorType = 4;
					}
					else if( buff_rate < 210 )	//ライフゴールド
					{
						colorType = 3;
					}

					// Under this flag or at 10x time scale, plain gold is credited at once and the
					// pickup flight is skipped.
					if(Data.GetFlag(8394)==1 || Time.timeScale >= 10)
					{
						if(colorType == 0)
						{
							Data.getgold += block_root.CoinNum;
							Reset();	//通常ゴールドは回収
							return true;
						}
					}

					if(Data.eventroot.is_Boss == 1 && colorType == 4){ colorType = 0; }	//ボス戦中は効果なしのコインに

					if(Data.eventroot.battle_num_max == 99 ){ colorType = 0; }	//無限モードではドロップ効果無し、全て金に

					if(colorType == 0){transform.localScale = new Vector3(2f,2f,2f);}
					else { transform.localScale = new Vector3(2.5f,2.5f,2.5f); }

					if(colorType == 2){	mySpriteRenderer.color = new Color(1,0,0,1); }
					else if(colorType == 3){	mySpriteRenderer.color = new Color(0,1,1,1); }
					else if(colorType == 4){	mySpriteRenderer.color = new Color( 1, 0, 1, 1); }
					else{	mySpriteRenderer.color = new Color(1,1,0,1); }
				}
				// While hit_se_interval is above zero the flash, sound, camera shake and combo
				// count are skipped, so a burst of breaks counts once.
				if(Data.hit_se_interval <= 0.0f)
				{
					block_root.mySpriteRenderer.material.color = new Color(5.0f ,5.0f, 10.0f,1);
					Data.hit_se_interval = 0.15f;
					Sound.PlaySe("hit_normal",-1);
					Data.QuakeCamera(0.15f);
					Data.fCameraQuakeVec = Quaternion.Euler(0,0,Data.player.transform.eulerAngles.z + 90f ) * new Vector3(1.0f,0.0f,0.0f);
					Data.playercontroller.HitCombo();
				}
				block_root.isHit = 1;
				Data.AttackTime = 0.5f;
				Data.AttackNum ++;
			}
		}
		return true;
	}

	/// <summary>
	/// Kills the block without a drop and without lowering block_num; a block already DEAD keeps
	/// its current flight, and true is returned either way.
	/// </summary>
	public bool BreakBlock(){
		if( step != Block.STEP.DEAD )
		{
			move_vec = new Vector3(Random.Range(-3.0f,3.0f), Random.Range(-3.0f,3.0f),Random.Range(0.0f,-5.0f));
			time = 0;
			colorType = 0;
			step = Block.STEP.DEAD;
		}
		return true;
	}
}
