using System;

namespace Telreto.FxR
{
	/// <summary>
	/// An int kept in memory only XOR-ed with a random key, so a memory editor cannot find it by
	/// its value. Every write and every Update picks a new key.
	/// </summary>
	public class SecureInt
	{
		private static readonly Random random = new Random();

		private int key;
		private int hiddenValue;

		public SecureInt(int value)
		{
			Value = value;
		}

		public int Value
		{
			get { return hiddenValue ^ key; }
			set
			{
				key = random.Next(int.MinValue, int.MaxValue);
				hiddenValue = value ^ key;
			}
		}

		/// <summary>
		/// Re-keys the stored value; called once a frame by its owners.
		/// </summary>
		public void Update()
		{
			Value = Value;
		}
	}
}
