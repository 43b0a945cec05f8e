/*
 * Attribute that tags a member with a slot index, optional list and data flags and an optional
 * sublist type; each constructor sets only what it takes, leaving other fields at their defaults.
 */
using System;

public class DataChunkListAttr : Attribute
{
	public DataListInfo dataListInfo;
	public int index;
	public DataInfo dataInfo;
	public Type sublistType;

	public DataChunkListAttr(int index, Type sublistType = null)
	{
		this.index = index;
		this.sublistType = sublistType;
	}

	public DataChunkListAttr(int index, DataInfo dataInfo, Type sublistType = null)
	{
		this.index = index;
		this.dataInfo = dataInfo;
		this.sublistType = sublistType;
	}

	public DataChunkListAttr(int index, DataListInfo dataListInfo, DataInfo dataInfo, Type sublistType = null)
	{
		this.index = index;
		this.dataListInfo = dataListInfo;
		this.dataInfo = dataInfo;
		this.sublistType = sublistType;
	}
}
