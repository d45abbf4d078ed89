using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
	public class GiftDataTests
	{
		[Fact]
		public void GiftListWithoutDataKeyIsEmptyButKeepsTotal()
		{
			int total;
			var list = KwGiftDataHandler.GetGiftData(new Dictionary<string, object> { { "total_items", 3L } }, out total);
			Assert.Empty(list);
			Assert.Equal(3, total);
		}
	}
}
