/*
 * Two attributes attach plain integers for condition description placeholders: one tags a field
 * with its placeholder index, and the other tags a class with its placeholder count.
 */
using System;
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Field)]
public class ConditionDescriptionPlaceHolder : System.Attribute
{
	public int index;

	public ConditionDescriptionPlaceHolder(int index)
	{
		this.index = index;
	}
}

[System.AttributeUsage(System.AttributeTargets.Class)]
public class ConditionDescriptionPlaceHolderCount : System.Attribute
{
	public int count;

	public ConditionDescriptionPlaceHolderCount(int count)
	{
		this.count = count;
	}
}
