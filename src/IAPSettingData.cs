/// <summary>
/// Holds one product's id, display name, item amount and integer price, all set together by the
/// constructor.
/// </summary>
public class IAPSettingData
{
	public string ProductId { get; set; }
	public string ProductName { get; set; }
	public int ItemAmount { get; set; }
	public int Price { get; set; }
	
	public IAPSettingData(string _productId, string _productName, int _itemAmount, int _price)
	{
		ProductId = _productId;
		ProductName = _productName;
		ItemAmount= _itemAmount;
		Price = _price;
	}
}
