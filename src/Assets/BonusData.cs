/*
 * Holds power-up bonuses, each optionally chained to a prerequisite bonus, and draws random offers
 * from them. Init must run first: it clamps probabilities to 0..1, drops entries that repeat a
 * Value, links each entry to its prerequisite entry and clears grants. PickMultiple samples
 * available entries weighted by Probability without repeats, and GrantPowerUp marks one granted,
 * which unlocks entries that require it.
 */
using System;
using UnityEngine;

[Serializable]
public class BonusData
{
	[Serializable]
	public class BonusDataField
	{
		public PowerUpType Prerequisite;

		public float Probability;

		public PowerUpType Value;

		public PowerUpCondition Condition;

		public bool Renewable;

		private bool isGranted;

		private BonusDataField PrerequisiteReference;

		public bool Granted
		{
			get
			{
				return this.isGranted;
			}
		}

		/// <summary>
		/// Accepts null only when Prerequisite is None, and an entry only if its Value equals
		/// Prerequisite; otherwise keeps the old link and returns false.
		/// </summary>
		public bool SetPrerequisiteReference(BonusData.BonusDataField new_ref)
		{
			if ((new_ref == null && this.Prerequisite != PowerUpType.None) || (new_ref != null && new_ref.Value != this.Prerequisite))
			{
				return false;
			}
			this.PrerequisiteReference = new_ref;
			return true;
		}

		/// <summary>
		/// Fails while the linked prerequisite is ungranted; granting an already granted entry
		/// succeeds again.
		/// </summary>
		public bool Grant()
		{
			if (this.PrerequisiteReference != null && !this.PrerequisiteReference.Granted)
			{
				return false;
			}
			this.isGranted = true;
			return true;
		}

		public void Reset()
		{
			this.isGranted = false;
		}

		public bool Roll()
		{
			return (this.PrerequisiteReference == null || this.PrerequisiteReference.Granted) && !this.isGranted && UnityEngine.Random.Range(0f, 1f) <= this.Probability;
		}

		public bool isAvailable()
		{
			return (!this.isGranted || this.Renewable) && (this.PrerequisiteReference == null || this.PrerequisiteReference.Granted) && (this.Condition == PowerUpCondition.None || GameLogic.CheckCondition(this.Condition));
		}
	}

	public BonusData.BonusDataField[] BonusList;

	/// <summary>
	/// Count of live entries; Init compacts them into the front of BonusList rather than resizing
	/// the array.
	/// </summary>
	private int BonusListLength;

	public void Init()
	{
		PowerUpType[] values = new PowerUpType[Enum.GetNames(typeof(PowerUpType)).Length];
		int valueCount = 0;
		this.BonusListLength = this.BonusList.Length;
		// A duplicate Value is overwritten by the last live entry and i steps back so that moved
		// entry is checked too; the first occurrence is the one kept.
		for (int i = 0; i < this.BonusListLength; i++)
		{
			this.BonusList[i].Probability = Mathf.Min(Mathf.Max(0f, this.BonusList[i].Probability), 1f);
			int j;
			for (j = 0; j < valueCount; j++)
			{
				if (this.BonusList[i].Value == values[j])
				{
					this.BonusList[i] = this.BonusList[this.BonusListLength - 1];
					this.BonusListLength--;
					break;
				}
			}
			if (j < valueCount)
			{
				i--;
			}
			else
			{
				values[valueCount++] = this.BonusList[i].Value;
			}
		}
		for (int i = 0; i < valueCount; i++)
		{
			values[i] = PowerUpType.None;
		}
		// Seeds the reached set with None; each pass marks entries whose prerequisite is already
		// reached and adds their Value, until a pass adds nothing or every entry is marked.
		valueCount = 1;
		bool[] reachable = new bool[this.BonusListLength];
		int previousCount = 0;
		int reachedCount = 0;
		for (int i = 0; i < this.BonusListLength; i++)
		{
			reachable[i] = false;
		}
		do
		{
			previousCount = reachedCount;
			for (int i = 0; i < this.BonusListLength; i++)
			{
				if (reachable[i])
				{
					continue;
				}
				for (int j = 0; j < valueCount; j++)
				{
					if (this.BonusList[i].Value == values[j])
					{
						reachable[i] = true;
						reachedCount++;
						break;
					}
					if (this.BonusList[i].Prerequisite == values[j])
					{
						reachable[i] = true;
						values[valueCount++] = this.BonusList[i].Value;
						reachedCount++;
						break;
					}
				}
			}
		}
		while (reachedCount > previousCount && reachedCount < this.BonusListLength);
		for (int i = 0; i < this.BonusListLength; i++)
		{
			if (this.BonusList[i].Prerequisite == PowerUpType.None)
			{
				this.BonusList[i].SetPrerequisiteReference(null);
			}
			else
			{
				// Links to the first live entry with that Value; if there is none, the link stays
				// as it was.
				for (int j = 0; j < this.BonusListLength; j++)
				{
					if (this.BonusList[j].Value == this.BonusList[i].Prerequisite)
					{
						this.BonusList[i].SetPrerequisiteReference(this.BonusList[j]);
						break;
					}
				}
			}
		}
		this.Reset();
	}

	public void Reset()
	{
		for (int i = 0; i < this.BonusListLength; i++)
		{
			this.BonusList[i].Reset();
		}
	}

	public PowerUpType[] PickMultiple(int how_many)
	{
		int i = 0;
		int availableCount = 0;
		int pickedCount = 0;
		int[] indices = new int[this.BonusListLength];
		float[] weights = new float[this.BonusListLength];
		float totalWeight = 0f;
		float roll = 0f;
		PowerUpType[] picked = new PowerUpType[how_many];
		for (i = 0; i < how_many; i++)
		{
			picked[i] = PowerUpType.None;
		}
		i = 0;
		// Packs available entries with positive weight into the front of indices and weights.
		while (i < this.BonusListLength)
		{
			if (this.BonusList[i].isAvailable() && this.BonusList[i].Probability > 0f)
			{
				weights[availableCount] = this.BonusList[i].Probability;
				totalWeight += weights[availableCount];
				indices[availableCount++] = i;
			}
			i++;
		}
		while (availableCount > 0 && pickedCount < how_many)
		{
			i = 0;
			// Walks cumulative weights: with weights 0.5, 0.2, 0.3 and roll 0.6, the first step
			// leaves 0.1, which picks the second; the last entry then fills its slot and the total
			// drops to 0.8. A roll of exactly 0 just rerolls.
			roll = UnityEngine.Random.Range(0f, totalWeight);
			while (roll > 0f)
			{
				if (roll <= weights[i])
				{
					picked[pickedCount] = this.BonusList[indices[i]].Value;
					totalWeight -= weights[i];
					indices[i] = indices[availableCount - 1];
					weights[i] = weights[availableCount - 1];
					availableCount--;
					pickedCount++;
					break;
				}
				roll -= weights[i];
				i++;
			}
		}
		// No pick yields a one-element array holding None rather than an empty array.
		if (picked[0] == PowerUpType.None)
		{
			return new PowerUpType[]
			{
				PowerUpType.None
			};
		}
		// Counts the leading picks; the i-- below turns that count into the last index for the
		// copy.
		for (i = 1; i < picked.Length && picked[i] != PowerUpType.None; i++)
		{
		}
		PowerUpType[] result = new PowerUpType[i--];
		while (i >= 0)
		{
			result[i] = picked[i];
			i--;
		}
		return result;
	}

	public bool GrantPowerUp(PowerUpType choice)
	{
		// Grants only the first live entry with this Value; an unknown Value returns false.
		for (int i = 0; i < this.BonusListLength; i++)
		{
			if (this.BonusList[i].Value == choice)
			{
				return this.BonusList[i].Grant();
			}
		}
		return false;
	}
}
