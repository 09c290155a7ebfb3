/*
 * Builds short one-off effects: single sprites placed under this object, animated with iTween and
 * destroyed on a timer, or bursts of effects through Data.
 */
using UnityEngine;

//決まった演出（勝利、アイテムのポップ、パワーアップ、ダメージ）
public class EffectRoot : MonoBehaviour {

	//スプライト一枚の演出を作る
	GameObject MakeSprite(Sprite sprite, Vector3 pos, float time){
		// The object is destroyed after time seconds whatever its tween is doing, so callers pass
		// the tween length.
		GameObject obj = new GameObject("eff");
		obj.transform.SetParent(transform, false);
		obj.transform.position = pos;
		SpriteRenderer sr = obj.AddComponent<SpriteRenderer>();
		sr.sprite = sprite;
		Destroy(obj, time);
		return obj;
	}

	//勝利
	public void PlayEff_Clear(){
		Vector3 pos = Data.playercontroller.pos;
		for(int i = 0; i < 8; i++){
			Data.PlayEffectRnd(EFF_MOVE.HIT_WALL, 0, pos, 0f, 1.0f, Vector3.one, 360f, 1.0f);
		}
		Data.PlayEffectRnd(EFF_MOVE.ENCOUNT_END, 0, Vector3.zero, 0f, 40.0f, Vector3.zero, 360f, 0f);
	}

	//アイテムのアイコンが飛び出す（999はレアオーブでアイコンなし）
	public void PlayEff_Bonus(Vector3 pos, int no){
		// An index past the sprite table, such as 999, gives an object with no sprite that still
		// rises and fades for 0.8 s.
		Sprite sprite = (no < Data.item_sprites.Length) ? Data.item_sprites[no] : null;
		GameObject obj = MakeSprite(sprite, pos, 0.8f);
		iTween.MoveAdd(obj, iTween.Hash("y", 1.0f, "time", 0.8f, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.ColorTo(obj, Color.clear, 0.8f);
	}

	//パワーアップのオーラ（targetについていく）
	public void PlayEff_Attack(GameObject target, float time){
		GameObject obj = MakeSprite(Data.eff_sprites[23], target.transform.position, time);
		// The world position is kept, so the aura follows the target and goes away with it or
		// after time.
		obj.transform.SetParent(target.transform, true);
		iTween.ShakeScale(obj, iTween.Hash("x", 0.5f, "y", 0.5f, "time", time));
	}

	//ダメージ
	public void PlayEff_Damage(Vector3 pos){
		for(int i = 0; i < 4; i++){
			Data.PlayEffectRnd(EFF_MOVE.HIT_WALL, 0, pos, 0f, 0.5f, Vector3.one * 0.3f, 360f, 0.5f);
		}
	}
}
