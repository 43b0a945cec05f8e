public interface IData
{
    void Read();
    void Write();
}
