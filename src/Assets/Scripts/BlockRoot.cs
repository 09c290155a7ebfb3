/*
 * Turns one row of the enemy table into a square of pooled blocks under this object, then loops
 * through that row's move list: move for maxtime, fire the move's attack, rest for waittime, then
 * pick the next usable move. Every hit method reaches only the blocks that Live accepts, so broken
 * blocks, coins and blocks of another root are skipped. Dead counts the kill and destroys the
 * object, while DeadBlock only returns the blocks and freezes the enemy.
 */
using UnityEngine;
using System.Collections.Generic;

//敵一体：ブロックの集まり。テーブルの動きで動いて攻撃し、ブロックが全部壊れると倒れる
public class BlockRoot : MonoBehaviour {
	public int ID;//敵の番号
	public int index;//Data.Enemyの何番目か
	public int MVNO;//今の動きの番号
	public int state;//0:出現 1:戦闘中 3:倒れた・撤退
	public byte isbig;//0:普通 1:大きい 2:とても大きい
	public float BL_size = 1.0f;//ブロックの間隔
	public Vector3 size;//幅と高さ
	public int BleakNumMax;//一回で壊れる数
	public int DamageNum;//攻撃力
	public int CoinNum;//コインの金額
	public int block_num;//残りのブロック
	public int wake_num;//残りの弱点
	public bool isCalc;//当たり判定をするか
	public byte isHit;//ブロックに当たった
	public SpriteRenderer mySpriteRenderer;
	public GameObject myShadow;
	BlockController[] blocks;
	int block_start;
	int phase;//0:動く 1:休む
	float time;
	Vector3 move_vec;

	void Awake(){
		mySpriteRenderer = GetComponent<SpriteRenderer>();
	}

	//テーブルのid番の敵になる
	public void StartID(int id, int no){
		ID = id;
		index = no;
		Data.nEnemyLast = id;
		// SIZE is the side length n, so the body has n×n blocks; for example, 10 gives isbig 1 and
		// a size of 1.0×1.0 when BL_size is 1.
		int n = Data.en[id].SIZE;
		isbig = (byte)(n >= 12 ? 2 : (n >= 10 ? 1 : 0));
		size = new Vector3(n, n, 0) * 0.1f * BL_size;
		BleakNumMax = Data.en[id].DEF;
		DamageNum = Data.en[id].STR;
		CoinNum = Data.en[id].LV;
		state = 0;
		MVNO = 0;
		isCalc = false;
		myShadow = Instantiate(Data.ShadowPrefab, transform.position + new Vector3(0.1f, -0.2f, 0), Quaternion.identity) as GameObject;

		//体（SIZE×SIZEのブロック）
		Color color = new Color(0.6f + 0.4f * Mathf.Sin(id), 0.6f + 0.4f * Mathf.Sin(id * 2), 0.6f + 0.4f * Mathf.Sin(id * 3), 1);
		// The grid corner is moved back by half of (n-1)×0.1×BL_size on each axis, so for n=10 it
		// sits 0.45 left of and below the root.
		Vector3 pos = transform.position - new Vector3(n - 1, n - 1, 0) * 0.05f * BL_size;
		blocks = new BlockController[n * n];
		block_num = 0;
		for(int y = 0; y < n; y++){
			for(int x = 0; x < n; x++){
				BlockController b = Data.GetBlockController();
				// If the pool runs dry, the tail of blocks stays null and block_num ends below
				// n×n, which is why the loops below check for null.
				if(b == null){ continue; }
				b.block_root = this;
				b.setBlock(pos, x, y, color);
				b.transform.SetParent(transform, true);
				// The delay grows 0.02 s per diagonal step, so the body appears from one corner
				// outward.
				b.delay = (x + y) * 0.02f;
				b.step = Block.STEP.DELAY;
				blocks[block_num++] = b;
			}
		}
		// This is the count at spawn, used as the 100% base for move conditions in NextMove.
		block_start = block_num;
		//弱点
		wake_num = (block_num > 0) ? 1 + n / 5 : 0;
		for(int i = 0; i < wake_num; i++){
			blocks[(i * block_num) / wake_num + Random.Range(0, block_num / wake_num)].SetWeak();
		}
	}

	bool Live(BlockController b){
		return b != null && b.block_root == this && b.gameObject.activeSelf && b.step != Block.STEP.DEAD && b.step != Block.STEP.DEADEND && b.type != Block.TYPE.COIN;
	}

	void Update(){
		if(state == 3){ return; }
		if(myShadow != null){
			myShadow.transform.position = transform.position + new Vector3(0.1f, -0.2f, 0);
		}
		//光った色を戻す
		mySpriteRenderer.material.color = Color.Lerp(mySpriteRenderer.material.color, Color.white, 5 * Time.deltaTime);
		// This check comes before the battle-state gate, so an emptied enemy dies even outside
		// BATTLE.
		if(state == 1 && block_num <= 0){
			Dead();
			return;
		}
		if(Data.is_state != STATE.BATTLE){ return; }
		// The first BATTLE frame only enables hits and starts the timer of move 0; movement begins
		// on the next frame.
		if(state == 0){
			state = 1;
			isCalc = true;
			phase = 0;
			time = 0;
			return;
		}
		iEnemyMove mv = Data.en[ID].MV[MVNO];
		time += Time.deltaTime;
		if(phase == 0){
			Move(mv);
			// maxtime is in tenths of a second, so 20 means 2 s of movement; the attack then fires
			// once as a coroutine with a spread of e_rot×10 degrees, an interval of e_int×0.05 s
			// and a delay of e_timing×0.1 s.
			if(time >= mv.maxtime * 0.1f){
				//攻撃
				if(mv.e_type != 0 && mv.e_num != 0){
					StartCoroutine(Data.EffectSet((EFF_MOVE)mv.e_type, index, transform.position, 0, 1, mv.e_num, mv.e_rot * 10, mv.e_int * 0.05f, mv.e_timing * 0.1f));
				}
				phase = 1;
				time = 0;
			}
		}else if(time >= mv.waittime * 0.1f){
			MVNO = NextMove();
			phase = 0;
			time = 0;
		}
	}

	//0:止まる 1:ふらふら 2:プレイヤーに近づく
	void Move(iEnemyMove mv){
		if(mv.type == 0){ return; }
		if(mv.type == 2){
			// Type 2 re-aims at the player every frame, in the xy plane only.
			move_vec = (Data.playercontroller.pos - transform.position);
			move_vec.z = 0;
			move_vec = move_vec.normalized;
		}else if(time <= Time.deltaTime){
			move_vec = Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * new Vector3(1, 0, 0);
		}
		// speed is in tenths of a unit per second, so 15 moves 1.5 units/s.
		Vector3 p = transform.position + move_vec * mv.speed * 0.1f * Time.deltaTime;
		//画面の中に
		if(Data.STAGE_RIGHT - Data.STAGE_LEFT > size.x && Data.STAGE_UP - Data.STAGE_DOWN > size.y){
			if(p.x < Data.STAGE_LEFT + size.x * 0.5f || p.x > Data.STAGE_RIGHT - size.x * 0.5f){ move_vec.x = -move_vec.x; p.x = transform.position.x; }
			if(p.y < Data.STAGE_DOWN + size.y * 0.5f || p.y > Data.STAGE_UP - size.y * 0.5f){ move_vec.y = -move_vec.y; p.y = transform.position.y; }
		}
		transform.position = p;
	}

	//次に使える動き（0はいつも、それ以外は残りブロックがconditions%以下）
	int NextMove(){
		int n = Data.en[ID].MV.Length;
		// Tries the following moves in order, wrapping around, and the current one last at i=n; c
		// is a percent, so with block_start 100 and c 50 the move is allowed once 50 or fewer
		// blocks remain.
		for(int i = 1; i <= n; i++){
			int no = (MVNO + i) % n;
			int c = Data.en[ID].MV[no].conditions;
			if(c == 0 || block_num * 100 <= block_start * c){ return no; }
		}
		return MVNO;
	}

	//全部壊れた
	void Dead(){
		state = 3;
		isCalc = false;
		Data.sd.break_num++;
		// Blocks still parented here are detached before breaking, so they are not removed along
		// with Destroy(gameObject).
		foreach(BlockController b in blocks){
			if(b != null && b.block_root == this && b.transform.parent == transform){
				b.transform.parent = null;
				b.BreakBlock();
			}
		}
		Data.eventroot.CheckVictory();
		Destroy(myShadow);
		Destroy(gameObject);
	}

	//撤退：ブロックを返して止まる
	public void DeadBlock(){
		// Unlike Dead, nothing is counted, no victory check runs and the object stays; state 3
		// keeps Update idle.
		state = 3;
		isCalc = false;
		foreach(BlockController b in blocks){
			if(Live(b)){ b.Reset(); }
		}
	}

	//ランダムにnum個壊す
	public void RandomBreak(int num){
		List<BlockController> list = new List<BlockController>();
		foreach(BlockController b in blocks){
			if(Live(b)){ list.Add(b); }
		}
		// Blocks are picked at random without repeats; Live is checked again because one hit can
		// break other listed blocks, and only hits on live blocks count toward num.
		while(num > 0 && list.Count > 0){
			int r = Random.Range(0, list.Count);
			BlockController b = list[r];
			list.RemoveAt(r);
			if(!Live(b)){ continue; }
			b.HitBlock(1);
			num--;
		}
	}

	//プレイヤーが狙う所：弱点、なければ残っているブロック、なければ自分
	public Vector3 TargetBreak(){
		BlockController target = null;
		foreach(BlockController b in blocks){
			if(!Live(b)){ continue; }
			// Any live weak point wins at once; otherwise the first live block in array order is
			// the target.
			if(b.type == Block.TYPE.WAKEPOINT){ return b.transform.position; }
			if(target == null){ target = b; }
		}
		return (target != null) ? target.transform.position : transform.position;
	}

	//posからsize以内のブロックを最大max個壊す。壊した数を返す
	public int BlockBreak(Vector3 pos, float size, int max){
		int num = 0;
		foreach(BlockController b in blocks){
			// num counts hits made, each of strength 2, not confirmed breaks.
			if(num >= max){ break; }
			if(!Live(b)){ continue; }
			Vector3 d = b.transform.position - pos;
			d.z = 0;
			if(d.sqrMagnitude < size * size){
				b.HitBlock(2);
				num++;
			}
		}
		return num;
	}

	//弱点から十字に壊す（横はw、縦はhまで）
	public void BlockBreakLine(int x, int y, int w, int h){
		foreach(BlockController b in blocks){
			// Weak points are skipped, including the one at (x,y); w=2 and h=1 reach up to four
			// blocks across and two along.
			if(!Live(b) || b.type == Block.TYPE.WAKEPOINT){ continue; }
			if((b.i_pos.y == y && Mathf.Abs(b.i_pos.x - x) <= w) || (b.i_pos.x == x && Mathf.Abs(b.i_pos.y - y) <= h)){
				b.HitBlock(1);
			}
		}
	}
}
