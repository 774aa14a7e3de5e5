/*
 * Adaptive bit model for a range coder: the chance of a zero bit is kept out of 2048 and moves one
 * thirty-second of the way toward each coded bit (1024 becomes 1056 after a zero), while a shared
 * static table turns it into a cost estimate.
 */
using System;

internal struct ProbabilityModel
{
	static ProbabilityModel()
	{
		ProbabilityModel.costTable = new uint[512];
		// Fills indexes 1 to 511 with costs and leaves index 0 at zero; level 8 gives index 1 the
		// value 512 + 64 = 576, and level 0 gives index 511 the value 0.
		for (int level = 8; level >= 0; level--)
		{
			uint start = 1u << (9 - level - 1);
			uint end = 1u << (9 - level);
			for (uint index = start; index < end; index++)
			{
				ProbabilityModel.costTable[index] = ((uint)level << 6) + (((end - index) << 6) >> (9 - level - 1));
			}
		}
	}

	public void Reset()
	{
		this.probability = 1024u;
	}

	public void Update(uint bit)
	{
		if (bit == 0u)
		{
			this.probability += (2048u - this.probability) >> 5;
			return;
		}
		this.probability -= this.probability >> 5;
	}

	public void EncodeBit(RangeCoderState encoder, uint bit)
	{
		uint bound = (encoder.Range >> 11) * this.probability;
		if (bit == 0u)
		{
			encoder.Range = bound;
			this.probability += (2048u - this.probability) >> 5;
		}
		else
		{
			encoder.Low += bound;
			encoder.Range -= bound;
			this.probability -= this.probability >> 5;
		}
		if (encoder.Range < 16777216u)
		{
			encoder.Range <<= 8;
			encoder.ShiftLow();
		}
	}

	public uint GetCost(uint bit)
	{
		// For bit 1, XOR with all ones turns probability minus one into 2048 minus probability
		// after masking, so this matches GetCostOne.
		return ProbabilityModel.costTable[(int)(((this.probability - bit) ^ (uint)(-(int)bit)) & 2047u) >> 2];
	}

	public uint GetCostZero()
	{
		return ProbabilityModel.costTable[this.probability >> 2];
	}

	public uint GetCostOne()
	{
		return ProbabilityModel.costTable[(2048u - this.probability) >> 2];
	}

	private uint probability;

	private static uint[] costTable;
}
