/*
 * Draws one item slot: a button with a base image and child "icon" and "gauge" images, styled from
 * the counters in Data.sd.item and the sprites in Data.item_sprites. SetItem must run first,
 * because it fetches and caches the components that Button_Active, SetBaseSprite, UpdateBar and
 * the gauge animations use. A fill between 0.25 and 1 is worked out from an item's counter by
 * GetGageFloat, using running sums of Data.EQ_EXP. SetGage and SetGage2 lift the slot, animate
 * that fill through UpdateBar, then drop the slot back.
 */
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

public class ItemController : MonoBehaviour
{
	private Button b_base;
	private Image i_base;
	private Image i_icon;
	private Image i_gage;
	/// <summary>
	/// Index into Data.sd.item, Data.csv_item and Data.item_sprites for the shown item; SetItem
	/// keeps it when passed -1.
	/// </summary>
	public int item_no;
	void Awake(){}
	void Update(){}

	public void Button_Active(bool active)
	{
		b_base.interactable = active;
		if(active)
		{
			i_icon.color = Color.white;
			i_gage.color = Color.white;
		}else{
			i_icon.color = Color.gray;
			i_gage.color = Color.white;
		}
	}

	public void SetBaseSprite(int no)
	{
		i_base.sprite = Data.item_sprites[no];
	}

	/// <summary>
	/// itemID -1 redraws the current item; type 0 and 2 run the level and lock styling, type 1
	/// shows a non-clickable view; item numbers from 189 up take the counter branch, lower ones the
	/// equipment branch.
	/// </summary>
	public void SetItem(int itemID, int type = 0)
	{
		// Runs only until i_base is cached, and needs children named "gauge" and "icon".
		if(i_base == null)
		{
			b_base = GetComponent<Button>();
			i_base = GetComponent<Image>();
			i_gage = transform.FindChild("gauge").GetComponent<Image>();
			i_icon = transform.FindChild("icon").GetComponent<Image>();
			item_no = 0;
		}
		i_gage.color = Color.white;
		i_base.color = Color.white;
		if(itemID != -1)
		{
			item_no = itemID;
		}
		i_icon.sprite = Data.item_sprites[item_no];
		i_base.sprite = Data.item_sprites[0];

		byte ball = Data.sd.item[item_no];
		if(type == 0 || type == 2){
			int level = 0;
			i_gage.enabled = true;
			// Level comes from running sums of EQ_EXP: if it starts 2, 3, a count of 4 passes 2,
			// is below 5, so it gets sprite 1 and level 1, while exactly 5 gets sprite 2 and level
			// 2.
			if(item_no < 189)
			{
				byte expSum = 0;
				for(; level < 5; level ++)
				{
					expSum += Data.EQ_EXP[level];
					if(ball < expSum){
						i_gage.sprite = Data.item_sprites[level];
						break;
					}else if(ball == expSum){
						i_gage.sprite = Data.item_sprites[level+1];
						level++;
						break;
					}
				}
			}else{
				level = ball;
				i_gage.sprite = Data.item_sprites[1];
			}

			// Level 0 locks the slot (black icon, dim base, no gauge, no clicks) unless the count
			// is exactly 1.
			if(level == 0 && Data.sd.item[item_no] != 1)
			{
				if(b_base != null)b_base.interactable = false;
				i_icon.color = new Color(0.0f,0.0f,0.0f);
				i_base.color = new Color(0.6f,0.6f,0.6f);
				i_gage.enabled = false;
				i_icon.gameObject.SetActive(true);
				i_gage.gameObject.SetActive(false);
			}else{
				if(b_base != null)b_base.interactable = true;
				i_icon.color = Color.white;
				i_base.color = Color.white;
				i_gage.enabled = true;
				i_icon.gameObject.SetActive(true);
				i_gage.gameObject.SetActive(true);
			}

			// TYPE 100 items stay clickable even when locked.
			if(Data.csv_item[item_no].TYPE == 100){
				b_base.interactable = true;
			}
		}

		if(type == 1){
			if(b_base != null)b_base.interactable = false;
			i_base.sprite = Data.item_sprites[0];
			i_icon.color = Color.white;
			i_gage.enabled = false;
		}
		i_gage.fillAmount = GetGageFloat(ball);


		if(item_no >= 189)
		{
			if(ball == 0)
			{
				i_gage.fillAmount = 0.0f;
			}else{
				i_gage.fillAmount = 1.0f;
			}
			i_gage.fillAmount = 0.25f;
			if(type != 1)
			{
				// The base frame follows the counter's single digit or its tens digit, so 3 and 35
				// both pick sprite 40.
				if
				(ball ==  1 || ball/10 == 1)i_base.sprite = Data.item_sprites[38];
				if
				(ball ==  2 || ball/10 == 2)i_base.sprite = Data.item_sprites[39];
				if
				(ball ==  3 || ball/10 == 3)i_base.sprite = Data.item_sprites[40];
				if
				(ball ==  4 || ball/10 == 4)i_base.sprite = Data.item_sprites[41];
				if
				(ball ==  5 || ball/10 == 5)i_base.sprite = Data.item_sprites[59];
				if
				(ball ==  6 || ball/10 == 6)i_base.sprite = Data.item_sprites[60];
				if
				(ball ==  7 || ball/10 == 7)i_base.sprite = Data.item_sprites[61];
				if
				(ball ==  8 || ball/10 == 8)i_base.sprite = Data.item_sprites[62];
				if
				(ball ==  9 || ball/10 == 9)i_base.sprite = Data.item_sprites[80];
				if(ball >= 10)
				{
					// From 10 up the gauge sprite follows the units digit: 10 gives 6 + 9 = 15, 11
					// gives 6.
					i_gage.sprite = Data.item_sprites[ 6 + (ball - 1) % 10];
				}else{
					i_gage.enabled = false;
				}

				// The eight stat items fill from Data.sd.etc slots 6 to 13: a value of 4 gives
				// 0.25 + 0.4 * 0.75 = 0.55, and 10 fills it.
				if(item_no == Data.i_HP1 || item_no == Data.i_MP1 || item_no == Data.i_HP2 || item_no == Data.i_MP2
				 ||item_no == Data.i_STR1 || item_no == Data.i_DEF1 || item_no == Data.i_STR2 || item_no == Data.i_DEF2)
				{
					float fu = 0.0f;
					if(item_no == Data.i_HP1)fu = Data.sd.etc[6];
					if(item_no == Data.i_MP1)fu = Data.sd.etc[7];
					if(item_no == Data.i_HP2)fu = Data.sd.etc[8];
					if(item_no == Data.i_MP2)fu = Data.sd.etc[9];

					if(item_no == Data.i_STR1)fu = Data.sd.etc[10];
					if(item_no == Data.i_DEF1)fu = Data.sd.etc[11];
					if(item_no == Data.i_STR2)fu = Data.sd.etc[12];
					if(item_no == Data.i_DEF2)fu = Data.sd.etc[13];

					i_gage.fillAmount = 0.25f + (fu / 10) * 0.75f;

					// Brings back the gauge hidden above for counts below 10 that have a stat
					// value.
					if(ball < 10 && fu != 0)
					{
						i_gage.sprite = Data.item_sprites[17];
						i_gage.enabled = true;
					}
				}
			}

			// Items from 253 up are decorated only in STATE.MENU_1; elsewhere the gauge hides and
			// the base resets.
			if(item_no >= 253)
			{
				if(Data.is_state != STATE.MENU_1)
				{
					i_gage.enabled = false;
					i_base.sprite = Data.item_sprites[0];
				}else{
					if(ball >= 10)
					{
						i_base.sprite = Data.item_sprites[16];
						if(type == 1 && Data.sd.item[item_no] <= 19)
						{
							i_gage.sprite = Data.item_sprites[19];
							i_gage.fillAmount = 1.0f;
							i_gage.transform.SetSiblingIndex(1);
							i_gage.enabled = true;
						}
						else if(Data.sd.etc_int[2] == item_no){
							i_gage.sprite = Data.item_sprites[20];
							i_gage.transform.SetSiblingIndex(1);
							Data.now_item = this;
						}else if(ball%10 == 0){
							i_gage.enabled = false;
						}
					}
				}
			}
			// Sibling order sets draw order in UI: index 1 draws the gauge over the child at index
			// 0.
			i_gage.transform.SetSiblingIndex(1);
		}else{
			// isEQ is set when the count reaches the EQ_EXP2 entry for the item's TYPE, shifted by
			// the count of that type's i_LB_* item; TYPE 0 with 2 stored under i_LB_WS checks
			// EQ_EXP2[3].
			bool isEQ = false;
			if(Data.csv_item[item_no].TYPE == 0)
			{
				if(Data.sd.item[item_no] >= Data.EQ_EXP2[1 + Data.sd.item[Data.i_LB_WS]])isEQ = true;
			}
			if(Data.csv_item[item_no].TYPE == 1)
			{
				if(Data.sd.item[item_no] >= Data.EQ_EXP2[1 + Data.sd.item[Data.i_LB_WB]])isEQ = true;
			}
			if(Data.csv_item[item_no].TYPE == 2)
			{
				if(Data.sd.item[item_no] >= Data.EQ_EXP2[1 + Data.sd.item[Data.i_LB_WL]])isEQ = true;
			}
			if(Data.csv_item[item_no].TYPE == 3)
			{
				if(Data.sd.item[item_no] >= Data.EQ_EXP2[1 + Data.sd.item[Data.i_LB_WR]])isEQ = true;
			}

			if(Data.csv_item[item_no].TYPE == 10)
			{
				if(Data.sd.item[item_no] >= Data.EQ_EXP2[1 + Data.sd.item[Data.i_LB_A1]])isEQ = true;
			}
			if(Data.csv_item[item_no].TYPE == 11)
			{
				if(Data.sd.item[item_no] >= Data.EQ_EXP2[1 + Data.sd.item[Data.i_LB_A2]])isEQ = true;
			}

			if(Data.csv_item[item_no].TYPE == 20)
			{
				if(Data.sd.item[item_no] >= Data.EQ_EXP2[1 + Data.sd.item[Data.i_LB_H1]])isEQ = true;
			}
			if(Data.csv_item[item_no].TYPE == 21)
			{
				if(Data.sd.item[item_no] >= Data.EQ_EXP2[1 + Data.sd.item[Data.i_LB_H2]])isEQ = true;
			}
			
			
			// A count of exactly 1 shows a full sprite-19 gauge.
			if(Data.sd.item[item_no] == 1)
			{
				i_gage.sprite = Data.item_sprites[19];
				i_gage.fillAmount = 1.0f;
				i_gage.transform.SetSiblingIndex(1);
			}else{
				if(type == 0)
				{
					// In mode 0, an item in any of the three equip slots gets sprite 20 and
					// becomes Data.now_item.
					if(item_no == Data.sd.equip[0] || item_no == Data.sd.equip[1] || item_no == Data.sd.equip[2])
					{
						i_gage.sprite = Data.item_sprites[20];
						i_gage.transform.SetSiblingIndex(1);
						Data.now_item = this;
					}else{
						i_gage.transform.SetSiblingIndex(0);
					}
				}else{
					i_gage.transform.SetSiblingIndex(0);
				}
			}

			if(isEQ){
				i_gage.fillAmount = 1.0f;
				i_base.sprite = Data.item_sprites[16];
			}
		}
	}
	/// <summary>
	/// Rise 40 over 0.4 s, fill toward GetGageFloat(to) from 0.4 s to 1.2 s, then fall 40, ending
	/// where it began.
	/// </summary>
	public void SetGage(int to)
	{
		iTween.MoveAdd(gameObject, iTween.Hash("y", 40f, "time", 0.4f, "easetype", iTween.EaseType.easeInOutQuad));
		
		iTween.ValueTo(gameObject, iTween.Hash(
			"from" ,i_gage.fillAmount,
			"to" ,GetGageFloat(to),
			"delay", 0.4f,
			"time", 0.8f,
			"onupdate", "UpdateBar",
			"easetype", iTween.EaseType.easeInOutQuad
		));
		
		iTween.MoveAdd(gameObject, iTween.Hash("y", -40f, "time", 0.4f, "delay", 1.2f,  "easetype", iTween.EaseType.easeInOutQuad));
	}

	/// <summary>
	/// Same timing as SetGage, but fills to 1.
	/// </summary>
	public void SetGage2()
	{
		iTween.MoveAdd(gameObject, iTween.Hash("y", 40f, "time", 0.4f, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.ValueTo(gameObject, iTween.Hash(
			"from" ,i_gage.fillAmount,
			"to" ,1,
			"delay", 0.4f,
			"time", 0.8f,
			"onupdate", "UpdateBar",
			"easetype", iTween.EaseType.easeInOutQuad
		));
		
		iTween.MoveAdd(gameObject, iTween.Hash("y", -40f, "time", 0.4f, "delay", 1.2f,  "easetype", iTween.EaseType.easeInOutQuad));
	}

	public void SetGage3()
	{
		iTween.ShakePosition(gameObject, iTween.Hash("y", 40, "time", 0.6f));
	}
	public void SetGage4(){}

	/// <summary>
	/// iTween calls this by the name given as "onupdate", so renaming it stops the fill animation.
	/// </summary>
	public void UpdateBar(float value)
	{
		i_gage.fillAmount = value;
	}


	/// <summary>
	/// Unlike SetItem, a count equal to a running sum moves to the next sprite, and counts past all
	/// five sums leave the sprite unchanged.
	/// </summary>
	public void UpdateBase()
	{
		byte BALL = Data.sd.item[item_no];
		byte targetExp = 0;
		for(int i = 0; i < 5; i ++)
		{
			targetExp += Data.EQ_EXP[i];
			if(BALL < targetExp){
				i_gage.sprite = Data.item_sprites[i];
				break;
			}
		}
	}

	/// <summary>
	/// Fill restarts at each level: 0 or less gives 0.25, past the fifth sum gives 1; if EQ_EXP
	/// starts 2, 3, then 3 falls in the 2 to 5 band and gives (1/3) * 0.75 + 0.25 = 0.5.
	/// </summary>
	float GetGageFloat(int num )
	{
		if(num <= 0) return 0.25f;
		byte expSum = 0;
		for(int i = 0; i < 5; i++)
		{
			if(num < expSum + Data.EQ_EXP[i])
			{
				return ((float)(num - expSum) / (float)Data.EQ_EXP[i]) * 0.75f + 0.25f;
			}
			expSum += Data.EQ_EXP[i];
		}
		return 1.0f;
	}
}
