/*
 * Serializable record of a published file's id, text fields and visibility, with a list label.
 */
using System;
using UnityEngine;

[Serializable]
public class PublishedFileData
{
	public ulong publishedFileId;
	public string title = "";
	public string fileName = "";
	public string description = "";
	public string visibility = "";

	public string getListString()
	{
		// Title "Map" and file name "a.xml" give "Map - a.xml".
		return title + " - " + fileName;
	}
}
