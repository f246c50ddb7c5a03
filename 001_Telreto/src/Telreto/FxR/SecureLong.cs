using System;

namespace Telreto.FxR
{
	/// <summary>
	/// A long kept in memory only XOR-ed with a random key (see SecureInt).
	/// </summary>
	public class SecureLong
	{
		private static readonly Random random = new Random();

		private long key;
		private long hiddenValue;

		public SecureLong(long value)
		{
			Value = value;
		}

		public long Value
		{
			get { return hiddenValue ^ key; }
			set
			{
				key = random.NextInt64(long.MinValue, long.MaxValue);
				hiddenValue = value ^ key;
			}
		}

		public void Update()
		{
			Value = Value;
		}
	}
}
