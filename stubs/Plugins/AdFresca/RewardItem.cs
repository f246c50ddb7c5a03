// Stand-in for the AdFresca SDK's RewardItem (a reward granted by an ad campaign): keeps its values.
namespace AdFresca
{
	public class RewardItem
	{
		public string name;
		public int quantity;
		public string uniqueValue;
	}
}
