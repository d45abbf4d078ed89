using System;
using System.Collections.Generic;

/// <summary>
/// 아바타 의상을 벗길때 해당 아이템만 벗어지도록 관여하는 매니저.
/// 생성 시 Initialize를 불러 필요한 정보를 초기화한다.
/// </summary>
public class AvatarWearManager 
{
	static AvatarWearManager instance;

	Dictionary<string, int> defaultSettingDic;			// 에러시 기본 의상 출력 시스템.
	Dictionary< string, List<string>> essentialSetDic;	// 골수업 전용 상하 아이템 시스템 세팅

	public AvatarWearManager ()
	{
		Initialize();
	}

	public static AvatarWearManager GetInstance()
	{
		if( instance == null )
		{
			instance = new AvatarWearManager();
		}

		return instance;
	}

	public static AvatarWearManager Instance
	{
		get
		{
			return GetInstance();
		}
	}



	/// <summary>
	/// Initialize.
	/// </summary>
	public void Initialize()
	{
		defaultSettingDic = new Dictionary<string, int>();
		defaultSettingDic.Add( "eye", 1);
		defaultSettingDic.Add( "hair", 2);
		defaultSettingDic.Add( "mouth", 3);
		defaultSettingDic.Add( "nose", 4);
		defaultSettingDic.Add( "shoes", 5);
		defaultSettingDic.Add( "pants", 6);
		defaultSettingDic.Add( "tops", 7);

		// 필수하게 따라다녀야 하는 의상 세트의 정보.
		essentialSetDic = new Dictionary<string, List<string>>();

		List<string> _dressSetList = new List<string>();

		_dressSetList.Add( "onepiece");
		_dressSetList.Add( "inner");
		_dressSetList.Add( "tops");

		// The same list object is stored under all three top keys, so any key finds the whole set.
		// Its order matters: the scan reports a worn onepiece before inner or tops.
		essentialSetDic.Add( "onepiece", _dressSetList);
		essentialSetDic.Add( "inner", _dressSetList);
		essentialSetDic.Add( "tops", _dressSetList);

		_dressSetList = new List<string>();

		_dressSetList.Add( "skirt");
		_dressSetList.Add( "pants");
		_dressSetList.Add( "salopette");

		// The bottoms set shares one list the same way, so "skirt", "pants" and "salopette" each
		// find the whole set.
		essentialSetDic.Add( "skirt", _dressSetList);
		essentialSetDic.Add( "pants", _dressSetList);
		essentialSetDic.Add( "salopette", _dressSetList);
	}

	/// <summary>
	/// 에이전트 입을 의상 보여주기.
	/// category	: 현재 의 카테고리 상의하의 구분
	/// avatarID   : 에이전트가 입은 의상 (일단 뭐든간에 무조건 입히기)
	/// newAvatarData : 현재 아바타가 입고 있는 의상들. 넘어옴
	/// essencialWear : 해당 의상이 필수적으로 입혀지는 옷인지. 반드시 입히기.
	/// </summary>
	public Dictionary<string, object> GetChangeAvatar( string category, int avatarID, Dictionary<string, object> newAvatarData, bool essencialWear, bool toWear = false)
	{
		Dictionary<string, object> _returnData = new Dictionary<string, object>();

		// Throws KeyNotFoundException if the slot key is missing from newAvatarData. A null value
		// converts to 0.
		int _dataID = Convert.ToInt32( newAvatarData[category]);
		bool _isUnwear =  false;

		// 입혀진 의상 해제하는경우
		if( _dataID == avatarID)
		{
			// Choosing the item already worn in this slot means taking it off, not putting it on
			// again.
			_isUnwear = true;
		}

		if( CheckEssentialAvatarCategory( category))
		{
			AvatarCategoryItemData _avatarData;

			// 원피스 카테고리라면 처리 해야 한다.
			if( CheckOnepieceRangeCategory( category))
			{
				// 원피스 카테고리의 경우.
				if( category == "onepiece")
				{
					// 원피스를 고를 경우

					// 상의를 체크하고
					_avatarData = GetTopsSetDressingItem( newAvatarData);
					
					// 상의가 원피스라면?
					if( _avatarData.Category == "onepiece")
					{
						// 원피스 벗지
						if( _isUnwear)
						{
							// 의상 슬롯으로 반환을 할때 원피스일때는 완전히 초기화를 외부에서 한다.
							if( essencialWear || toWear)
							{
								// 슬롯으로 빼는거면 그냥 리턴.
								return _returnData;
							}
							
							// 원피스 벗기
							_returnData[ category] = 0;
							
							// 상의 기본 입히기
							_avatarData = GetTopsDefaultAvatarItem();
							// Taking off a onepiece gives {onepiece: 0, tops: 7, pants: 6},
							// because it covered both tops and bottoms.
							_returnData[ _avatarData.Category] = _avatarData.ID;
							
							// 하의 기본 입히기
							_avatarData = GetBottomsDefaultAvatarItem();
							_returnData[ _avatarData.Category] = _avatarData.ID;
						}
						else
						{
							// 원피스 입기
							_returnData[ category] = avatarID;
						}
					}
					else
					{
						// 상의 벗기고
						_avatarData = GetTopsSetDressingItem( newAvatarData);
						// The top set holds no onepiece here, so this clears whichever of inner or
						// tops is worn. If none is worn, it clears "tops".
						_returnData[ _avatarData.Category] = 0;

						// 원피스 입히기
						_returnData[ category] = avatarID;

						// 하의 벗기기
						_avatarData = GetBottomsSetDressingItem( newAvatarData);
						// If no bottom is worn, this falls back to "skirt" and reads
						// newAvatarData["skirt"]. That key must then be present.
						_returnData[ _avatarData.Category] = 0;
					}
				}
				else
				{
					if( CheckIsTopsCategory( category))
					{
						// 상의를 선택함.

						// 먼저 해당 상의 카테고리가 원피스 카테고리인지 확인 하기.
						// 이미 원피스를 입고있는지 확인하기 위해.
						_avatarData = GetTopsSetDressingItem( newAvatarData);
						
						// Putting a top on over a onepiece removes the onepiece. The bottoms it
						// covered go back to the default pants.
						if( _avatarData.Category == "onepiece")
						{
							// 원피스 카테고리면 전부다 벗겨주기

							// 원피스 벗기고
							_returnData[ _avatarData.Category] = 0;

							// 상의 입히기
							_returnData[ category] = avatarID;

							// 하의 기본값 입히기
							_avatarData = GetBottomsDefaultAvatarItem();
							_returnData[ _avatarData.Category] = _avatarData.ID;
						}
						else if( _isUnwear)
						{
							if( essencialWear || toWear)
							{
								// 슬롯으로 빼는거면 그냥 리턴.
								return _returnData;
							}

							// 입고 있는 의상이랑 같은걸 벗는경우. => 입고 있는 의상 벗기기. 기본 의상을 입히기
							_returnData[ category] = 0;
							_avatarData = GetDefaultAvatar( category);
							_returnData[ _avatarData.Category] = _avatarData.ID;
						}
						else
						{
							// 상의이며 원피스 이외의 옷이라면? 그냥 입히면 된다.
							// 상의 벗고 (같은 카테고리는 원래 입고 있던 의상을 벗기도록)
							_returnData[ _avatarData.Category] = 0;

							// 입힐꺼 입히기
							_returnData[ category] = avatarID;
						}
					}
					else
					{
						// 하의를 선택함.

						// 상의에 원피스류를 입고있었다면 상의를 벗긴다.
						_avatarData = GetTopsSetDressingItem( newAvatarData);

						// 원피스를 입고 있다면?
						if( _avatarData.Category == "onepiece")
						{
							// 원피스 벗기고
							_returnData[ _avatarData.Category] = 0;

							// 상의 기본으로 입기
							_avatarData = this.GetTopsDefaultAvatarItem();
							// Taking off the onepiece also removes the top it counted as, so the
							// default top is put back beside the new bottom.
							_returnData[ _avatarData.Category] = _avatarData.ID;

							// 대신 하의는 입히기.
							_returnData[ category] = avatarID;
						}
						else
						{
							// 현재 선택된 하의 카테고리와 같은 카테고리의 하의검색.
							_avatarData = GetBottomsSetDressingItem( newAvatarData);

							// 입고 있을 의상을 아바타가 정확하게 선택했는지. 아니면 완전히 교체인지 여부 확인
							if( _isUnwear)
							{
								if( essencialWear || toWear)
								{
									// 슬롯으로 빼는거면 그냥 리턴.
									return _returnData;
								}

								// 입고 있는 의상을 정확하게 선택한 경우. => 의상 벗겨주고. 기본 의상으로 입히기
								_returnData[ _avatarData.Category] = 0;
								// A required bottom slot is never left empty. Taking off a bottom
								// puts the default pants (6) back on.
								_avatarData = this.GetBottomsDefaultAvatarItem();
								_returnData[ _avatarData.Category] = _avatarData.ID;
							}
							else
							{
								// 입고있는 의상과 다른, 즉 새로운 의상을 선택한 경우. => 기존 의상 벗기고, 선택된 의상 입히기
								_returnData[ _avatarData.Category] = 0;
								_returnData[ category] = avatarID;
							}
						}
					}
				}
			}
			// 원피스 카테고리가 아니라면?
			else if( _isUnwear)
			{
				// When the item goes back to a slot (essencialWear or toWear), an empty result
				// means no slot changes here.
				if( essencialWear || toWear)
				{
					// 슬롯으로 빼는거면 그냥 리턴.
					return _returnData;
				}

				// 입고 있는 의상과 같은걸 벗는경우. => 입고 있는 의상 벗기기. 기본 의상을 입히기
				_avatarData = this.GetDefaultAvatar( category);
				_returnData[ category] = _avatarData.ID;
			}
			else
			{
				// 필수적인 의상이며, 원피스 카테고리가 아니며, 다른 걸 입히려는 경우
				// => 그냥 갈아입히기.
				_returnData[ category] = avatarID;
			}
		}
		else
		{
			// 필수 의상이 아닌 의상의 경우.

			// 해당 카테고리 의상을 벗겨야 하면
			if( _isUnwear && toWear == false)
			{
				// Non-required slots have no default and may stay 0. toWear keeps the item on even
				// when its ID is already worn.
				_returnData[ category] = 0;
			}
			else
			{
				// 의상을 바꾸는 경우이다.
				_returnData[ category] = avatarID;
			}
		}

		return _returnData;
	}

	/// <summary>
	/// 기본 설정된 상의 정보 반환.
	/// </summary>
	public AvatarCategoryItemData GetTopsDefaultAvatarItem()
	{
		// 기본 상의 얻기.
		return GetDefaultAvatar( "tops");
	}

	/// <summary>
	/// 기본 설정된 하의 정보 반환
	/// </summary>
	public AvatarCategoryItemData GetBottomsDefaultAvatarItem()
	{
		// 기본 하의 얻기.
		return GetDefaultAvatar( "pants");
	}

	/// <summary>
	/// 해당 카테고리의 의상이 이미 입혀졌는지 여부 확인.
	/// </summary>
	public bool CheckDressingThisCategory( string category, Dictionary<string, object> nowAvatarData)
	{
		return AvatarIsNullOrZero( category, nowAvatarData);
	}

	/// <summary>
	/// 입혀질 상의 세트 의상 정보 반환.
	/// </summary>
	public AvatarCategoryItemData GetTopsSetDressingItem( Dictionary<string, object> nowAvatarData)
	{
		// Scans onepiece, inner, tops in that order and returns the first one worn.
		return GetSameSetDressingItem( "tops", nowAvatarData);
	}

	/// <summary>
	/// 입혀질 하의 세트 의상 정보 반환.
	/// </summary>
	public AvatarCategoryItemData GetBottomsSetDressingItem( Dictionary<string, object> nowAvatarData)
	{
		// "skirt" is only a key into the bottoms set. The result can be any of skirt, pants or
		// salopette.
		return GetSameSetDressingItem( "skirt", nowAvatarData);
	}

	/// <summary>
	/// 상의 카테고리인지 판단.
	/// </summary>
	public bool CheckIsTopsCategory( string category)
	{
		switch( category)
		{ 
		case "onepiece":
		case "inner":
		case "tops":
			return true;
		}

		return false;
	}

	/// <summary>
	/// 하의 카테고리인지 판단.
	/// </summary>
	public bool CheckIsBottomCategory( string category)
	{
		switch( category)
		{ 
		case "skirt":
		case "pants":
		case "salopette":
			return true;
		}

		return false;
	}

	/// <summary>
	/// 상하의 의상 카테고리인지 판단.
	/// </summary>
	public bool CheckOnepieceRangeClothes( string category)
	{
		switch( category)
		{ 
		case "onepiece":
		case "inner":
		case "tops":
		case "skirt":
		case "pants":
		case "salopette":
			return true;
		}

		return false;
	}

	/// <summary>
	/// 같은 세트 중 입혀진 의상의 카테고리 반환.
	/// </summary>
	public string GetSameSetDressingCategory( string category, Dictionary<string, object> nowAvatarData)
	{
		if( essentialSetDic.ContainsKey( category) == false)
		{
			// 세트 의상이 등록되지 않은 의상 카테고리.
			return category;
		}

		if( essentialSetDic.ContainsKey( category))
		{
			List<string> _setDressingList = essentialSetDic[ category];

			foreach( string _category in _setDressingList)
			{
				// Only the first worn category in list order is returned, so a second worn item in
				// the same set is not reported.
				if( AvatarIsNullOrZero( _category, nowAvatarData))
				{
					continue;
				}
				else
				{
					// 해당 카테고리에 의상이 입혀졌다.
					return _category;
				}
			}
		}

		// 세트 의상을 찾을수 없거나 입혀지지 않았으면 선택된 의상을 리턴
		return category;
	}

	/// <summary>
	/// 같은 세트 중 입혀진 의상 정보 반환.
	/// </summary>
	public AvatarCategoryItemData GetSameSetDressingItem( string category, Dictionary<string, object> nowAvatarData)
	{
		if( essentialSetDic.ContainsKey( category) == false)
		{
			// 필수적으로 다른 의상이 입혀 지는 카테고리가 아니면 들어온 카테고리 그대로를 돌려준다.
			return new AvatarCategoryItemData( category, Convert.ToInt32( nowAvatarData[ category]));
		}

		if( essentialSetDic.ContainsKey( category))
		{
			List<string> _setDressingList = essentialSetDic[ category];

			foreach( string _category in _setDressingList)
			{
				if( AvatarIsNullOrZero( _category, nowAvatarData))
				{
					continue;
				}
				else
				{
					// 해당 카테고리에 의상이 입혀졌다.
					return new AvatarCategoryItemData( _category, Convert.ToInt32( nowAvatarData[ _category]));
				}
			}
		}

		// 세트 의상을 찾을수 없거나 입혀지지 않았으면 선택된 의상을 리턴
		return new AvatarCategoryItemData( category, Convert.ToInt32( nowAvatarData[ category]));
	}

	/// <summary>
	/// 해당 카테고리의 기본 의상 정보 반환.
	/// </summary>
	public AvatarCategoryItemData GetDefaultAvatar( string category)
	{
		string _category = category;

		int _id = 0;

		switch( category)
		{ 
		case "hair":
		case "eye":
		case "mouth":
		case "nose":
		case "shoes":
			_id = GetDefaultAvatarID( category);
			break;
		case "onepiece":
		case "inner":
		case "tops":
		case "skirt":
		case "pants":
		case "salopette":
			// Defaults exist only under "tops" (7) and "pants" (6). Every top or bottom category
			// maps to one of these two, and the returned Category changes with it.
			if( category == "onepiece" || category == "inner" || category == "tops")
			{
				_category = "tops";
			}
			else if( category == "skirt" || category == "pants" || category == "salopette")
			{
				_category = "pants";
			}
			else
			{
				// 나머지는 미대응
				return null;
			}
			_id = GetDefaultAvatarID( _category);
			break;
		}

		// A category not listed above comes back unchanged with ID 0.
		return new AvatarCategoryItemData( _category, _id);
	}

	/// <summary>
	/// 해당 카테고리에 입혀진 상태인지 여부 확인하기 위한 체크 메서드.
	/// false가 입혀진 상태, true는 아무것도 선택되지 않은 상태.
	/// category : 확인할 카테고리
	/// newAvatarData : 아바타 정보 Dictionary
	/// </summary>
	public bool AvatarIsNullOrZero( string category, Dictionary<string, object> newAvatarData)
	{
		// 확인할 카테고리에 아무런 정보가 없으면 true
		if( newAvatarData.ContainsKey( category) == false)
		{
			return true;
		}

		// 해당 카테고리에 선택된 값이 없는 상태이거나 0으로 설정되어 있는 경우 true
		if( newAvatarData[ category] == null || Convert.ToInt32( newAvatarData[ category]) == 0)
		{
			return true;
		}

		// 위의 조건에 하나도 맞지 않으면 false 반환
		return false;
	}

	/// <summary>
	/// 상하의라서 특별한 처리가 필요한것들인지 판단하기 위한 메서드.
	/// </summary>
	public bool CheckOnepieceRangeCategory( string category)
	{
		switch( category)
		{ 
		case "onepiece":
		case "inner":
		case "tops":
		case "skirt":
		case "pants":
		case "salopette":
			return true;
		}

		return false;
	}

	/// <summary>
	/// 필수 의상군인지 판단하기 위한 메서드
	/// </summary>
	public bool CheckEssentialAvatarCategory( string category)
	{
		switch( category)
		{ 
		case "hair":
		case "eye":
		case "mouth":
		case "nose":
		case "shoes":
		case "onepiece":
		case "inner":
		case "tops":
		case "skirt":
		case "pants":
		case "salopette":
			return true;
		}

		return false;
	}

	/// <summary>
	/// 기본 의상이 나오는 애들 구분
	/// </summary>
	public int GetDefaultAvatarID( string category)
	{
		if( defaultSettingDic.ContainsKey( category))
		{
			return defaultSettingDic[ category];
		}
		
		// 0 means no default, which other methods read as an empty slot.
		return 0;
	}


}
