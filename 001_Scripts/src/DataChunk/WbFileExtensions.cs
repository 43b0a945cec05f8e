/// <summary>
/// Reports whether two DataListInfo flag sets share any set bit.
/// </summary>
public static class WbFileExtensions
{
	public static bool Contains(this DataListInfo e1, DataListInfo e2){
		return (e1 & e2) > 0;
	}
}
