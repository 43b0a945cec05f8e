using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SharedGapsTests
{
	[Fact]
	public void AddIfNotContainedAddsOnlyNewItemsAndSaysSo()
	{
		List<string> list = new List<string>();
		Assert.True(list.AddIfNotContained("a"));
		Assert.False(list.AddIfNotContained("a"));
		Assert.Equal(new List<string> { "a" }, list);
	}

	[Fact]
	public void RoundRoundsHalvesAwayFromZero()
	{
		Assert.Equal(0.13f, WbMath.Round(0.125f, 2));
		Assert.Equal(-0.13f, WbMath.Round(-0.125f, 2));
		Assert.Equal(3f, WbMath.Round(2.5f, 0));
	}

	[Fact]
	public void DotLeavesOutTheIgnoredAxis()
	{
		Assert.Equal(1f, WbMath.Vector3Math.Dot(new Vector3(1, 5, 0), new Vector3(1, -5, 0), WbAxis.Y));
		Assert.Equal(-24f, WbMath.Vector3Math.Dot(new Vector3(1, 5, 0), new Vector3(1, -5, 0), WbAxis.None));
	}

	[Fact]
	public void ResourcesPathIsRelativeToTheResourcesFolderWithoutExtension()
	{
		Assert.Equal("Terrain/Site_PreCalacData", WbEditorToolsPrefabHelper.getResourcesPath("Assets\\Resources\\Terrain\\Site_PreCalacData.bytes", ".bytes"));
		Assert.Equal("Site.bytes", WbEditorToolsPrefabHelper.getResourcesPath("Assets/Game/Resources/Site.bytes", ".txt"));
	}
}
