/*
 * Describes one board cell as three serializable layers (tile, content and restraint), each
 * defaulting to None with zero hit points; BoardElement adds a move-info slot that starts null.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class BoardElementFile
{
	/// <summary>
	/// Layers are created up front, so a fresh element has no null layers.
	/// </summary>
	public TileElement tile = new TileElement();
	public Content content = new Content();
	public RestrainElement restrain = new RestrainElement();
}

[Serializable]
public class BoardElement:BoardElementFile{ 
	public MoveInfo moveInfo = null;
}


[Serializable]
public class TileElement
{
	public TypeOfTile type = TypeOfTile.None;
	public int hp = 0;

}

[Serializable]
public class RestrainElement
{
	public TypeOfRestrain type = TypeOfRestrain.None;
	public int hp =0;
}

public class MoveInfo
{
}


[Serializable]
public class Content
{
	public TypeOfContent type = TypeOfContent.None;
	public ContentColor color = ContentColor.None;
	public int hp =0;
	public Bonus bonus = Bonus.None;
}
