using System;

namespace Telreto.FxR
{
	/// <summary>
	/// A float kept in memory only as its bits XOR-ed with a random key (see SecureInt).
	/// </summary>
	public class SecureFloat
	{
		private static readonly Random random = new Random();

		private int key;
		private int hiddenBits;

		public SecureFloat(float value)
		{
			Value = value;
		}

		public float Value
		{
			get { return BitConverter.Int32BitsToSingle(hiddenBits ^ key); }
			set
			{
				key = random.Next(int.MinValue, int.MaxValue);
				hiddenBits = BitConverter.SingleToInt32Bits(value) ^ key;
			}
		}

		public void Update()
		{
			Value = Value;
		}
	}
}
