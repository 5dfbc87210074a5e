/*
 * Defines the data shapes for animals, block attacks, gem purchases, an XML text list and server
 * protocol replies. Most classes only hold fields. The exceptions are AnimalInfo._power and
 * BlockAttackInfo's _power and _cost, which keep an XOR-masked value in a private field and unmask
 * it on read. Attributes decide what .NET and XML serialization include.
 */
using System;
using UnityEngine;
using JsonFx.Json;
using System.Xml.Serialization;
using System.Collections.Generic;

[Serializable]
public class AnimalLevel
{
    public BlockType _type;     // 블럭 타입
    public int       _upgrade;  // 업그레이드
    public BlockType _block;    // 직전 블럭 타입
}

[Serializable]
public class AnimalInfo
{
    /// <summary>
    /// NonSerialized fields are skipped by .NET serialization, so _type and _mesh are the only
    /// AnimalInfo fields it writes. mPower is also skipped, so the masked power is not saved.
    /// </summary>
    [NonSerialized]
    public bool _open;          // 개방여부
    [NonSerialized]
    public int _upgrade;        // 현재 업그레이드
    public BlockType _type;     // 블럭 타입

    [NonSerialized]
    private int mPower;         // 전투력 강화
    public int _power
    {
        set
        {
            // The setter stores value XOR a constant and the getter XORs with the same constant
            // again, so reads return what was written (x ^ k ^ k == x) while the field never holds
            // the plain number.
            this.mPower =  value ^ 215113;
        }
        get
        {
            return this.mPower ^ 215113;
        }
    }
    [NonSerialized]
    public AnimalProperty _property;
    [NonSerialized]
    public int            _propertyPower;
    [NonSerialized]
    public int            _order;
    [NonSerialized]
    public int            _orderHelpIndex;

    [NonSerialized]
    public int _slot = -1;      // 배치 슬롯 번호
    [NonSerialized]
    public int _class = 1;      // 속
    [NonSerialized]
    public int _offsetX;        // 이동 거리
    [NonSerialized]
    public int _cost;         // 구매 비용
    [NonSerialized]
    public int temp;

    public Mesh      _mesh;     // 메시
}

[Serializable]
public class BlockAttackInfo
{
    [NonSerialized]
    private int mPower;         // 전투력 강화
    [NonSerialized]
    private int mCost;          // 비용
    public  float _power
    {
        set
        {
            // Power is kept to two decimals: value times 100 is truncated to int, then masked. The
            // getter unmasks and divides by 100, so setting 1.237 stores 123 and reads back 1.23.
            this.mPower = (int)(value*100) ^ 532505;
        }
        get
        {
            return (this.mPower ^ 532505) / 100.0f;
        }
    }
    public  int _cost
    {
        set
        {
            // Cost uses the same XOR round trip as power, without scaling.
            this.mCost =  value ^ 340549;
        }
        get
        {
            return this.mCost ^ 340549;
        }
    }
}


[Serializable]
public class AnimalSlotData
{
    [NonSerialized]
    public int _index = -1; // 배치된 번호
}

[Serializable]
public class GemToCherry
{
    public int _gemCount;
    public int _cherryCount;
    public string _bonus;
}
[Serializable]
public class GemToCherryNew
{
    public bool _event;
    public int _gemCount;
    public int _cherryCount;
    public float _bonus;
    public float _bonusOld;
}

[Serializable]
public class GemPriceNew
{
    public int    _gemCount;
    public float  _bonus;
    public float  _bonus_event;
    public float  _priceJ;
    public float  _priceE;
    public int    _productID;
    public bool   _event;
}

/// <summary>
/// The XML form is a &lt;string&gt; root holding repeated &lt;M&gt; elements, each with its text in
/// a T attribute.
/// </summary>
[Serializable]
[XmlRoot("M")]      // 글귀 등록
public class StringArrayData_
{
	[XmlAttribute("T")]
	public string t;
}

[Serializable]
[XmlRoot("string")]      // 글귀 등록
public class StringArrayData
{
    [XmlElement("M")]
    public StringArrayData_[] text;
}

// Protocol 정의

public class Protocol_Check
{
    public int   ret;
    public int   ats;

}
public class Protocol_CloverList
{
    public int   ret;
    public List<Protocol_CloverList_>   data;
}
public class Protocol_AnimalList_
{
    public int   ano;
    public int   upg;
    public int   slot;
}
public class Protocol_GetTime
{
    public int   ret;
    public int   ts;
    public string url;
}
// 시간 체크 실패시
public class Protocol_GetTimeError
{
    public int   ret;
    public int   nowts;
}
public class Protocol_GetAllClover
{
    public int   ret;
    public int   clover;
    public int   fp;
}
public class Protocol_SetMission
{
    public int   ret;
    public int   nowts;
    public int   dmts;
}
public class Protocol_GetInviteList_
{
    public string fsno;
}
public class Protocol_GetInviteList
{
    public int                          ret;
    public List<Protocol_GetInviteList_> data;
}
public class Protocol_Invite
{
    public int ret;
    public int ano;
    public int cnt;
}

public class Protocol_GetAnimal
{
    public int ret;
    public int ano;
    public int upg;
}
