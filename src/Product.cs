/*
 * Describes a store product identified by ID, with its name looked up through Products. GetItem
 * maps the product Type to the Item of the same kind from Items. Count and IsConsumable are plain
 * data fields.
 */
using System;
using UnityEngine;

[Serializable]
public class Product : ST_IIdentifiable<string>
{
	public string ID;
    public ProductType Type;
	public int Count;	// 商品毎の数（コンシューマブルな物等
	public bool IsConsumable;

	public string GetID()
	{
		return ID;
	}

	public string GetName()
	{
		return Products.GetName(ID);
	}

	public Item GetItem()
	{
		Item aItem = null;
		// Any Type not matched below leaves aItem null, and null is returned.
		switch (Type)
		{
	        case ProductType.SUBTRUCT_COLOR:
	            aItem = Items.GetInstance().GetItem(ItemID.SUBTRUCT_COLOR);
	            break;
	
	        case ProductType.STARTING_BOMB:
	            aItem = Items.GetInstance().GetItem(ItemID.STARTING_BOMB);
	            break;
	
	        case ProductType.STARTING_BLACK_HOLE:
	            aItem = Items.GetInstance().GetItem(ItemID.STARTING_BLACK_HOLE);
	            break;
	
	        case ProductType.VANISH_METEOR:
	            aItem = Items.GetInstance().GetItem(ItemID.VANISH_METEOR);
	            break;
		}

		return aItem;
	}
}
