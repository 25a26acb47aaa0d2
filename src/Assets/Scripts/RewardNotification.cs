/*
 * Value type describing a reward event: its type, amount, multiplier and a 2D position.
 */
using System;
using UnityEngine;

public struct RewardNotification
{
	public RewardType Type;

	public int Amount;

	public int Multiplier;

	public Vector2 Position;

	/// <summary>
	/// This shorter constructor fixes Multiplier at 1.
	/// </summary>
	public RewardNotification(RewardType my_type, int my_amount, Vector2 my_position)
	{
		this.Type = my_type;
		this.Amount = my_amount;
		this.Multiplier = 1;
		this.Position = my_position;
	}

	public RewardNotification(RewardType my_type, int my_amount, int my_multiplier, Vector2 my_position)
	{
		this.Type = my_type;
		this.Amount = my_amount;
		this.Multiplier = my_multiplier;
		this.Position = my_position;
	}
}
