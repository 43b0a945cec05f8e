using System;

public static class WbMemoryManager
{
	// memory that may be taken since the last clean before the next clean collects
	public static long garbageLimit = 256L * 1024 * 1024;

	static long memoryAfterLastClean;

	public static void CleanGarbageWithLimit()
	{
		// Collects once growth reaches garbageLimit. Example: after a clean at 300 MiB, the next
		// comes at 556 MiB.
		if (GC.GetTotalMemory(false) - memoryAfterLastClean < garbageLimit)
			return;
		GC.Collect();
		memoryAfterLastClean = GC.GetTotalMemory(true);
	}
}
