/// <summary>
/// Contract for data objects that read and write themselves and return their contents as an object.
/// </summary>
public interface IData
{
    void Read();
    void Write();
    object GetData<T>();
}
