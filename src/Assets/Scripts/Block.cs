using UnityEngine;

public class Block {
	public enum STEP 
	{ 
		NOACTIVE=-1,	//非アクティブ
		DELAY=-2,	//出現させるまでの待機状態
		AWAKE=0,		// 出現直後
		WAIT,		// 待機
		DAMAGE,		// ダメージ
		MOVE,		// 移動（爆弾ブロックなど）
		ATTACK,		// 攻撃（爆弾ブロックなど）
		PLAYER,		// プレイヤーのヒット判定に使うフラグ
		PLAYER2,	// プレイヤーのヒット判定に使うフラグ
		DEAD,		// 死亡
		DEADEND,	// プレイヤーのヒット判定に使う死亡
		HIDE,		// 消える
		SHOW,		// 再出現
		NUM
	};
    public enum TYPE
	{
		NONE=-1,
		FLAT=0,		// 水色ブロック
		WAKEPOINT,	// 弱点ブロック
		NOBREAK,
		BOM,		// 爆弾ブロック
		DAMAGE_04,	// あと4枚あるブロック
		DAMAGE_03,	// あと3枚あるブロック
		DAMAGE_02,	// あと2枚あるブロック
		DAMAGE_01,
		ATTACK,		// 攻撃してくるブロック
		HARD,		// あと1枚あるブロック
		NORMAL,
		COIN,		// コイン（ドロップ品）
		NUM,
		ROOT		// アクティブになっていない
	};
	public struct iPosition{public int x; public int y;};
}
