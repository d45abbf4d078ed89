/*
 * One gift record as filled by the gift handler, with sender, receiver, item, status and raw
 * numeric timestamps.
 */
using UnityEngine;
using System;


public class KwGiftData
{
	public int Id;

	public int From;

	public int To;

	public int NPCId;

	public string SenderName;

	public string Type;

	public int ItemId;

	public int Quantity;

	public string Route;

	public string Comment;

	public string Status;

	public int ReturnId;

	public uint CreatedAt;

	public uint UpdatedAt;

	public string ItemName;

	public uint ThumbLast;

	/// <summary>
	/// A sender id of 0 marks the gift as coming from an NPC.
	/// </summary>
	public bool IsNPC()
	{
		if(From == 0 ) { return true; }
		return false;
	}

}
