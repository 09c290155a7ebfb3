//敵の動き（enemy_tableの12個ずつ）
public struct iEnemyMove {
	public byte type;//0:止まる 1:ふらふら 2:近づく
	public byte speed;//0.1単位/秒
	public byte maxtime;//動く時間(0.1秒)
	public byte waittime;//攻撃のあと休む時間(0.1秒)
	public byte conditions;//0:いつも それ以外:残りブロックが%以下
	public byte e_type;//攻撃(EFF_MOVE)
	public byte e_num;//数
	public byte e_rot;//広がり(10度)
	public byte e_int;//間隔(0.05秒)
	public byte e_timing;//撃つまで(0.1秒)
	public byte sub2;
	public byte sub3;
}
