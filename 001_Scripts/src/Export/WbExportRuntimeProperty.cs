using System;
using UnityEngine;

/// <summary>
/// Just for tagging properties.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class WbExportRuntimeProperty : Attribute
{
}
