//enemy_tableの一行
public struct CSV_EN {
	public string NAME;
	public byte ID;
	public byte BMP;//落とすアイテム
	public byte ANIME;
	public byte sub1;
	public byte LV;//コインの金額
	public byte STR;//攻撃力
	public byte DEF;//一回で壊れるブロック数
	public byte SIZE;//ブロックの縦横の数
	public iEnemyMove[] MV;//動き
}
