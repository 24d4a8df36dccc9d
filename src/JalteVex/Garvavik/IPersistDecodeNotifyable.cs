namespace JalteVex.Garvavik
{
    /// <summary>
    /// Told before and after the decoder sets its members.
    /// </summary>
    public interface IPersistDecodeNotifyable
    {
        void PreDataSet();
        void PostDataSet();
    }
}
