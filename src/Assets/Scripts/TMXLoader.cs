/*
 * Reads the Tiled map from Resources into a ground layer and an object layer, keeping an untouched
 * copy of the loaded object values, then builds the map sprites one slice per mapload call.
 * CreateMapData must run before mapload; the update methods change the object layer and refresh
 * the sprites that are already built.
 */
using UnityEngine;
using System.Xml;

//map.tmx（Tiled）を読んで、地面と物のレイヤーとマップの表示を作る
public class TMXLoader : MonoBehaviour {
	//64x64の値（xは横、yは下へ）
	public class Layer {
		int[] chip = new int[Data.MAP_SIZE];
		/// <summary>
		/// Row-major order: cell (3, 2) is index 3 + 2 * MAP_X.
		/// </summary>
		public int Get(int x, int y){ return chip[x + y * Data.MAP_X]; }
		public void Set(int x, int y, int v){ chip[x + y * Data.MAP_X] = v; }
		public void CopyFrom(Layer src){ src.chip.CopyTo(chip, 0); }
	}
	public Layer layer;//地面
	public Layer layer2;//物・イベント
	/// <summary>
	/// layer2 starts as a copy of this and then changes, so this keeps the values as loaded.
	/// </summary>
	public Layer layer2_old;//読んだままのlayer2
	SpriteRenderer[] chip1 = new SpriteRenderer[Data.MAP_SIZE];
	SpriteRenderer[] chip2 = new SpriteRenderer[Data.MAP_SIZE];

	public void CreateMapData(){
		layer = new Layer();
		layer2 = new Layer();
		layer2_old = new Layer();
		XmlDocument xml = new XmlDocument();
		xml.LoadXml((Resources.Load("map", typeof(TextAsset)) as TextAsset).text);
		foreach(XmlNode node in xml.SelectNodes("/map/layer")){
			// Any layer not named "layer" fills layer2_old; if there are several, the last one
			// read wins.
			Layer target = (node.Attributes["name"].Value == "layer") ? layer : layer2_old;
			string[] values = node.SelectSingleNode("data").InnerText.Split(',');
			for(int i = 0; i < Data.MAP_SIZE; i++){
				target.Set(i % Data.MAP_X, i / Data.MAP_X, int.Parse(values[i]));
			}
		}
		layer2.CopyFrom(layer2_old);
	}

	//Data.Updateから0..639で呼ばれ、マップの表示を少しずつ作る
	public void mapload(int n){
		// Slice n ends where slice n+1 starts, so the slices meet without gaps. With MAP_SIZE 4096
		// and BLOCK_BANK 640, slice 0 covers 0..5 and slice 1 covers 6..11.
		int start = n * Data.MAP_SIZE / Data.BLOCK_BANK;
		int end = (n + 1) * Data.MAP_SIZE / Data.BLOCK_BANK;
		for(int i = start; i < end; i++){
			int x = i % Data.MAP_X;
			int y = i / Data.MAP_X;
			Vector3 pos = new Vector3(x * Data.CHIP_SIZE, -y * Data.CHIP_SIZE, 0);
			GameObject obj = Instantiate(Data.MapPrefab, pos, Quaternion.identity) as GameObject;
			obj.transform.SetParent(Data.map.transform, true);
			chip1[i] = obj.GetComponent<SpriteRenderer>();
			chip1[i].sprite = Data.map_sprites[layer.Get(x, y)];
			obj = Instantiate(Data.MapPrefab2, pos + new Vector3(0, 0, -0.1f), Quaternion.identity) as GameObject;
			obj.transform.SetParent(Data.map.transform, true);
			chip2[i] = obj.GetComponent<SpriteRenderer>();
			SetChip2(x, y);
		}
	}
	void SetChip2(int x, int y){
		SpriteRenderer sr = chip2[x + y * Data.MAP_X];
		// Skips cells mapload has not built yet; their layer2 value is shown once they are built.
		if(sr == null){ return; }
		int v = layer2.Get(x, y);
		sr.sprite = Data.map_sprites[v];
		sr.enabled = (v != 0);
	}

	//使い終わった物を地面に変える
	public void update_chip_this(int x, int y){
		layer2.Set(x, y, 0);
		SetChip2(x, y);
	}
	//layer2を全部表示し直す
	public void update_chip(){
		for(int y = 0; y < Data.MAP_Y; y++){
			for(int x = 0; x < Data.MAP_X; x++){
				SetChip2(x, y);
			}
		}
	}
}
