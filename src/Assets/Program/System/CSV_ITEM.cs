//item_tableの一行
public struct CSV_ITEM {
	public short ICON;//番号
	public byte RANK;
	public byte LV;
	public byte TYPE;//種類
	public byte STR;
	public byte DEF;
	public byte SPD;
	public byte ETC;//スキル
	public byte SUB_TYPE;
	public byte SUB_NUM;
	public uint GOLD;//値段
	public string NAME;//名前
}
