//event_tableの一行
public struct CSV_EV {
	public char TYPE;//種類
	public int X_CHIP;//X座標（-1は続き）
	public byte Y_PER;//Y座標・確率・番号
	public int SET_FLAG;//立てるフラグ
	public int GET_FLAG;//必要なフラグ
	public sbyte SUB;//BGMなど
	public sbyte ZOOM;//カメラ・顔・待ち時間
	public byte NO;//番号・アイテム
	public string mess;//メッセージ
	public int[] OBJ;//敵・商品
}
