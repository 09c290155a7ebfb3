/*
 * Each frame while the state is FIELD or MENU_1, sets the camera above the player using the fixed
 * Y offset and Z depth from Data.
 */
using UnityEngine;

//カメラ：フィールドとメニューではプレイヤーを追う（バトルの間はEventRootがiTweenで動かす）
//PlayerControllerはメニュー中もカメラの見える範囲にプレイヤーを収めるので、カメラはプレイヤーの上にいる
public class CameraController : MonoBehaviour {
	void Update(){
		if(Data.player == null){ return; }
		if(Data.is_state == STATE.FIELD || Data.is_state == STATE.MENU_1){
			Vector3 p = Data.player.transform.position;
			transform.position = new Vector3(p.x, p.y + Data.DEF_CAM_Y, Data.DEF_CAM_Z);
		}
	}
}
