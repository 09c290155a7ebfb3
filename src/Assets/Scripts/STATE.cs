//ゲームの状態
public enum STATE {
	FIELD = 0,		//フィールド（歩ける）
	TOWN = FIELD,	//PlayerControllerでの呼び名
	MENU_1,			//メニュー・リスト表示中
	MENU = MENU_1,	//BlockControllerでの呼び名
	EVENT_1,		//イベント・メッセージ中
	BATTLE_START,	//バトル開始演出
	BATTLE,			//バトル中
	BATTLE_END,		//バトル終了
	GAME_OVER		//ゲームオーバー（これ以上は動かない）
}
